/*
 * Shows the skin effects found as subfolders of the module's SkinEffects directory and lets the
 * user apply one. BindDataToPage creates the directory if needed, reads each folder's entry
 * through ConvertTo.GetXmlDB, filters them by module name and binds the grid. RowDataBound renders
 * thumbnail, details, demo link and an apply or current-state button per effect. btnApply_Click
 * stores the chosen effect name and the first theme folder name as module settings, then redirects
 * to the effect list.
 */
using System;
using System.IO;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Services.Localization;

namespace NorteNor.Modules.xBlog
{
    public partial class Manager_SkinEffects : basePortalModule
    {
        MessageTips mTips = new MessageTips();

        private void BindDataToPage()
        {
            // The SkinEffects directory under the module path is created if missing, so
            // GetDirectories below always has a folder to read.
            string dirPath = string.Format("{0}SkinEffects/", Server.MapPath(ModulePath));
            DirectoryInfo dirInfo = new DirectoryInfo(dirPath);
            if (!dirInfo.Exists) dirInfo.Create();
            DirectoryInfo[] dirs = dirInfo.GetDirectories();
            // The DashBoard test must come first, because "NORTENOR.xBlog" also matches inside the
            // DashBoard name. The dashboard lists every effect, other xBlog modules only those
            // with DisplayEffect set.
            if (BaseModuleName.IndexOf("NORTENOR.xBlog.DashBoard", StringComparison.CurrentCultureIgnoreCase) >= 0)
            {
                this.gvEffectList.DataSource = ConvertTo.GetXmlDB(dirs);
            }
            else if (BaseModuleName.IndexOf("NORTENOR.xBlog", StringComparison.CurrentCultureIgnoreCase) >= 0)
            {
                this.gvEffectList.DataSource = ConvertTo.GetXmlDB(dirs).FindAll(r1 => r1.DisplayEffect);
            }
            else
            {
                // Any other module name gets the DisplayEffect list passed through Common.Split
                // with arguments 1 and 1, and shows full_version_title.
                this.gvEffectList.DataSource = Common.Split<XmlDBEntity>(ConvertTo.GetXmlDB(dirs).FindAll(r1 => r1.DisplayEffect), 1, 1);
                full_version_title.Visible = true;
            }
            this.gvEffectList.DataBind();
        }

