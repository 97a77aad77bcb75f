namespace NorteNor.Modules.xBlog
{
    public partial class Resource_Newsletter1
    {
        protected global::System.Web.UI.WebControls.DropDownList ddlRoles;

        protected global::System.Web.UI.WebControls.Literal lbShowTitle;

        protected global::System.Web.UI.WebControls.Literal lbShowContent;

        protected global::System.Web.UI.WebControls.Button cmdSend;

        protected global::System.Web.UI.WebControls.Button cmdCancel;
    }
}
