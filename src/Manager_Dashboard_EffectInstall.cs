/*
 * Installs an uploaded zip archive as a theme folder for the current effect. The click handler
 * derives a folder name from the upload's file name and checks that this folder, and then every
 * archive entry, resolves inside the effect's Themes folder. Only after both checks pass does it
 * create the folder and extract into it. The upload stream is read twice, once for the entry check
 * and once for extraction, so the check must rewind it.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Framework;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Modules.Actions;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Security;
using ICSharpCode.SharpZipLib.Zip;
namespace NorteNor.Modules.xBlog
{
    public class Manager_Dashboard_EffectInstall : basePortalModule
    {
        protected FileUpload fuThemeFile;
        protected Button cmdUpdate;
        protected Button cmdCancel;

        MessageTips mTips = new MessageTips();
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
            }
            catch (Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }

        protected void cmdUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                ZipHelper zh = new ZipHelper();
                string str = string.Empty;
                HttpPostedFile file = this.fuThemeFile.PostedFile;
                // Every ".zip" in the name is removed, so "blue.zip" yields the folder "blue".
                string pathName = this.fuThemeFile.FileName.Replace(".zip", "");

                string themesPath = Server.MapPath(string.Format("{0}Effects/{1}/Themes/", this.ModulePath, Settings_EffectName));
                string fullPath = Server.MapPath(string.Format("{0}Effects/{1}/Themes/{2}/", this.ModulePath, Settings_EffectName, pathName));
                if (!IsWithinFolder(themesPath, fullPath))
                {
                    throw new System.IO.InvalidDataException("Invalid theme file name.");
                }
                // Runs before the folder is created, so a rejected archive leaves no new directory
                // behind.
                CheckArchiveEntries(file.InputStream, fullPath);
                System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(fullPath);
                if (!dir.Exists)
                {
                    dir.Create();
                }
                zh.UnZipDir(file.InputStream, dir.FullName, "", ref str);
                mTips.LoadMessage("ImportThemeSuccess", EnumTips.Success, this, new string[] { pathName });
                Response.Redirect(xUrl("Effect_Install"), false);
            }
            catch (Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }
        private static bool IsWithinFolder(string baseFolder, string path)
        {
            string sep = System.IO.Path.DirectorySeparatorChar.ToString();
            // GetFullPath resolves "..", and each side ends in exactly one separator so a sibling
            // that shares a prefix fails: root "...\Themes\blue\" does not prefix
            // "...\Themes\blueX\a\". A path equal to the base passes.
            string root = System.IO.Path.GetFullPath(baseFolder).TrimEnd('\\', '/') + sep;
            string target = System.IO.Path.GetFullPath(path).TrimEnd('\\', '/') + sep;
            return target.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private static void CheckArchiveEntries(System.IO.Stream input, string targetFolder)
        {
            ZipInputStream zis = new ZipInputStream(input);
            // The wrapper must not own the upload stream, because the same stream is read again
            // for extraction.
            zis.IsStreamOwner = false;
            ZipEntry entry;
            while ((entry = zis.GetNextEntry()) != null)
            {
                // An entry name such as "../x" resolves above the target folder and stops the
                // whole install.
                if (!IsWithinFolder(targetFolder, System.IO.Path.Combine(targetFolder, entry.Name)))
                {
                    throw new System.IO.InvalidDataException("Invalid entry in theme file: " + entry.Name);
                }
            }
            // Reading the entries moved the stream to its end. Rewinding lets UnZipDir start from
            // the first byte, which needs a seekable stream.
            input.Position = 0;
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
