namespace NorteNor.Modules.xBlog
{
    public partial class View_Article_SubscribeConfirm
    {
        protected global::System.Web.UI.WebControls.Panel panShowSubscribe;
        protected global::System.Web.UI.WebControls.Literal liSubscribeConfirm;
        protected global::System.Web.UI.WebControls.HyperLink cmdCancel;
        protected global::System.Web.UI.WebControls.Panel panShowSubscribeOK;
        protected global::System.Web.UI.WebControls.Literal liSubscribeConfirmOK;
        protected global::System.Web.UI.WebControls.HyperLink cmdCancel2;
    }
}
