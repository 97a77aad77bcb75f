/*
 * Wraps one theme record and moves it between the database, the module's Resource/Themes folders
 * and zip packages. Export writes the wrapped record to a Themes.Entity file in
 * Resource/Themes/Temps, copies the theme's folder beside it, zips them, sends the zip to the
 * browser and removes the temporary files. Importing takes two steps: the upload constructor
 * unzips a package into that same Temps folder and reads Themes.Entity back. Import then saves the
 * record and moves Temps into place as the theme's folder. The InstallBy methods read and copy
 * themes shipped under Resource/ImportTheme.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Web;

using DotNetNuke.Common.Utilities;

namespace NorteNor.Modules.xBlog
{
    /// <summary>
    /// 主题 - 实体
    /// </summary>
    [Serializable]
    public class ThemeEntity
    {
        #region Private Properties

        /// <summary>
        /// Null until a constructor or the ThemeItem setter supplies a record; Export and Import do
        /// nothing and return false when it is null.
        /// </summary>
        private NorteNor_xBlog_Themes _ThemeItem;

        #endregion

        #region Constructors

        /// <summary>
        /// Create Class
        /// </summary>
        /// <param name="ThemeID"></param>
        public ThemeEntity(object ThemeID)
            : this(Entity<NorteNor_xBlog_Themes>.FindByKeyForEdit(ThemeID))
        {
        }

        public ThemeEntity(NorteNor_xBlog_Themes Theme)
        {
            this._ThemeItem = Theme;
        }

        /// <summary>
        /// 逐个解析本地包并赋予值
        /// </summary>
        /// <param name="PostedFile"></param>
        /// <param name="pmb"></param>
        public ThemeEntity(HttpPostedFile PostedFile, DotNetNuke.Entities.Modules.PortalModuleBase pmb)
        {
            //1、创建目录
            DirectoryInfo TemplateDir = new DirectoryInfo(pmb.Server.MapPath(String.Format("{0}Resource/Themes/", pmb.ModulePath)));
            if (!TemplateDir.Exists)
            {
                TemplateDir.Create();
            }


            // The extraction target is the shared Temps folder, the same one Export fills and
            // Import moves, so these operations use one location per module path.
            string strUnZipDir_old = String.Format("{0}{1}\\", TemplateDir.FullName, "Temps");

            //3、解压并赋值
            ZipHelper zipClass = new ZipHelper();
            string strUnZipDir = string.Empty;
            // Unzips the uploaded stream straight from the request into Temps.
            zipClass.UnZipDir(PostedFile.InputStream, strUnZipDir_old, "", ref strUnZipDir);


            string themeEntry = String.Format("{0}{1}", strUnZipDir_old, "Themes.Entity");
            FileInfo FileTheme = new FileInfo(themeEntry);
            // A package without Themes.Entity at its root leaves ThemeItem null, which makes a
            // later Import return false.
            if (FileTheme.Exists)
            {
                ThemeEntity theme = this.Deserialize(FileTheme.FullName);
                this._ThemeItem = theme._ThemeItem;
            }
        }

        /// <summary>
        /// Leaves ThemeItem null; Deserialize starts from such an instance before replacing it.
        /// </summary>
        public ThemeEntity()
        { }

        #endregion

        #region Public Properties

        /// <summary>
        /// 获取或设置 Skin 实体
        /// </summary>
        /// <value>
        /// Skin 实体.
        /// </value>
        public NorteNor_xBlog_Themes ThemeItem
        {
            get { return this._ThemeItem; }
            set { this._ThemeItem = value; }
        }

        #endregion

        #region Skin Interface Method

        /// <summary>
        /// 导出 xBlog 皮肤包
        /// </summary>
        public bool Export(DotNetNuke.Entities.Modules.PortalModuleBase pmb)
        {
            bool Result = false;
            // Only a theme that has been saved, with a positive ID, can be exported; otherwise
            // false is returned without touching the disk.
            if (this._ThemeItem != null && this._ThemeItem.ID > 0)
            {
                List<String> FileList = new List<String>();

                DirectoryInfo RepositoryDir = new DirectoryInfo(pmb.Server.MapPath(String.Format("{0}Resource/Themes/Temps/", pmb.ModulePath)));
                if (!RepositoryDir.Exists)
                {
                    RepositoryDir.Create();
                }

                string EntityPath = String.Format("{0}{1}", RepositoryDir.FullName, "Themes.Entity");
                // The entity file is listed with the copied theme files so it is zipped and then
                // deleted along with them.
                FileList.Add(EntityPath);
                this.Serializable(EntityPath, this);


                //1、获取主题目录
                DirectoryInfo ThemeDir = new DirectoryInfo(pmb.Server.MapPath(String.Format("{0}Resource/Themes/{1}/", pmb.ModulePath, this._ThemeItem.Name)));
                // The theme folder is copied only when it has files at its top level; a folder
                // holding only subfolders is skipped, leaving just the entity file in the package.
                if (ThemeDir.Exists && ThemeDir.GetFiles().Length > 0)
                {
                    this.CopyFiles(ThemeDir.FullName, RepositoryDir.FullName, ref FileList);
                }

                //2、获取复制到仓库目录的所有主题文件
                if (FileList != null && FileList.Count > 0)
                {
                    ZipHelper zip = new ZipHelper();
                    // For Name Blue and Version 1.0 this gives NorteNor_xBlog_Blue_1.0_Theme.zip
                    // inside Temps; an older zip of that name is removed first.
                    string strZipFile = String.Format("{0}NorteNor_xBlog_{1}_{2}_Theme.zip", RepositoryDir.FullName, this._ThemeItem.Name, this._ThemeItem.Version);
                    if (File.Exists(strZipFile))
                        File.Delete(strZipFile);

                    // Level 9 compression over the listed files, with Temps passed as the base
                    // folder.
                    zip.Zip(strZipFile, RepositoryDir.FullName, 9, null, FileList);

                    //1、压缩最终完成，请删除压缩文件列表，剩余压缩文件.zip和主题序列化文件
                    foreach (string strFilePath in FileList)
                    {
                        // Removes each listed file after zipping, so only the zip remains to send.
                        if (File.Exists(strFilePath))
                            File.Delete(strFilePath);
                    }

                    //2、下载到客户端电脑
                    try
                    {
                        // If the download call throws, Result stays false; either way the finally
                        // block deletes the zip.
                        DotNetNuke.Common.Utilities.FileSystemUtils.DownloadFile(strZipFile);
                        Result = true;
                    }
                    catch
                    {
                    }
                    finally
                    {

                        if (File.Exists(strZipFile))
                        {
                            //删除最终创建的压缩文件
                            File.Delete(strZipFile);
                        }
                    }
                }
            }
            return Result;
        }

        /// <summary>
        /// 导入 xBlog 皮肤包
        /// </summary>
        /// <returns></returns>
        public bool Import(DotNetNuke.Entities.Modules.PortalModuleBase pmb)
        {
            bool Result = false;
            // The name must be a valid single folder directly under Resource/Themes, as checked by
            // IsThemeFolderName.
            if (this._ThemeItem != null && !String.IsNullOrEmpty(this._ThemeItem.Name) && this.IsThemeFolderName(pmb, this._ThemeItem.Name))
            {
                bool bol_update = false;
                // Themes are matched by Name: an existing record with that name lends its ID to
                // the imported item, which then overwrites that record instead of adding a second
                // row.
                if (Entity<NorteNor_xBlog_Themes>.FindCount("Name", this._ThemeItem.Name) > 0)
                {
                    var theme = Entity<NorteNor_xBlog_Themes>.Find("Name", this._ThemeItem.Name);
                    this._ThemeItem.ID = theme.ID;
                    bol_update = true;
                }

                this._ThemeItem.LastIP = WebHelper.UserHost;
                this._ThemeItem.LastUser = pmb.UserId;
                this._ThemeItem.LastTime = DateTime.Now;
                // The imported record is re-bound to the importing module and portal, whatever the
                // package held for these values.
                this._ThemeItem.ModuleId = pmb.ModuleId;
                this._ThemeItem.PortalId = pmb.PortalId;

                if (!bol_update)
                {
                    this._ThemeItem.Insert();
                }
                else
                {
                    this._ThemeItem.Update();
                }

                DirectoryInfo TempThemeInfo = new DirectoryInfo(pmb.Server.MapPath(String.Format("{0}Resource/Themes/Temps/", pmb.ModulePath)));

                // Names the Themes.Entity file extracted into Temps; deleting it keeps the package
                // metadata out of the installed theme folder.
                string TempEntry = String.Format("{0}{1}", TempThemeInfo, "Themes.Entity");
                this.DeleteFile(TempEntry);

                lock (this)
                {
                    try
                    {
                        //3、移动目录
                        DirectoryInfo CurrThemeInfo = new DirectoryInfo(pmb.Server.MapPath(String.Format("{0}Resource/Themes/{1}/", pmb.ModulePath, this._ThemeItem.Name)));
                        // An existing folder for this theme is removed completely, files first and
                        // then the whole tree, before Temps is renamed into its place.
                        if (CurrThemeInfo.Exists)
                        {
                            foreach (FileInfo fileInfo in CurrThemeInfo.GetFiles())
                            {
                                fileInfo.Delete();
                            }
                            CurrThemeInfo.Delete(true);
                        }
                        // Moving consumes the Temps folder; Export recreates it when needed.
                        TempThemeInfo.MoveTo(CurrThemeInfo.FullName);
                    }
                    catch (IOException)
                    {
                        // The database record has already been inserted or updated when a file
                        // error returns false here.
                        return false;
                    }


                }

                Result = true;
            }
            return Result;
        }

        /// <summary>
        /// 拷贝目录以及下面的文件夹中所有文件到指定的目录。
        /// </summary>
        /// <param name="varFromDirectory">原始目录</param>
        /// <param name="varToDirectory">目标目录</param>
        private void CopyFiles(string varFromDirectory, string varToDirectory, ref List<String> filesOrDirectoriesPaths)
        {
            // The target is created even when the source is missing.
            Directory.CreateDirectory(varToDirectory);

            //如果源文件夹不存在，则返回
            if (!Directory.Exists(varFromDirectory))
            {
                return;
            }

            string[] directories = Directory.GetDirectories(varFromDirectory);

            if (directories.Length > 0)
            {
                foreach (string directoryPath in directories)
                {
                    // Example: source subfolder C:\T\Blue\css and target C:\R\ give C:\R\\css,
                    // which the Replace collapses to C:\R\css; subfolders are handled before this
                    // folder's own files.
                    CopyFiles(directoryPath, (varToDirectory + directoryPath.Substring(directoryPath.LastIndexOf("\\"))).Replace("\\\\", "\\"), ref filesOrDirectoriesPaths);
                }
            }
            {
                string[] files = Directory.GetFiles(varFromDirectory);

                if (files.Length > 0)
                {
                    foreach (string filePath in files)
                    {
                        string fileName = filePath.Substring(filePath.LastIndexOf("\\"));
                        string destination = (varToDirectory + fileName).Replace("\\\\", "\\");
                        // Files whose destination path contains Thumbs.db are neither copied nor
                        // listed.
                        if (destination.IndexOf("Thumbs.db") < 0)
                        {
                            File.Copy(filePath, destination, true);
                            // Only copied file paths are collected, never folder paths; callers
                            // use the count and these paths for zipping and cleanup.
                            filesOrDirectoriesPaths.Add(destination);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 加载默认Theme实体对象
        /// </summary>
        /// <param name="pmb"></param>
        /// <returns></returns>
        public NorteNor_xBlog_Themes InstallByLoad(DotNetNuke.Entities.Modules.PortalModuleBase pmb)
        {
            return this.InstallByLoad(pmb, "Default");
        }

        /// <summary>
        /// 加载Theme实体对象时退件牟发现，从ImportTheme文件夹下查找并得到。
        /// </summary>
        public NorteNor_xBlog_Themes InstallByLoad(DotNetNuke.Entities.Modules.PortalModuleBase pmb, string ThemeName)
        {
            DirectoryInfo ImportThemeInfo = new DirectoryInfo(pmb.Server.MapPath(String.Format("{0}Resource/ImportTheme/{1}/", pmb.ModulePath, ThemeName)));
            FileInfo FileConfig = new FileInfo(String.Format("{0}{1}", ImportThemeInfo.FullName, "Themes.Entity"));
            // A missing Themes.Entity yields an empty, unsaved theme object rather than null.
            if (FileConfig.Exists)
            {
                ThemeEntity themeEntity = this.Deserialize(FileConfig.FullName);
                return themeEntity._ThemeItem;
            }
            //不存在，指定一个无任何属性值的。
            return new NorteNor_xBlog_Themes();
        }

        /// <summary>
        /// 当模板目录不为空，且文件个数>0 ，则显示操作。
        /// 加载默认Theme必须用Load方法才支持。
        /// </summary>
        public bool InstallBySave(string ThemeName, DotNetNuke.Entities.Modules.PortalModuleBase pmb)
        {
            return this.InstallBySave(ThemeName, "Default", pmb);
        }
        /// <summary>
        /// 此方法用于完成最终的模板安装 - 从ImportTheme文件夹下移动到Theme目录下。
        /// </summary>
        /// <returns></returns>
        public bool InstallBySave(string ThemeName, string OldThemeName, DotNetNuke.Entities.Modules.PortalModuleBase pmb)
        {
            bool Result = false;

            List<string> FileList = new List<string>();

            DirectoryInfo ImportThemeInfo = new DirectoryInfo(pmb.Server.MapPath(String.Format("{0}Resource/ImportTheme/{1}/", pmb.ModulePath, OldThemeName)));
            DirectoryInfo Repository = new DirectoryInfo(pmb.Server.MapPath(String.Format("{0}Resource/Themes/{1}/", pmb.ModulePath, ThemeName)));

            // Copies the whole ImportTheme/OldThemeName tree into Themes/ThemeName, overwriting
            // files of the same name.
            this.CopyFiles(ImportThemeInfo.FullName, Repository.FullName, ref FileList);

            // Success means at least one file was copied; the copied Themes.Entity is then deleted
            // so only theme files remain.
            if (FileList.Count > 0)
            {
                FileInfo FileConfig = new FileInfo(Repository.FullName + "Themes.Entity");
                if (FileConfig.Exists)
                    FileConfig.Delete();
                Result = true;
            }
            return Result;
        }

        /// <summary>
        /// 功能 - 选择是否需要呢覆盖已经存在的同名模板，按true,false参数区分。
        /// </summary>
        /// <returns></returns>
        public bool InstallByAuto(bool Rewrite, DotNetNuke.Entities.Modules.PortalModuleBase pmb)
        {
            bool Result = false;

            DirectoryInfo ImportThemeInfo = new DirectoryInfo(pmb.Server.MapPath(String.Format("{0}Resource/ImportTheme/", pmb.ModulePath)));
            DirectoryInfo ThemeInfo = new DirectoryInfo(pmb.Server.MapPath(String.Format("{0}Resource/Themes/", pmb.ModulePath)));

            DirectoryInfo[] dir_I = ImportThemeInfo.GetDirectories();
            foreach (DirectoryInfo var_I_Info in dir_I)
            {
                //读取Theme对象
                NorteNor_xBlog_Themes themeItem = this.InstallByLoad(pmb, var_I_Info.Name);
                themeItem.PortalId = pmb.PortalId;
                themeItem.ModuleId = pmb.ModuleId;
                themeItem.LastUser = pmb.UserId;
                themeItem.LastTime = DateTime.Now;
                themeItem.LastIP = WebHelper.UserHost;

            }
            DirectoryInfo[] dir_T = ThemeInfo.GetDirectories();

            return Result;
        }

        #endregion


        #region Entity Serializable

        /// <summary>
        /// Serializable
        /// </summary>
        /// <param name="SavePath"></param>
        /// <param name="Theme"></param>
        public void Serializable(String SavePath, ThemeEntity Theme)
        {
            // The whole wrapper, including ThemeItem, is serialized to a string and written over
            // any existing file; Deserialize reads it back with the same ConvertTo helper.
            string entityJSon = ConvertTo.Serialize<ThemeEntity>(Theme);
            using (TextWriter tw = new StreamWriter(SavePath, false))
            {
                tw.Write(entityJSon);
                tw.Close();
                tw.Dispose();
            }
        }

        /// <summary>
        /// 反序列化
        /// </summary>
        /// <param name="SavePath"></param>
        /// <returns></returns>
        public ThemeEntity Deserialize(String SavePath)
        {
            ThemeEntity o = new ThemeEntity();
            using (TextReader tr = new StreamReader(SavePath))
            {
                // The default instance made above is replaced by the deserialized one; a missing
                // file throws from StreamReader to the caller.
                o = ConvertTo.Deserialize<ThemeEntity>(tr.ReadToEnd());
                tr.Close();
                tr.Dispose();
            }
            return o;
        }
        #endregion


        #region Private Method - 删除目录或文件

        private bool IsThemeFolderName(DotNetNuke.Entities.Modules.PortalModuleBase pmb, string themeName)
        {
            // Rejects names containing characters that are invalid in a file name, such as path
            // separators.
            if (themeName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                return false;
            DirectoryInfo themesDir = new DirectoryInfo(pmb.Server.MapPath(String.Format("{0}Resource/Themes/", pmb.ModulePath)));
            DirectoryInfo themeDir = new DirectoryInfo(Path.Combine(themesDir.FullName, themeName));
            // The candidate must resolve to a direct child of Themes. Blue passes, while ..
            // resolves to Resource itself, whose parent is not Themes, so it fails. Trailing
            // separators are trimmed and the comparison ignores case.
            return themeDir.Parent != null && String.Equals(themeDir.Parent.FullName.TrimEnd(Path.DirectorySeparatorChar), themesDir.FullName.TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase);
        }

        private void DeleteFile(FileInfo file)
        {
            if (file.Exists)
            {
                file.Delete();
            }
        }

        private void DeleteFile(string file)
        {
            if (File.Exists(file))
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Deletes the folder with all its contents if it exists; a missing folder is not an error.
        /// </summary>
        public void DeleteDirectory(DirectoryInfo dir)
        {
            if (dir.Exists)
            {
                dir.Delete(true);
            }
        }

        public void DeleteDirectory(string dir)
        {
            if (Directory.Exists(dir))
            {
                Directory.Delete(dir, true);
            }
        }
        #endregion

    }
}
