/*
 * Installs a theme for the current skin effect from an uploaded zip archive. Update derives a
 * folder name from the archive's file name and builds a path under the effect's Themes directory.
 * It refuses any name that would place the folder anywhere other than directly inside Themes,
 * creates the folder if needed and unpacks the upload stream into it. It then shows a success tip
 * and returns to the install view. Cancel returns to the effect options view.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using DotNetNuke;
using DotNetNuke.Common;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Entities.Users;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Services.Localization;
using DotNetNuke.UI.Skins;
using DotNetNuke.Entities.Modules;

namespace NorteNor.Modules.xBlog
{
    public class Manager_SkinEffect_Install : basePortalModule
    {
        protected System.Web.UI.WebControls.FileUpload fuThemeFile;
        protected System.Web.UI.WebControls.Button cmdUpdate;
        protected System.Web.UI.WebControls.Button cmdCancel;

        MessageTips mTips = new MessageTips();

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        protected void cmdUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                ZipHelper zip = new ZipHelper();
                string messageZip = string.Empty;
                HttpPostedFile pFile = fuThemeFile.PostedFile;
                // Removes every ".zip" in the name, matched case-sensitively. "blue.zip" gives
                // "blue", while "BLUE.ZIP" stays unchanged.
                string Dirname = fuThemeFile.FileName.Replace(".zip", "");
                string dirPath = Server.MapPath(string.Format("{0}SkinEffects/{1}/Themes/{2}/", ModulePath, Settings_SkinEffectName, Dirname));
                DirectoryInfo ldic = new DirectoryInfo(dirPath);
                // The resolved folder must sit directly inside a folder named Themes. A name such
                // as ".." resolves to the effect folder itself, whose parent is SkinEffects rather
                // than Themes, so it is rejected before anything is created.
                if (ldic.Parent == null || ldic.Parent.Name != "Themes") throw new ArgumentException("Theme name is not allowed: " + Dirname);
                if (!ldic.Exists) ldic.Create();
                // Unpacks straight from the posted stream into the checked folder's full path.
                zip.UnZipDir(pFile.InputStream, ldic.FullName, "", ref messageZip);

                mTips.LoadMessage("ImportThemeSuccess", EnumTips.Success, this, Dirname);
                Response.Redirect(xUrl("Effect_Install"), false);
            }
            catch (Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }

        protected void cmdCancel_Click(object sender, EventArgs e)
        {
            try
            {
                Response.Redirect(xUrl("Effect_Options"), false);
            }
            catch (Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }
    }
}
