namespace NorteNor.Modules.xBlog
{
    public partial class Setting_DashBoardOptionEffect
    {
        protected global::System.Web.UI.WebControls.TextBox txtDisplaySize;

        protected global::System.Web.UI.WebControls.ListBox lboxChooseCategories;

        protected global::System.Web.UI.WebControls.RadioButtonList rblSequence;

        protected global::System.Web.UI.WebControls.RadioButtonList rblOrder;

        protected global::System.Web.UI.WebControls.RadioButtonList rblFeature;

        protected global::System.Web.UI.WebControls.RadioButtonList rblHideOldArticles;

        protected global::System.Web.UI.WebControls.CheckBox cbOnlyDisplayExpiredArticles;

        protected global::System.Web.UI.WebControls.TextBox txtChooseTags;
    }
}
