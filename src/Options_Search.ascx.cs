/*
 * Search options control whose Page_Load handler is empty, so loading it runs no code of its own.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using DotNetNuke.Entities.Users;
using DotNetNuke.Entities.Portals;
namespace NorteNor.Modules.xBlog
{
    public partial class Options_Search : basePortalModule
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            
        }
    }
}
