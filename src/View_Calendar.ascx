<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.View_Calendar" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="NorteNor.Modules.xBlog" %>
<script runat="server">
    // Days with published articles of the bound blog link to its list of that day.
    List<DateTime> days;
    protected void calArticles_DayRender(object sender, DayRenderEventArgs e)
    {
        var tf = new TemplateFormat(this);
        if (days == null)
        {
            int count;
            var qp = new QueryParam();
            qp.Where.Add(new SearchParam("ModuleId", Settings_ModuleID, SearchType.Equal));
            qp.Where.Add(new SearchParam("Status", (int)EnumStatus.已通过, SearchType.Equal));
            days = tf.FindDayByArticles(NorteNor_xBlog_Articles.FindAll(qp, out count));
        }
        e.Day.IsSelectable = false;
        if (days.Contains(e.Day.Date))
            e.Cell.Text = string.Format("<a href=\"{0}\">{1}</a>", tf.GoCalendarUrl(e.Day.Date.ToString("MM-dd-yyyy")), e.Day.DayNumberText);
    }
</script>
<asp:Calendar ID="calArticles" runat="server" CssClass="xblog-calendar" OnDayRender="calArticles_DayRender" />
