/*
 * Option editor of ControlType "Urls": one URL a line, shown with the option's current value;
 * the posted text is handed to ControlHelper through HttpContext.Items.
 */
using System;
using System.Web.UI.WebControls;

namespace NorteNor.Modules.xBlog.UI.SkinControls
{
    public class Resource_RichUrls : basePortalModule
    {
        public SettingEntity FieldItem { get; set; }

        private TextBox txtUrls;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            txtUrls = new TextBox { ID = "txtUrls", TextMode = TextBoxMode.MultiLine, Rows = Math.Max(FieldItem.Rows, 3), CssClass = "form-control input_text" };
            if (FieldItem.Width > 0) txtUrls.Width = Unit.Pixel(FieldItem.Width);
            Controls.Add(txtUrls);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (IsPostBack) Context.Items[ControlHelper.GetRichUrlsName(FieldItem)] = txtUrls.Text.Trim();
            else txtUrls.Text = FieldItem.DefaultValue;
        }
    }
}
