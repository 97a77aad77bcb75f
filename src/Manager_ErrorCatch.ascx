<%@ Control Language="C#" AutoEventWireup="true" Inherits="NorteNor.Modules.xBlog.basePortalModule" %>
<div class="dnnFormMessage dnnFormValidationSummary"><%= ViewResourceText("Error.Text", "An error occurred while loading this page. The site's error log holds the details.") %></div>
