/*
 * Lists every folder under the module's Skins directory in a grid and lets the user make one of
 * them the active skin. Each row is filled from the SkinDB.xml in that folder. The button of the
 * skin already saved in settings is disabled. Applying another skin stores its name together with
 * its first theme folder, then redirects to the Skin_Skin view.
 */
#region Using
using System;

using System.Data;
using System.Web;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web.Caching;
using System.Web.Security;
using System.Web.Services;

using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.XPath;

using DataAccessLayer.Context;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using DotNetNuke;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Common;
using DotNetNuke.Common.Lists;

using DotNetNuke.Entities.Users;
using DotNetNuke.Entities.Profile;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Tabs;
using DotNetNuke.Entities.Icons;

using DotNetNuke.Web.UI;
using DotNetNuke.Web;
using DotNetNuke.Web.UI.WebControls;
using DotNetNuke.Web.Client;
using DotNetNuke.Web.Client.ClientResourceManagement;
#endregion

using DotNetNuke.Framework;

using DotNetNuke.Modules.xBlog.Components;
using DotNetNuke.Services.Log.EventLog;

using NorteNor.Modules.xBlog;
using DotNetNuke.Services.Exceptions;
using BlogML;

namespace NorteNor.Modules.xBlog
{
    public class Manager_Skins : basePortalModule
    {
        protected GridView gvSkinList;

        #region Page Load Events

        MessageTips mTips = new MessageTips();

        /// <summary>
        /// The Skins folder is created when missing, so GetDirectories returns an empty array and
        /// the grid binds with no rows instead of throwing.
        /// </summary>
        private void BindDataToPage()
        {
            string path = string.Format("{0}Skins/", Server.MapPath(ModulePath));
            DirectoryInfo di = new DirectoryInfo(path);
            if (!di.Exists) di.Create();
            DirectoryInfo[] skinDirs = di.GetDirectories();

            gvSkinList.DataSource = skinDirs;
            gvSkinList.DataBind();

        }
        #endregion


        #region Event Bind

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!IsPostBack)
                {
                    this.BindDataToPage();
                }
            }
            catch (Exception exc)
            {
                this.ProcessModuleLoadException(exc);
            }
        }

        /// <summary>
        /// Folders without SkinDB.xml still get a row, but its controls keep their template
        /// content. The folder name is used only to locate files; the shown name and the apply
        /// argument come from the descriptor.
        /// </summary>
        protected void gvSkinList_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DirectoryInfo item = e.Row.DataItem as DirectoryInfo;

                if(!item.Exists) item.Create();

                string xmlFile = string.Format("{0}\\SkinDB.xml", item.FullName);
                if (File.Exists(xmlFile))
                {
                    XmlFormat xtf = new XmlFormat(xmlFile);
                    XmlDBEntity entity = xtf.ToItem<XmlDBEntity>();

                    Image imgPicture = e.Row.FindControl("imgPicture") as Image;
                    imgPicture.Attributes.Add("onError", string.Format("this.src='{0}Resource/images/no_image.png'", ModulePath));
                    if (!string.IsNullOrEmpty(entity.Thumbnails))
                    {
                        if (entity.Thumbnails.IndexOf("http://", StringComparison.CurrentCultureIgnoreCase) >= 0 || entity.Thumbnails.IndexOf("https://", StringComparison.CurrentCultureIgnoreCase) >= 0)
                            imgPicture.ImageUrl = entity.Thumbnails;
                        else
                            imgPicture.ImageUrl = string.Format("{0}Skins/{1}/{2}", ModulePath, item.Name, entity.Thumbnails);
                    }

                    Label labName = e.Row.FindControl("labName") as Label;
                    Label labDescription = e.Row.FindControl("labDescription") as Label;
                    Label labVersion = e.Row.FindControl("labVersion") as Label;

                    labName.Text = entity.Name;
                    labDescription.Text = entity.Description;
                    labVersion.Text = entity.Version;

                    if (!string.IsNullOrEmpty(entity.DemoUrl))
                    {
                        Literal liDemoUrl = e.Row.FindControl("LiDemoUrl") as Literal;
                        liDemoUrl.Text = string.Format("<a href=\"{0}\" target=\"_blank\" class=\"btn btn-default btn-sm\"><i class=\"fa clip-link\"></i> {1}</a>", entity.DemoUrl, ViewResourceText("labDemoUrl", "Demo Url"));
                    }

                    // Carries the descriptor's name to btnApply_Click, which also uses it as the
                    // folder name when looking for themes.
                    LinkButton btnApply = e.Row.FindControl("btnApply") as LinkButton;
                    btnApply.CommandArgument = entity.Name;
                    // The match is case-sensitive. The current skin's button is disabled, so it
                    // cannot be applied again from this list.
                    if (!string.IsNullOrEmpty(Settings_SkinName) && Settings_SkinName == entity.Name)
                    {
                        btnApply.Text = string.Format("<i class=\"fa fa-stop\"></i> {1}", ModulePath, DotNetNuke.Services.Localization.Localization.GetString("btnApply_Stop", LocalResourceFile));
                        btnApply.Enabled = false;
                        btnApply.CssClass = "btn btn-danger";
                    }
                    else
                    {
                        btnApply.Text = string.Format("<i class=\"fa fa-play-circle-o\"></i> {1}", ModulePath, DotNetNuke.Services.Localization.Localization.GetString("btnApply_Play", LocalResourceFile));
                        btnApply.CssClass = "btn btn-success";
                    }


                }
            }
        }

        /// <summary>
        /// Takes the first theme folder in the order GetDirectories returns it. When the skin has
        /// no theme folders, the previously stored theme name stays in place. The theme is saved
        /// before the skin name.
        /// </summary>
        protected void btnApply_Click(object sender, EventArgs e)
        {
            try
            {
                LinkButton btnApply = (LinkButton)sender;

                string path = string.Format("{0}Skins/{1}/Themes/", Server.MapPath(ModulePath), btnApply.CommandArgument);
                DirectoryInfo di = new DirectoryInfo(path);
                if (!di.Exists) di.Create();
                DirectoryInfo[] themeDirs = di.GetDirectories();
                if (themeDirs != null && themeDirs.Length > 0)
                {
                    UpdateModuleSetting("xBlog_SkinThemeName", themeDirs[0].Name);
                }

                UpdateModuleSetting("xBlog_SkinName", btnApply.CommandArgument);

                this.mTips.LoadMessage("SaveSkinSuccess", EnumTips.Success, this, btnApply.CommandArgument);

                // Passing false avoids a ThreadAbortException that the catch block would otherwise
                // report.
                Response.Redirect(xUrl("Skin_Skin"), false);
            }
            catch (Exception exc)
            {
                this.ProcessModuleLoadException(exc);
            }
        }

        #endregion
    }
}
