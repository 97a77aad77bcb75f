/*
 * Lists effect packages, one per subfolder of the module's Effects directory, in a grid and lets
 * the user apply one. BindDataToPage chooses which entries to show based on BaseModuleName.
 * RowDataBound fills each row and marks the effect named in Settings_EffectName as the active one.
 * btnApply_Click stores the effect name and its first theme folder as module settings, then
 * redirects to the effect list.
 */
using System;
using System.Web.UI.WebControls;
using System.IO;

namespace NorteNor.Modules.xBlog
{
    public partial class Manager_Dashboard_Effects : basePortalModule
    {
        private MessageTips mTips = new MessageTips();

        #region Private Memebers

        /// <summary>
        /// Loads the initial data.
        /// </summary>
        private void BindDataToPage()
        {
            // Creates the folder when it is missing, so GetDirectories returns an empty array
            // instead of throwing.
            string directoryPath = string.Format("{0}Effects/", Server.MapPath(ModulePath));
            DirectoryInfo directoryInfo = new DirectoryInfo(directoryPath);
            if (!directoryInfo.Exists)
                directoryInfo.Create();

            DirectoryInfo[] directories = directoryInfo.GetDirectories();

            // 所有效果
            if (BaseModuleName.IndexOf("NORTENOR.xBlog.DashBoard", StringComparison.CurrentCultureIgnoreCase) >= 0)
            {
                gvEffectList.DataSource = ConvertTo.GetXmlDB(directories);
            }
            else if (BaseModuleName.IndexOf("NORTENOR.xBlog", StringComparison.CurrentCultureIgnoreCase) >= 0)
            {
                gvEffectList.DataSource = ConvertTo.GetXmlDB(directories).FindAll(r1 => r1.DisplayEffect == true);
            }
            else
            {
                // Any other module gets the Common.Split result of the displayable list with
                // arguments 1, 1, and the full_version_title element is shown.
                gvEffectList.DataSource = Common.Split<XmlDBEntity>(ConvertTo.GetXmlDB(directories).FindAll(r1 => r1.DisplayEffect == true), 1, 1);

                // 显示完整版 标题
                full_version_title.Visible = true;
            }

            gvEffectList.DataBind();
        }

        #endregion

        #region Page Events

        protected void Page_Load(object sender, System.EventArgs e)
        {
            try
            {
                if (!IsPostBack)
                {
                    BindDataToPage();
                }
            }
            catch (System.Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }

        protected void gvEffectList_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                XmlDBEntity eItem = e.Row.DataItem as XmlDBEntity;

                System.Web.UI.WebControls.Image imgPicture = e.Row.FindControl("imgPicture") as System.Web.UI.WebControls.Image;
                imgPicture.Attributes.Add("onError", string.Format("this.src='{0}Resource/images/no_image.png'", ModulePath));
                if (!string.IsNullOrEmpty(eItem.Thumbnails))
                {
                    if (eItem.Thumbnails.IndexOf("http://", StringComparison.CurrentCultureIgnoreCase) >= 0
                        || eItem.Thumbnails.IndexOf("https://", StringComparison.CurrentCultureIgnoreCase) >= 0)
                        imgPicture.ImageUrl = eItem.Thumbnails;
                    else
                        imgPicture.ImageUrl = string.Format("{0}Effects/{1}/{2}",
                            ModulePath, eItem.Name, eItem.Thumbnails);
                }

                Label labName = e.Row.FindControl("labName") as Label;
                Label labDescription = e.Row.FindControl("labDescription") as Label;
                Label labVersion = e.Row.FindControl("labVersion") as Label;

                labName.Text = eItem.Name;
                labDescription.Text = eItem.Description;
                labVersion.Text = eItem.Version;

                if (!string.IsNullOrEmpty(eItem.DemoUrl))
                {
                    Literal LiDemoUrl = e.Row.FindControl("LiDemoUrl") as Literal;
                    LiDemoUrl.Text = string.Format("<a href=\"{0}\" target=\"_blank\" class=\"btn btn-default btn-sm\"><i class=\"fa clip-link\"></i> {1}</a>", eItem.DemoUrl, ViewResourceText("labDemoUrl", "Demo Url"));
                }

                LinkButton btnApply = e.Row.FindControl("btnApply") as LinkButton;
                HyperLink hlThemeName = e.Row.FindControl("hlThemeName") as HyperLink;
                btnApply.CommandArgument = eItem.Name;
                // The active effect gets a disabled red stop button and a link to Effect_Options.
                // Every other effect gets a green play button, and its theme link is hidden.
                if (!string.IsNullOrEmpty(Settings_EffectName) && Settings_EffectName == eItem.Name)
                {
                    btnApply.Text = string.Format("<i class=\"fa fa-stop\"></i> {1}", ModulePath, DotNetNuke.Services.Localization.Localization.GetString("btnApply_Stop", this.LocalResourceFile));
                    btnApply.Enabled = false;
                    btnApply.CssClass = "btn btn-danger";

                    hlThemeName.Text = string.Format("<i class=\"fa clip-cogs\"></i> {0}", Settings_EffectName);
                    hlThemeName.NavigateUrl = this.xUrl(EnumPageItem.Effect_Options.ToString());
                }
                else
                {
                    btnApply.Text = string.Format("<i class=\"fa fa-play-circle-o\"></i> {1}", ModulePath, DotNetNuke.Services.Localization.Localization.GetString("btnApply_Play", this.LocalResourceFile));
                    btnApply.CssClass = "btn btn-success";

                    hlThemeName.Visible = false;
                }
            }
        }

        protected void btnApply_Click(object sender, EventArgs e)
        {
            try
            {
                // 当前用户模块路径
                LinkButton btnCopyRight = (LinkButton)sender;
                // The Themes folder is created if missing. The first subfolder in GetDirectories
                // order becomes the theme setting; if there is none, the theme setting is left
                // unchanged.
                string strPath = string.Format("{0}Effects/{1}/Themes/", Server.MapPath(ModulePath), btnCopyRight.CommandArgument);
                DirectoryInfo folder = new DirectoryInfo(strPath);
                if (!folder.Exists)
                    folder.Create();

                DirectoryInfo[] directories = folder.GetDirectories();
                if (directories != null && directories.Length > 0)
                {
                    // 更新效果主题
                    UpdateModuleSetting(ModuleSettings.xBlog_EffectThemeName.ToString(), directories[0].Name);
                }
                // 更新效果
                UpdateModuleSetting(ModuleSettings.xBlog_EffectName.ToString(), btnCopyRight.CommandArgument);

                mTips.LoadMessage("SaveEffectSuccess", EnumTips.Success, this, btnCopyRight.CommandArgument);

                // Passing false lets the request finish instead of ending at the redirect.
                Response.Redirect(this.xUrl(EnumPageItem.Effect_List.ToString()), false);
            }
            catch (System.Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }

        #endregion
    }
}
