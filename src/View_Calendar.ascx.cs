/*
 * Calendar view control whose Page_Load does nothing, so anything it displays comes from its
 * markup or its base class.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using DotNetNuke;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Modules.Actions;
using DotNetNuke.Common;
using DotNetNuke.Common.Utilities;
using System.Web;
using DotNetNuke.Services.Localization;

namespace NorteNor.Modules.xBlog
{
    public partial class View_Calendar : basePortalModule
    {
        protected void Page_Load(object sender, EventArgs e)
        {
           
        }
    }
}
