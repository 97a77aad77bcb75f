<%@ Control Language="C#" ClassName="LabelControl" %>
<%-- Stand-in host control: the label of a form field, its text read from the hosting module control's resources by ResourceKey. --%>
<script runat="server">
    public string ControlName { get; set; }
    public string ResourceKey { get; set; }
    public string Text { get; set; }

    protected override void Render(HtmlTextWriter writer)
    {
        var module = Parent;
        while (module != null && !(module is DotNetNuke.Entities.Modules.PortalModuleBase)) module = module.Parent;
        string text = Text;
        if (module != null && !string.IsNullOrEmpty(ResourceKey))
            text = DotNetNuke.Services.Localization.Localization.GetString(ResourceKey + ".Text", ((DotNetNuke.Entities.Modules.PortalModuleBase)module).LocalResourceFile) ?? text;
        var target = string.IsNullOrEmpty(ControlName) ? null : NamingContainer.FindControl(ControlName);
        writer.Write("<label" + (target != null ? " for=\"" + target.ClientID + "\"" : "") + ">" + HttpUtility.HtmlEncode(text ?? ResourceKey) + "</label> ");
    }
</script>
