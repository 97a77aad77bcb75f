/*
 * Code-behind for a calendar options control whose load handler and constructor add nothing to
 * what basePortalModule already provides.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace NorteNor.Modules.xBlog
{
    public class Options_Calendar : basePortalModule
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
        public Options_Calendar()
            : base()
        { }
    }
}
