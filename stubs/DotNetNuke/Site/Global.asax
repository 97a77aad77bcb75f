<%@ Application Inherits="DotNetNuke.HostSite.HostApplication" %>
