<%@ Control Language="C#" ClassName="SectionHeadControl" %>
<%-- Stand-in host control: the heading of a form section, its text read from the hosting module control's resources by ResourceKey. --%>
<script runat="server">
    public string Section { get; set; }
    public string ResourceKey { get; set; }
    public string Text { get; set; }

    protected override void Render(HtmlTextWriter writer)
    {
        var module = Parent;
        while (module != null && !(module is DotNetNuke.Entities.Modules.PortalModuleBase)) module = module.Parent;
        string text = Text;
        if (module != null && !string.IsNullOrEmpty(ResourceKey))
            text = DotNetNuke.Services.Localization.Localization.GetString(ResourceKey + ".Text", ((DotNetNuke.Entities.Modules.PortalModuleBase)module).LocalResourceFile) ?? text;
        writer.Write("<h3>" + HttpUtility.HtmlEncode(text ?? ResourceKey) + "</h3>");
    }
</script>
