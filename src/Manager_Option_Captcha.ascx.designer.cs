namespace NorteNor.Modules.xBlog
{
    public partial class Manager_Option_Captcha
    {
        protected global::System.Web.UI.WebControls.CheckBox cbCaptchaEnable;
        protected global::System.Web.UI.WebControls.DropDownList ddlCaptchaBaseAddress;
        protected global::System.Web.UI.WebControls.TextBox txtCaptchaSiteKey;
        protected global::System.Web.UI.WebControls.TextBox txtCaptchaSecretKey;
        protected global::System.Web.UI.WebControls.TextBox txtLimitSocial;
        protected global::System.Web.UI.WebControls.Button cmdUpdate;
        protected global::System.Web.UI.WebControls.Button cmdCancel;
    }
}
