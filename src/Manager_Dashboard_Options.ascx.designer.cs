namespace NorteNor.Modules.xBlog
{
    public partial class Manager_Dashboard_Options
    {
        protected global::System.Web.UI.WebControls.Label lblEffectName;

        protected global::System.Web.UI.WebControls.Label lblEffectDescription;

        protected global::System.Web.UI.WebControls.DropDownList ddlThemeName;

        protected global::System.Web.UI.WebControls.Image imgThemeThumbnails;

        protected global::System.Web.UI.WebControls.HiddenField hfThemeThumbnails;

        protected global::System.Web.UI.WebControls.PlaceHolder PhContent;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divOptions;

        protected global::System.Web.UI.WebControls.Repeater RepeaterGroup;

        protected global::System.Web.UI.WebControls.Button cmdUpdate;

        protected global::System.Web.UI.WebControls.Button cmdCancel;
    }
}