        #region Event handlers

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!IsPostBack)
                {
                    BindDataToPage();
                }
            }
            catch (Exception exc) //Module failed to load
            {
                ProcessModuleLoadException(exc);
            }
        }

        protected void gvEffectList_RowDataBound(object sender, System.Web.UI.WebControls.GridViewRowEventArgs e)
        {
            if (e.Row.RowType == System.Web.UI.WebControls.DataControlRowType.DataRow)
            {
                var model = e.Row.DataItem as XmlDBEntity;

                System.Web.UI.WebControls.Image pic = e.Row.FindControl("imgPicture") as System.Web.UI.WebControls.Image;
                // If the image fails to load in the browser, onError swaps in the module's
                // no_image.png.
                pic.Attributes.Add("onError", string.Format("this.src='{0}Resource/images/no_image.png'", ModulePath));
                if (!string.IsNullOrEmpty(model.Thumbnails))
                {
                    if (model.Thumbnails.IndexOf("http://", StringComparison.CurrentCultureIgnoreCase) >= 0 || model.Thumbnails.IndexOf("https://", StringComparison.CurrentCultureIgnoreCase) >= 0) pic.ImageUrl = model.Thumbnails;
                    else pic.ImageUrl = string.Format("{0}SkinEffects/{1}/{2}", ModulePath, model.Name, model.Thumbnails);
                }

                System.Web.UI.WebControls.Label lbName = e.Row.FindControl("labName") as System.Web.UI.WebControls.Label;
                System.Web.UI.WebControls.Label lbDescription = e.Row.FindControl("labDescription") as System.Web.UI.WebControls.Label;
                System.Web.UI.WebControls.Label lbVersion = e.Row.FindControl("labVersion") as System.Web.UI.WebControls.Label;
                lbName.Text = model.Name;
                lbDescription.Text = model.Description;
                lbVersion.Text = model.Version;

                // The demo link is rendered only when the entry has a DemoUrl, and it opens in a
                // new window.
                if (!string.IsNullOrEmpty(model.DemoUrl))
                {
                    System.Web.UI.WebControls.Literal LiDemoUrl = e.Row.FindControl("LiDemoUrl") as System.Web.UI.WebControls.Literal;
                    LiDemoUrl.Text = string.Format("<a href=\"{0}\" target=\"_blank\" class=\"btn btn-default btn-sm\"><i class=\"fa clip-link\"></i> {1}</a>", model.DemoUrl, ViewResourceText("labDemoUrl", "Demo Url"));
                }

                System.Web.UI.WebControls.LinkButton btnApply = e.Row.FindControl("btnApply") as System.Web.UI.WebControls.LinkButton;
                System.Web.UI.WebControls.HyperLink hlThemeName = e.Row.FindControl("hlThemeName") as System.Web.UI.WebControls.HyperLink;
                // The effect's folder name travels in CommandArgument to btnApply_Click.
                btnApply.CommandArgument = model.Name;

                // The effect currently applied gets a disabled stop-style button and a link to its
                // theme options. Every other effect gets an enabled play-style button, and its
                // theme link is hidden.
                if (!string.IsNullOrEmpty(Settings_SkinEffectName) && Settings_SkinEffectName == model.Name)
                {
                    btnApply.Text = string.Format("<i class=\"fa fa-stop\"></i> {1}", ModulePath, Localization.GetString("btnApply_Stop", LocalResourceFile));
                    btnApply.Enabled = false;
                    btnApply.CssClass = "btn btn-danger";
                    hlThemeName.Text = string.Format("<i class=\"fa clip-cogs\"></i> {0}", Settings_SkinEffectThemeName);
                    hlThemeName.NavigateUrl = xUrl("Effect_Options");
                }
                else
                {
                    btnApply.Text = string.Format("<i class=\"fa fa-play-circle-o\"></i> {1}", ModulePath, Localization.GetString("btnApply_Play", LocalResourceFile));
                    btnApply.CssClass = "btn btn-success";
                    hlThemeName.Visible = false;
                }
            }
        }

        protected void btnApply_Click(object sender, EventArgs e)
        {
            try
            {
                System.Web.UI.WebControls.LinkButton link = (System.Web.UI.WebControls.LinkButton)sender;

                // The effect's Themes folder is created if missing. If it holds subfolders, the
                // first entry returned by GetDirectories, in an order set by the file system,
                // becomes the theme name. With none, the stored theme name is left unchanged.
                string dirPath = string.Format("{0}SkinEffects/{1}/Themes/", Server.MapPath(ModulePath), link.CommandArgument);
                DirectoryInfo dirInfo = new DirectoryInfo(dirPath);
                if (!dirInfo.Exists) dirInfo.Create();
                DirectoryInfo[] dirs = dirInfo.GetDirectories();
                if (dirs != null && dirs.Length != 0)
                {
                    UpdateModuleSetting("xBlog_SkinEffectThemeName", dirs[0].Name);
                }
                // The effect name is saved even when no theme was found. Redirect with false skips
                // Response.End, so the catch sees only real failures.
                UpdateModuleSetting("xBlog_SkinEffectName", link.CommandArgument);
                mTips.LoadMessage("SaveEffectSuccess", EnumTips.Success, this, new String[] { link.CommandArgument });
                Response.Redirect(xUrl("Effect_List"), false);
            }
            catch (Exception exc) //Module failed to load
            {
                ProcessModuleLoadException(exc);
            }
        }

        #endregion
    }
}
