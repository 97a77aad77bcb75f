/*
 * Admin page code for theme packages. Uploading a zip extracts it into the module's Skins folder,
 * and exporting zips the configured skin's folder and streams it to the browser. All three
 * handlers pass errors to ProcessModuleLoadException, and navigation uses xUrl with a redirect
 * that does not end the response.
 */
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DotNetNuke.Common;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Entities.Controllers;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Security.Membership;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Services.FileSystem;

namespace NorteNor.Modules.xBlog
{
    public partial class Manager_Skin_Install : basePortalModule
    {
        /// <summary>
        /// Holds the tip helper used to report a successful import.
        /// </summary>
        MessageTips mTips = new MessageTips();

        #region Event Handlers

        protected void Page_Load(Object sender, System.EventArgs e)
        {
            try
            {
            }
            catch (Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }

        /// <summary>
        /// Nothing happens unless a file was posted. The zip is first saved under
        /// Portals/{PortalId}/xBlog/{ModuleId}/ using the name UploadFile returns, then handed to
        /// xUnzipFile with the Skins folder as target, and finally the uploaded copy is deleted so
        /// only the extracted theme remains.
        /// </summary>
        protected void cmdUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                ZipHelper Zip = new ZipHelper();
                if (fuThemeFile.HasFile)
                {
                    HttpPostedFile file = fuThemeFile.PostedFile;
                    // Used only in the success message text; for example, Blue.zip gives Blue.
                    string ThemeName = fuThemeFile.FileName.Replace(".zip", "");
                    string FolderToZip = Server.MapPath(string.Format("{0}Skins/", ModulePath));
                    DirectoryInfo di = new DirectoryInfo(FolderToZip);
                    if (!di.Exists)
                    {
                        di.Create();
                    }
                    string UploadDirectory = string.Format("~/Portals/{0}/xBlog/{1}/{2}", PortalId, ModuleId, FileSystemUtils.UploadFile(file, this));

                    FileInfo fi = new FileInfo(MapPath(UploadDirectory));
                    FileSystemUtils.xUnzipFile(fi.FullName, FolderToZip, PortalSettings);
                    if (fi.Exists)
                    {
                        fi.Delete();
                    }

                    mTips.LoadMessage("ImportThemeSuccess", EnumTips.Success, this, ThemeName);
                    // Passing false lets the response finish instead of aborting the thread, so no
                    // ThreadAbortException reaches the catch below.
                    Response.Redirect(xUrl("Skin_Skin"), false);
                }
            }
            catch (Exception ex)
            {
                ProcessModuleLoadException(ex);
            }
        }
        protected void cmdCancel_Click(object sender, EventArgs e)
        {
            try
            {
                Response.Redirect(xUrl("Skin_Options"), false);
             }
            catch (Exception ex)
            {
                ProcessModuleLoadException(ex);
            }
        }

        /// <summary>
        /// Exports the skin named by Setting_SkinDB; nothing happens when that setting is missing
        /// or has no name.
        /// </summary>
        protected void cmdExport_Click(object sender, EventArgs e)
        {
            try
            {
                XmlDBEntity xmlThemeDB = Setting_SkinDB;
                if (xmlThemeDB != null && !string.IsNullOrEmpty(xmlThemeDB.Name))
                {
                    ZipHelper Zip = new ZipHelper();
                    string FolderToZip = Server.MapPath(string.Format("{0}Skins/{1}", ModulePath, xmlThemeDB.Name));
                    // The zip is built in a temporary Resource/Themes/Temps folder, which is
                    // created on demand and emptied of this file after the download.
                    string ZipedFile = Server.MapPath(string.Format("{0}Resource/Themes/Temps/{1}.zip", ModulePath, xmlThemeDB.Name));
                    FileInfo temp = new FileInfo(ZipedFile);
                    if (!temp.Directory.Exists)
                    {
                        temp.Directory.Create();
                    }

                    Zip.ZipFileDictory(FolderToZip, ZipedFile, null);
                    // Download errors are swallowed so the finally block always removes the temp
                    // zip. If ZipFileDictory found no skin folder, it wrote no file, and the
                    // existence check skips the delete.
                    try
                    {
                        DotNetNuke.Common.Utilities.FileSystemUtils.DownloadFile(ZipedFile);
                    }
                    catch
                    {                      
                    }
                    finally
                    {
                        if (File.Exists(ZipedFile))
                        {
                            File.Delete(ZipedFile);
                        }                       
                    }
                }
            }
            catch (Exception ex)
            {
                ProcessModuleLoadException(ex);
            }
        }

        #endregion
    }
}
