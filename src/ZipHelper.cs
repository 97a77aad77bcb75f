/*
 * Wraps SharpZipLib to build and unpack zip archives on disk. To create archives, it walks folders
 * recursively. Zip writes the collected paths relative to a top folder, and the two ZipFileDictory
 * overloads write nested entries. ZipFile and the three-argument Zip cover single files. The
 * extraction methods read entries one by one, drop any whose resolved path escapes the target
 * folder via IsWithinFolder, and copy data in 2048-byte chunks. UnZipDir also skips server-side
 * file types and logs what it created. The class keeps no state between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Checksums;
using ICSharpCode.SharpZipLib.Zip;

namespace NorteNor.Modules.xBlog
{
    public class ZipHelper
    {
        /// <summary>
        /// Builds one archive at strZipPath from a mix of file and folder paths. Paths that are
        /// neither are ignored, and if nothing is collected, no archive file is created. Entry
        /// names are the paths with every occurrence of strZipTopDirectoryPath removed, and each
        /// entry is stamped with the current time.
        /// </summary>
        public void Zip(string strZipPath, string strZipTopDirectoryPath, int intZipLevel, string strPassword, List<string> filesOrDirectoriesPaths)
        {
            //保存所有需要压缩的文件地址
            List<string> AllFilesPath = new List<string>();

            //得出AllFilesPath所有文件地址
            if (filesOrDirectoriesPaths.Count > 0)
            {
                for (int i = 0; i < filesOrDirectoriesPaths.Count; i++)
                {
                    if (File.Exists(filesOrDirectoriesPaths[i]))
                    {
                        AllFilesPath.Add(filesOrDirectoriesPaths[i]);
                    }
                    else if (Directory.Exists(filesOrDirectoriesPaths[i]))
                    {
                        // Expands the folder into its files, depth first, and adds each empty
                        // folder as its path plus a slash.
                        GetDirectoryFiles(filesOrDirectoriesPaths[i], AllFilesPath);
                    }
                }
            }

            //开始压缩
            if (AllFilesPath.Count > 0)
            {
                ZipOutputStream zipStream = new ZipOutputStream(File.Create(strZipPath));
                zipStream.SetLevel(intZipLevel);
                zipStream.Password = strPassword;

                for (int i = 0; i < AllFilesPath.Count; i++)
                {
                    string filePath = AllFilesPath[i].ToString();

                    try
                    {
                        //压缩文件为空文件夹
                        if (filePath.Substring(filePath.Length - 1) == @"/")
                        {
                            // The trailing slash is the marker GetDirectoryFiles appends for an
                            // empty folder. Only these entries get a leading backslash trimmed,
                            // and they produce a folder entry with no data.
                            string strEntry = filePath.Replace(strZipTopDirectoryPath, "");
                            if (strEntry.StartsWith(@"\"))
                            {
                                strEntry = strEntry.Substring(1);
                            }

                            //定义压缩实体
                            ICSharpCode.SharpZipLib.Zip.ZipEntry anEntry = new ICSharpCode.SharpZipLib.Zip.ZipEntry(strEntry);
                            anEntry.DateTime = DateTime.Now;
                            zipStream.PutNextEntry(anEntry);
                        }
                        //压缩文件
                        else
                        {
                            // The whole file is read into one buffer sized to its length and then
                            // written as a single entry.
                            FileStream fs = File.OpenRead(filePath);

                            byte[] buffer = new byte[fs.Length];

                            fs.Read(buffer, 0, buffer.Length);

                            string strEntry = "";

                            // Paths ending in dll keep only the part from the last backslash on,
                            // which drops their folders; for example, C:\site\bin\a.dll becomes
                            // \a.dll. Other files keep their path relative to the top folder; for
                            // example, top C:\site with C:\site\css\a.css gives \css\a.css.
                            if (filePath.Substring(filePath.Length - 3) == "dll")
                            {
                                strEntry = filePath.Substring(filePath.LastIndexOf("\\"));
                            }
                            else
                            {
                                strEntry = filePath.Replace(strZipTopDirectoryPath, "");
                            }

                            //定义压缩实体
                            ICSharpCode.SharpZipLib.Zip.ZipEntry anEntry = new ICSharpCode.SharpZipLib.Zip.ZipEntry(strEntry);
                            anEntry.DateTime = DateTime.Now;
                            zipStream.PutNextEntry(anEntry);
                            zipStream.Write(buffer, 0, buffer.Length);

                            fs.Close();
                            fs.Dispose();
                        }
                    }
                    catch
                    {
                        // The archive stream is closed before rethrowing so the output file handle
                        // is released.
                        zipStream.Close();
                        throw;
                    }
                }

                // Finish writes the archive's central directory; without it the file is not a
                // readable zip.
                zipStream.Finish();
                zipStream.Close();
            }
        }

        /// <summary>
        /// 文件解压
        /// </summary>
        public void UnZip(string ZipPath, string Path)
        {
            UnZip(File.OpenRead(ZipPath), Path);
        }

        /// <summary>
        /// Extracts into Path by plain concatenation, so Path must end with a separator. For
        /// example, C:\out\ plus img/a.png gives C:\out\img/a.png, while C:\out would give
        /// C:\outimg/a.png. Inside this method the parameter named Path hides the System.IO.Path
        /// class, which is why the class name is written out in full.
        /// </summary>
        public void UnZip(Stream InputStream, string Path)
        {
            ZipInputStream ZipIn = new ZipInputStream(InputStream);
            try
            {
                ZipEntry aEntry;
                while ((aEntry = ZipIn.GetNextEntry()) != null)
                {
                    // Entries whose resolved path leaves Path, such as names using .., are skipped
                    // without error.
                    if (!IsWithinFolder(Path, Path + aEntry.Name))
                    {
                        continue;
                    }
                    if (aEntry.IsDirectory)
                    {
                        DirectoryInfo outDir = new DirectoryInfo(Path + aEntry.Name);
                        if (outDir.Exists != true)
                        {
                            outDir.Create();
                        }
                    }
                    else
                    {
                        string fileName = System.IO.Path.GetFileName(aEntry.Name);
                        // An entry whose name ends in a folder separator has no file part and is
                        // skipped here.
                        if (fileName != string.Empty)
                        {
                            //extract file
                            string fwDir = System.IO.Path.GetDirectoryName(Path + aEntry.Name);
                            if (!string.IsNullOrEmpty(fwDir))
                            {
                                Directory.CreateDirectory(fwDir);
                            }
                            using (FileStream fw = File.Create(Path + aEntry.Name))
                            {
                            int size = 2048;
                            byte[] buffer = new byte[2048];
                            // Read returns data from the current entry only and 0 at its end,
                            // which ends the loop before the next GetNextEntry.
                            while (true)
                            {
                                size = ZipIn.Read(buffer, 0, buffer.Length);
                                if (size > 0)
                                {
                                    fw.Write(buffer, 0, size);
                                }
                                else
                                {
                                    break;
                                }
                            }

                            fw.Close();
                            fw.Dispose();
                            fw.Close();
                            fw.Dispose();
                            }
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                ZipIn.Close();
                ZipIn.Dispose();
            }
        }

        /// <summary>
        /// Unpacks a zip stream into strToPath, again by plain concatenation. It returns the name
        /// of the last .fuc entry seen, or an empty string if there is none. installinfo gains one
        /// HTML line per file created, so callers pass in their running log. Entries outside
        /// strToPath or with a server-side extension are skipped.
        /// </summary>
        public string UnZipDir(Stream strFromPath, string strToPath, string dllPath, ref string installinfo)
        {
            string ReturnValue = "";
            //压缩文件为压缩文件流
            ZipInputStream fromPath = new ZipInputStream(strFromPath);
            try
            {
            //压缩文件实体
            ZipEntry aEntry;
            //自动提取压缩文件目录结构到zip File文件路径
            while ((aEntry = fromPath.GetNextEntry()) != null)
            {
                string FileToUp = strToPath + aEntry.Name;
                if (!IsWithinFolder(strToPath, FileToUp) || IsServerFile(aEntry.Name))
                {
                    continue;
                }
                // 检查 Name是否包含父目录，并创建
                FileInfo fInfo = new FileInfo(FileToUp);
                if (!System.IO.Directory.Exists(fInfo.DirectoryName))
                {
                    Directory.CreateDirectory(fInfo.DirectoryName);
                }

                if (!aEntry.IsDirectory)
                {

                    //压缩文件目录下的所有文件（excel.dll等）解压拷贝到网站bin目录
                    if (Path.GetExtension(aEntry.Name).ToLower() == ".dll")
                    {
                        FileToUp = dllPath + aEntry.Name;
                        if (!IsWithinFolder(dllPath, FileToUp))
                        {
                            continue;
                        }
                    }
                    // When several .fuc entries exist, the last one in archive order becomes the
                    // return value.
                    if (Path.GetExtension(aEntry.Name).ToLower() == ".fuc")
                    {
                        ReturnValue = aEntry.Name;
                    }
                    // Forward slashes from zip entry names are turned into backslashes before the
                    // file is created.
                    FileToUp = FileToUp.Replace("/", @"\");
                    if (FileToUp != string.Empty)
                    {
                        //解压文件
                        using (FileStream fw = File.Create(FileToUp))
                        {
                        // The log line is added as soon as the file is created, before its data is
                        // copied.
                        installinfo = installinfo + "<strong>Info  Created</strong> " + FileToUp + "<br>";
                        int size = 2048;
                        byte[] buffer = new byte[2048];
                        while (true)
                        {
                            size = fromPath.Read(buffer, 0, buffer.Length);
                            if (size > 0)
                            {
                                fw.Write(buffer, 0, size);
                            }
                            else
                            {
                                break;
                            }
                        }
                        fw.Close();
                        fw.Dispose();
                        }
                    }
                }
                else
                {
                    //解压压缩包
                    FileToUp = FileToUp.Replace("/", @"\");
                    if (!Directory.Exists(FileToUp))
                    {
                        Directory.CreateDirectory(FileToUp);
                    }
                }
            }


            }
            finally
            {
            fromPath.Close();
            fromPath.Dispose();
            }
            return ReturnValue;
        }

        /// <summary>
        /// A file that the web server would run or read as its configuration; such entries of an
        /// uploaded package are not extracted.
        /// </summary>
        internal static bool IsServerFile(string name)
        {
            // Compares the extension without its dot, in lower case. For example, bin/App.DLL
            // gives dll and matches, and web.config gives config. A name with no extension gives
            // an empty string and never matches.
            string extension = System.IO.Path.GetExtension(name).TrimStart('.').ToLowerInvariant();
            return Array.IndexOf(new string[] { "aspx", "ascx", "ashx", "asmx", "asax", "axd", "svc", "master", "config", "cs", "vb", "dll", "exe", "asp", "cshtml", "vbhtml", "soap", "rem" }, extension) >= 0;
        }

        /// <summary>
        /// Decides whether target resolves inside folder. Both paths are made absolute and stripped
        /// of trailing separators, and target must equal the root or start with root plus a
        /// separator, ignoring case. For example, root C:\themes\Blue with
        /// C:\themes\Blue\..\Red\x.css resolves to C:\themes\Red\x.css and fails, and the added
        /// separator keeps C:\themes\Blue2\a from passing. An empty folder means the current
        /// directory.
        /// </summary>
        private static bool IsWithinFolder(string folder, string target)
        {
            char[] separators = new char[] { System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar };
            string root = System.IO.Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder).TrimEnd(separators);
            string full = System.IO.Path.GetFullPath(target).TrimEnd(separators);
            return full.Equals(root, StringComparison.OrdinalIgnoreCase)
                || full.StartsWith(root + System.IO.Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// 递归获取所有文件
        /// </summary>
        private void GetDirectoryFiles(string strParentDirectoryPath, List<string> AllFilesPath)
        {
            //压缩文件夹下的所有文件夹及文件
            string[] filesPath = Directory.GetFiles(strParentDirectoryPath);

            int i;
            for (i = 0; i < filesPath.Length; i++)
            {
                AllFilesPath.Add(filesPath[i]);
            }

            //压缩文件夹下的所有文件夹
            string[] directoryPath = Directory.GetDirectories(strParentDirectoryPath);

            // Recursion is depth first, so a folder's own files always come before those of its
            // subfolders.
            for (int j = 0; j < directoryPath.Length; j++)
            {
                GetDirectoryFiles(directoryPath[j], AllFilesPath);
            }

            // A folder with no files and no subfolders is recorded as its path plus a slash, the
            // marker Zip turns into an empty folder entry. A folder that holds only empty
            // subfolders adds nothing for itself, since those subfolders carry the markers.
            if (filesPath.Length == 0 && directoryPath.Length == 0)
            {
                AllFilesPath.Add(strParentDirectoryPath + "/");
            }
        }

        /// <summary>
        /// 创建指定的文件夹及相关的压缩实体
        /// </summary>
        public bool ZipFileDictory(string FolderToZip, ICSharpCode.SharpZipLib.Zip.ZipOutputStream s, string ParentFolderName)
        {
            // Writes FolderToZip as a folder entry under ParentFolderName, then each of its files,
            // then recurses into subfolders with the longer parent name. On Windows, Path.Combine
            // joins with a backslash, so parent Blue and folder img yield entry Blue\img/ and
            // files such as Blue\img/a.png. A failure among this folder's files only sets the
            // result to false, and subfolders are still visited. The first subfolder that fails
            // returns false at once.
            bool res = true;

            ZipEntry entry = null;

            FileStream fs = null;

            string[] filenames, folders;

            Crc32 crc = new Crc32();

            byte[] buffer;

            try
            {

                entry = new ZipEntry(Path.Combine(ParentFolderName, Path.GetFileName(FolderToZip) + "/"));

                s.PutNextEntry(entry);
                s.Flush();

                filenames = Directory.GetFiles(FolderToZip);

                foreach (string file in filenames)
                {

                    fs = File.OpenRead(file);

                    buffer = new byte[fs.Length];

                    fs.Read(buffer, 0, buffer.Length);

                    entry = new ZipEntry(Path.Combine(ParentFolderName, Path.GetFileName(FolderToZip) + "/" + Path.GetFileName(file)));

                    entry.DateTime = DateTime.Now;

                    // Size and CRC-32 are computed from the full buffer and set on the entry
                    // before PutNextEntry.
                    entry.Size = fs.Length;

                    fs.Close();

                    crc.Reset();

                    crc.Update(buffer);

                    entry.Crc = crc.Value;

                    s.PutNextEntry(entry);
                    s.Write(buffer, 0, buffer.Length);
                }
            }

            catch
            {
                res = false;
            }

            finally
            {
                if (fs != null)
                {
                    fs.Close();
                    fs = null;
                }
                if (entry != null)
                {
                    entry = null;
                }
                GC.Collect();
                GC.Collect(1);
            }

            // Listing subfolders sits outside the try, so an error there reaches the caller as an
            // exception instead of becoming false.
            folders = Directory.GetDirectories(FolderToZip);

            foreach (string folder in folders)
                if (!ZipFileDictory(folder, s, Path.Combine(ParentFolderName, Path.GetFileName(FolderToZip))))
                    return false;

            return res;
        }

        /// <summary>
        /// 压缩指定的文件夹
        /// </summary>
        /// <param name="FolderToZip">被压缩的文件夹</param>
        /// <param name="ZipedFile">压缩后输出的文件名及路径</param>
        /// <param name="Password">解压密码</param>
        public bool ZipFileDictory(string FolderToZip, string ZipedFile, string Password)
        {

            // A missing folder returns false without creating the archive file. Otherwise the top
            // folder becomes the root entry, at compression level 6.
            if (!Directory.Exists(FolderToZip))
            {
                return false;
            }

            bool res;

            ZipOutputStream s = new ZipOutputStream(File.Create(ZipedFile));

            s.SetLevel(6);

            s.Password = Password;

            res = ZipFileDictory(FolderToZip, s, "");

            s.Finish();

            s.Close();

            return res;
        }

        /// <summary>
        /// 压缩文件
        /// </summary>
        /// <param name="FileToZip">要进行压缩的文件名</param>
        /// <param name="ZipedFile">压缩后生成的压缩文件名</param>
        /// <param name="Password">解压的密码</param>
        public bool ZipFile(string FileToZip, string ZipedFile, string Password)
        {
            // Unlike the folder variant, a missing source throws FileNotFoundException instead of
            // returning false.
            if (!File.Exists(FileToZip))
            {
                throw new System.IO.FileNotFoundException("指定要压缩的文件: " + FileToZip + " 不存在!");
            }

            FileStream ZipFile = null;

            ZipOutputStream ZipStream = null;

            ZipEntry ZipEntry = null;

            bool res = true;

            try
            {
                ZipFile = File.OpenRead(FileToZip);

                byte[] buffer = new byte[ZipFile.Length];

                ZipFile.Read(buffer, 0, buffer.Length);

                ZipFile.Close();

                // The same variable is reused for the output file once the source has been read
                // fully into memory.
                ZipFile = File.Create(ZipedFile);

                ZipStream = new ZipOutputStream(ZipFile);

                ZipStream.Password = Password;

                ZipEntry = new ZipEntry(Path.GetFileName(FileToZip));

                ZipStream.PutNextEntry(ZipEntry);

                ZipStream.SetLevel(6);

                ZipStream.Write(buffer, 0, buffer.Length);
            }

            catch
            {
                // Any failure while writing becomes false, and the finally block still finishes
                // and closes whatever streams were opened.
                res = false;
            }
            finally
            {
                if (ZipEntry != null)
                {
                    ZipEntry = null;
                }
                if (ZipStream != null)
                {
                    ZipStream.Finish();
                    ZipStream.Close();
                }
                if (ZipFile != null)
                {
                    ZipFile.Close();
                    ZipFile = null;
                }

                GC.Collect();
                GC.Collect(1);
            }

            return res;
        }

        /// <summary>
        /// 压缩文件,文件夹统一方法,如果要压缩的是文件夹,则第二个参数被忽略
        /// </summary>
        /// <param name="FileToZip">要压缩的文件或文件夹路径</param>
        /// <param name="ZipedFile">压缩后的输出文件名及路径</param>
        /// <param name="Password">解压密码</param>
        public bool Zip(string FileToZip, string ZipedFile, string Password)
        {
            // Folders are checked first. Both branches write to ZipedFile, and a path that is
            // neither a folder nor a file returns false.
            if (Directory.Exists(FileToZip))
            {
                return ZipFileDictory(FileToZip, ZipedFile, Password);
            }
            if (File.Exists(FileToZip))
            {
                return ZipFile(FileToZip, ZipedFile, Password);
            }

            return false;
        }

        /// <summary>
        /// 解压文件
        /// </summary>
        /// <param name="FileToUpZip">要解压的文件及路径</param>
        /// <param name="ZipedFolder">要解压到的目标文件夹</param>
        /// <param name="Password">解压密码</param>
        public void UnZip(string FileToUpZip, string ZipedFolder, string Password)
        {
            // A missing archive returns quietly, and the target folder is created when absent.
            if (!File.Exists(FileToUpZip))
            {
                return;
            }

            if (!Directory.Exists(ZipedFolder))
            {
                Directory.CreateDirectory(ZipedFolder);
            }

            ZipInputStream s = null;

            ZipEntry theEntry = null;

            FileStream ZipedFile = null;

            try
            {
                s = new ZipInputStream(File.OpenRead(FileToUpZip));

                s.Password = Password;

                while ((theEntry = s.GetNextEntry()) != null)
                {
                    // Entries with empty names are skipped. Names are joined with Path.Combine, so
                    // ZipedFolder needs no trailing separator here.
                    if (theEntry.Name != string.Empty)
                    {
                        string entryPath = Path.Combine(ZipedFolder, theEntry.Name);
                        if (!IsWithinFolder(ZipedFolder, entryPath))
                        {
                            continue;
                        }
                        // Names ending in a forward or back slash are treated as folders. Any
                        // other entry gets its parent folder created and its data copied in
                        // 2048-byte chunks.
                        if (entryPath.EndsWith("/") || entryPath.EndsWith("\\"))
                        {

                            Directory.CreateDirectory(entryPath);
                        }
                        else
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(entryPath));
                            ZipedFile = File.Create(entryPath);
                            int size = 2048;
                            byte[] buffer = new byte[2048];
                            while (true)
                            {
                                size = s.Read(buffer, 0, buffer.Length);
                                if (size > 0)
                                {
                                    ZipedFile.Write(buffer, 0, size);
                                }
                                else
                                {
                                    break;
                                }
                            }
                            ZipedFile.Close();
                            ZipedFile = null;
                        }
                    }
                }
            }
            finally
            {
                // ZipedFile is cleared after each normal close, so it is non-null only when a copy
                // was interrupted, and the finally block then closes just that open file.
                if (ZipedFile != null)
                {
                    ZipedFile.Close();
                    ZipedFile = null;
                }
                if (theEntry != null)
                {
                    theEntry = null;
                }
                if (s != null)
                {
                    s.Close();
                    s = null;
                }

                GC.Collect();
                GC.Collect(1);
            }
        }
    }
}
