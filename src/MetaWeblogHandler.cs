/*
 * Serves XML-RPC requests from blog clients (MetaWeblog, Blogger and WordPress-style method names)
 * against the articles, categories, tags and media files of one blog module on a DotNetNuke
 * portal. ProcessRequest checks that the service is enabled, validates the supplied user name and
 * password through ImpersonateUser, rejects callers without a positive user ID, then dispatches on
 * the method name to one handler whose result is set on an XMLRPCResponse and written back. Any
 * exception becomes an XML-RPC fault: MetaWeblogException keeps its code, and every other
 * exception gets code "0". The helpers IsAdministrator, IsAdmin and IsAuthor decide what a caller
 * may create, edit, delete or list. The GoUrl and GoRssUrl helpers turn relative DotNetNuke links
 * into absolute URLs using the request's scheme.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Web;
using System.IO;
using System.Web.Security;
using DotNetNuke.Security.Membership;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Users;
using DotNetNuke.Framework;
using DotNetNuke.Common;

namespace NorteNor.Modules.xBlog
{
    /// <summary>
    /// Summary description for MetaWeblogHandler
    /// </summary>
    public class MetaWeblogHandler : BasePage
    {
        #region 属性定义
        //获取门户设置
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public static PortalSettings PortalSettings
        {
            get
            {
                // Not cached: each access asks PortalController for the current request's
                // settings.
                return PortalController.GetCurrentPortalSettings();
            }
        }


        //获取或设置模块控制器
        private ModuleController _ModuleCtrl = null;
        protected ModuleController ModuleCtrl
        {
            get
            {
                // Created lazily on first use and then reused by this handler instance.
                if (_ModuleCtrl == null)
                {
                    _ModuleCtrl = new ModuleController();
                }
                return _ModuleCtrl;
            }
        }

         // 当前的模块
        private ModuleInfo _Module;
        protected ModuleInfo Module
        {
            get
            {
                if (this._Module == null)
                {
                    // Loaded on first access from ModuleId and TabId, which come from the base
                    // page, and then cached. IsAuthor and the tag updates read Module, so those
                    // IDs must be set before either runs.
                    this._Module = ModuleCtrl.GetModule(ModuleId, TabId, false);
                }
                return this._Module;
            }
        }

        public bool IsReusable
        {
            get { return false; }
        }

        public bool Settings_Enable_MetaWeblog
        {
            get
            {
                // A missing or empty xBlog_MetaWeblog setting counts as enabled. Only a value that
                // Convert.ToBoolean reads as false turns the service off, and a non-boolean string
                // throws, which surfaces as fault "0".
                return (xBlog_Settings["xBlog_MetaWeblog"] == null || string.IsNullOrEmpty(xBlog_Settings["xBlog_MetaWeblog"].ToString()) ? true : Convert.ToBoolean(xBlog_Settings["xBlog_MetaWeblog"]));
            }
        }

        #endregion



        public override void ProcessRequest(HttpContext context)
        {
            try
            {
                // Checked before authentication, so a disabled service answers every call with a
                // fault without validating credentials.
                if (!Settings_Enable_MetaWeblog)
                    throw new MetaWeblogException("0", "MetaWeblog service is not enabled");

                
                string blogUrl = Globals.NavigateURL(TabId);
                if (blogUrl.ToLower().IndexOf("http://") < 0 && blogUrl.ToLower().IndexOf("https://") < 0) {
                    blogUrl = string.Format("{2}://{0}{1}", WebHelper.GetHomeUrl(),blogUrl, (IsSSL ? "https" : "http"));
                }
                XMLRPCRequest request = new XMLRPCRequest(context);

                XMLRPCResponse xmlRPCResponse = new XMLRPCResponse(request.MethodName);

                // This placeholder is replaced by ImpersonateUser, which itself throws fault "11"
                // when validation returns no user.
                UserInfo uInfo = new UserInfo();
                ImpersonateUser(ref uInfo, request.UserName, request.Password);

                // Catches a validated user object that still lacks a positive UserID.
                if (!IsAuthenticated(uInfo))
                    throw new MetaWeblogException("11", "User authentication failed");

                // A method name that matches no case runs no handler, and the response is written
                // with no result property assigned.
                switch (request.MethodName)
                {
                    case "metaWeblog.newPost":
                        // The new article ID comes back as a string. The publish flag chooses
                        // between draft and submitted status.
                        xmlRPCResponse.PostID = NewPost(request.BlogID, uInfo, request.Password, request.Post,request.Publish);
                        break;
                    case "metaWeblog.editPost":
                        xmlRPCResponse.Completed = EditPost(request.PostID, uInfo, request.Password, request.Post,request.Publish);
                        break;
                    case "metaWeblog.getPost":
                        xmlRPCResponse.Post = GetPost(request.PostID, uInfo, request.Password);
                        break;
                    case "metaWeblog.newMediaObject":
                        xmlRPCResponse.MediaInfo = NewMediaObject(request.BlogID, uInfo, request.Password, request.MediaObject, context);
                        break;
                    case "metaWeblog.getCategories":
                        xmlRPCResponse.Categories = GetCategories(request.BlogID, uInfo, request.Password, blogUrl);
                        break;
                    case "metaWeblog.getRecentPosts":
                        xmlRPCResponse.Posts = GetRecentPosts(request.BlogID, uInfo, request.Password, request.NumberOfPosts);
                        break;
                    case "blogger.getUsersBlogs":
                    case "metaWeblog.getUsersBlogs":
                        xmlRPCResponse.Blogs = GetUserBlogs(request.AppKey, uInfo, request.Password, blogUrl);
                        break;
                    case "blogger.deletePost":
                        // For blogger.deletePost the appKey is forwarded, but DeletePost never
                        // reads it. Only PostID and the caller's rights matter.
                        xmlRPCResponse.Completed = DeletePost(request.AppKey, request.PostID, uInfo, request.Password,request.Publish);
                        break;
                    case "wp.getTags":
                    case "blogger.getTags":
                         // Gets the raw user name instead of uInfo. GetKeywords reads neither, so
                         // every authenticated caller sees the module's full tag list.
                         xmlRPCResponse.Keywords = GetKeywords(request.BlogID, request.UserName, request.Password);
                        break;
                }

                xmlRPCResponse.Response(context);
            }
            catch (MetaWeblogException ex)
            {
                // Handler faults keep their own code string, such as "11" for failed
                // authentication or "12" for a failed delete.
                XMLRPCResponse xmlRPCResponse = new XMLRPCResponse("fault");
                MWAFault fault = new MWAFault() { faultCode = ex.Code, faultString = ex.Message };
                xmlRPCResponse.Fault = fault;
                xmlRPCResponse.Response(context);
            }
            catch (Exception ex)
            {
                // Any other exception, including data-layer failures, is reported with code "0"
                // and the raw exception message.
                XMLRPCResponse xmlRPCResponse = new XMLRPCResponse("fault");
                MWAFault fault = new MWAFault() { faultCode = "0", faultString = ex.Message };
                xmlRPCResponse.Fault = fault;
                xmlRPCResponse.Response(context);
            }
        }

         #region Methods

        #region Delete

        internal bool DeletePage(string blogId, string pageId, string userName, string password)
        {
            try
            {
                // The catch below also catches this exception, so callers always receive fault
                // "15" with the unsupported message embedded in its text.
                throw new MetaWeblogException("0", "Does not support this function");
            }
            catch (Exception ex)
            {
                throw new MetaWeblogException("15", string.Format("DeletePage failed.  Error: {0}", ex.Message));
            }
 
        }

        internal bool DeletePost(string appKey, string postId, UserInfo uInfo, string password,bool publish)
        {
            try
            {
                // Site administrators and module admins may delete any article. Users with author
                // rights may delete only articles whose CreateUser is their own ID.
                NorteNor_xBlog_Articles post = Entity<NorteNor_xBlog_Articles>.FindByKeyForEdit(postId);
                if (IsAdministrator(uInfo) || IsAdmin(uInfo))
                {
                    post.Delete();
                }
                else if (IsAuthor(uInfo) && uInfo.UserID == post.CreateUser)
                {
                    post.Delete();
                }
                else
                {
                    throw new MetaWeblogException("0" , "Delete posts insufficient permissions");
                }
                
            }
            catch (Exception ex)
            {
                // Every failure inside the try, including the permission refusal above, is
                // rethrown as fault "12" with the inner message appended.
                throw new MetaWeblogException("12", string.Format("DeletePost failed.  Error: {0}", ex.Message));
            }

            // Reached only when the delete call ran without throwing.
            return true;
           
        }

        #endregion

        #region Edit Operations

        internal bool EditPage(string blogId, string pageId, string userName, string password, MWAPage mwaPage,bool publish)
        {
            throw new MetaWeblogException("0", "Does not support this function");
 
        }

        internal bool EditPost(string postId, UserInfo uInfo, string password, MWAPost sentPost,bool publish)
        {
            // Loaded for editing before the permission test, because the test needs the article's
            // CreateUser.
            NorteNor_xBlog_Articles post = Entity<NorteNor_xBlog_Articles>.FindByKeyForEdit(postId);
            // && binds tighter than ||, so this reads: administrator, or module admin, or (author
            // and creator of this article).
            if (IsAdministrator(uInfo) || IsAdmin(uInfo) || IsAuthor(uInfo) && (uInfo.UserID == post.CreateUser))
            {

                // Same default as the service switch: a missing or empty xBlog_ArticleCheck means
                // articles need review.
                bool xBlogArticleCheck = (xBlog_Settings["xBlog_ArticleCheck"] == null || string.IsNullOrEmpty(xBlog_Settings["xBlog_ArticleCheck"].ToString()) ? true : Convert.ToBoolean(xBlog_Settings["xBlog_ArticleCheck"]));
                // With publish true, review on gives WaitApprove and review off gives Approved.
                // With publish false the status is always Draft.
                int status = publish ? (xBlogArticleCheck ? (int)ArtilceStatus.WaitApprove : (int)ArtilceStatus.Approved) : (int)ArtilceStatus.Draft;
                if (IsAdministrator(uInfo) || IsAdmin(uInfo))
                {
                    // Administrators and module admins skip review, so their published edits go
                    // straight to Approved.
                    status = publish ? (int)ArtilceStatus.Approved : (int)ArtilceStatus.Draft;
                }

                post.Title = sentPost.title;
                // Stored HTML-encoded. GetPost and GetRecentPosts HtmlDecode it, so clients get
                // back the markup they sent.
                post.ContentText = HttpUtility.HtmlEncode(sentPost.description);
                post.Status = status;
                post.Summary = sentPost.excerpt;
                // The client's tag list is joined into one string by Common.GetStringByList. Reads
                // split it again with Common.GetList.
                post.Tags = Common.GetStringByList(sentPost.tags);

                // DateTime.MinValue counts as "no date sent" and leaves the stored PublishTime
                // unchanged.
                if (sentPost.postDate != DateTime.MinValue)
                    post.PublishTime = sentPost.postDate;

                post.LastIP = WebHelper.UserHost;
                post.LastUser = uInfo.UserID;
                post.LastTime = xUserTime.UtcTime();
               
               
                // Tag counts and category links are refreshed only when Update reports affected
                // rows. A zero result skips both.
                if (post.Update()>0)
                {
                    

                    if (!string.IsNullOrEmpty(post.Tags))
                    {
                        // Gets the whole tag string at once, together with the module and portal
                        // it belongs to.
                        NorteNor_xBlog_Tags.Update(post.Tags, Module.ModuleID, PortalId);//添加标签,更新标签统计
                    }

                    // A null or empty category list leaves the article's existing category links
                    // as they are rather than clearing them.
                    if (sentPost.categories != null && sentPost.categories.Count > 0)
                    {
                        // Category names become a comma-separated ID string. Names not found in
                        // this module are dropped.
                        NorteNor_xBlog_Category_Relationships.Update(post.ID, GetIDsByCategories(sentPost.categories));//添加分类
                    }

                }
            }
            else
            {
                throw new MetaWeblogException("0", "Delete posts insufficient permissions");
            }
            // Returns true whenever nothing threw, whatever count Update returned.
            return true;

        }

        #endregion

        #region Get Items

        internal List<MWAAuthor> GetAuthors(string blogId, string userName, string password)
        {
            List<MWAAuthor> mwaAuthors = new List<MWAAuthor>();

            return mwaAuthors;

        }

        internal List<MWACategory> GetCategories(string blogId, UserInfo uInfo, string password, string rootUrl)
        {
            // Lists every category FindAllByModuleID yields for ModuleId, each with an absolute
            // page link and RSS link. blogId, uInfo, password and rootUrl are not read.
            return NorteNor_xBlog_Categorys.FindAllByModuleID(ModuleId, -1).ToArray().Select(cat => new MWACategory() { title = cat.Name, description = cat.ContentText, htmlUrl = GoUrl(cat),rssUrl=GoRssUrl(cat) }).ToList();
        }

        internal List<string> GetKeywords(string blogId, string userName, string password)
        {
            List<string> tags = new List<string>();
            // Rows with the same ContentText collapse to one entry, so rows "b", "a", "b" end up
            // as ["a", "b"] after sorting.
            foreach (NorteNor_xBlog_Tags t in Entity<NorteNor_xBlog_Tags>.FindAll("ModuleId", ModuleId))
            {
                if (!tags.Contains(t.ContentText))
                {
                    tags.Add(t.ContentText);
                }
            }

            // Uses List.Sort's default string comparer, which is culture-sensitive.
            tags.Sort();

            return tags;
        }

        internal MWAPage GetPage(string blogId, string pageId, string userName, string password)
        {
            throw new MetaWeblogException("0", "Does not support this function");
        }

        internal List<MWAPage> GetPages(string blogId, string userName, string password)
        {
            throw new MetaWeblogException("0", "Does not support this function");
        }

        internal MWAPost GetPost(string postId, DotNetNuke.Entities.Users.UserInfo uInfo, string password)
        {
            MWAPost mwaPost = new MWAPost();
            // Reads by key without any ownership check. Any authenticated caller can fetch any
            // article ID.
            NorteNor_xBlog_Articles post = Entity<NorteNor_xBlog_Articles>.FindByKeyForEdit(postId);

                mwaPost.postID = post.ID.ToString();
                mwaPost.postDate = post.PublishTime;
                mwaPost.title = post.Title;
                mwaPost.description = HttpUtility.HtmlDecode(post.ContentText);
                mwaPost.link = GoUrl(post);
                mwaPost.excerpt = post.Summary;
                // commentPolicy is fixed at "0" for every article.
                mwaPost.commentPolicy = "0";
                // Only Approved counts as published, so WaitApprove and Draft articles both report
                // publish = false.
                mwaPost.publish = (post.Status == (int)ArtilceStatus.Approved);
                mwaPost.categories = ViewCategories(post);
                mwaPost.tags = Common.GetList(post.Tags);

            return mwaPost;
        }

        internal List<MWAPost> GetRecentPosts(string blogId, UserInfo uInfo, string password,
            int numberOfPosts)
        {
            List<MWAPost> mwaPosts = new List<MWAPost>();

            QueryParam qp = new QueryParam();
            // numberOfPosts becomes the page size of a single page query, so the client's count
            // caps how many articles come back.
            qp.PageSize= numberOfPosts;
            int totalRecords = 0;
            qp.Where.Add(new SearchParam("ModuleId", ModuleId, SearchType.Equal));
            // Administrators and module admins see every article of the module. Everyone else sees
            // only articles whose CreateUser is their own ID.
            if (!IsAdministrator(uInfo) && !IsAdmin(uInfo))
            {
                qp.Where.Add(new SearchParam("CreateUser", uInfo.UserID, SearchType.Equal));
            }
            // No sort order is added here, so the order is whatever FindAll applies by default.
            List<NorteNor_xBlog_Articles> posts = Entity<NorteNor_xBlog_Articles>.FindAll(qp,out totalRecords);
            foreach (NorteNor_xBlog_Articles post in posts)
            {
                // Fields mirror GetPost: content is HTML-decoded and publish is true only for
                // Approved articles.
                MWAPost liveBlogPost = new MWAPost() { postID = post.ID.ToString(), postDate = post.PublishTime, title = post.Title, description = HttpUtility.HtmlDecode(post.ContentText), excerpt = post.Summary, commentPolicy = "0", publish = (post.Status == (int)ArtilceStatus.Approved) };
                liveBlogPost.link = GoUrl(post);
                liveBlogPost.categories = ViewCategories(post);
                List<string> tags = Common.GetList(post.Tags);
                liveBlogPost.tags = tags;
                mwaPosts.Add(liveBlogPost);
            }
            return mwaPosts;
            }

        internal List<MWABlogInfo> GetUserBlogs(string appKey, UserInfo uInfo, string password, string rootUrl)
        {
            List<MWABlogInfo> blogInfos = new List<MWABlogInfo>();

             // Falls back to the portal name alone when the module lookup yields nothing usable.
             string blogTitle = PortalSettings.PortalName;
             ModuleInfo xBlogModule = new ModuleController().GetModule(ModuleId);
             if (xBlogModule!=null&&xBlogModule.ModuleID>= 0)
             {
                 // With module title "News" on portal "Site", the blog name becomes "News - Site".
                 blogTitle = string.Format("{0} - {1}", xBlogModule.ModuleTitle,PortalSettings.PortalName);
             }

               // Exactly one blog is reported, with the portal ID as its blogID. The handlers
               // shown ignore the blogId clients send back and use ModuleId instead.
               MWABlogInfo blogInfo= new MWABlogInfo() { url = rootUrl, blogID = PortalSettings.PortalId.ToString(), blogName = blogTitle };

                blogInfos.Add(blogInfo);

            return blogInfos;
        }

        #endregion

        #region Media_Upload

        internal MWAMediaInfo NewMediaObject(string blogId, UserInfo uInfo, string password, 
            MWAMediaObject mediaObject, HttpContext request)
        {
            // Writes the uploaded bytes under the portal home directory's xBlog folder, keeping
            // any client subfolder. It renames rather than overwriting an existing file, records a
            // Multimedia row, and returns the file's absolute URL.
            MWAMediaInfo mediaInfo = new MWAMediaInfo();
            NorteNor_xBlog_Multimedia ent = new NorteNor_xBlog_Multimedia();
            // Get Saving path.
            string savePath = string.Format("{0}xBlog/", PortalSettings.HomeDirectory);
            string rootPath = request.Server.MapPath(savePath);
            string path = rootPath;
            string fileName = mediaObject.name;
            string filePath= string.Empty;
            // Sort out the filename
            if (mediaObject.name.LastIndexOf('/') > -1)
            {
                // A name such as "img/2020/a.png" gives filePath "img/2020/", a directory path
                // under rootPath, and fileName "a.png".
                filePath = mediaObject.name.Substring(0, mediaObject.name.LastIndexOf('/'));
                path += filePath;
                filePath += "/";
                path = path.Replace('/', Path.DirectorySeparatorChar);
                fileName = mediaObject.name.Substring(mediaObject.name.LastIndexOf('/') + 1);
            }
            else
            {
                if (path.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    // Trimming the trailing separator stops it from doubling when a separator is
                    // appended after the directory check.
                    path = path.Substring(0, path.Length - 1);
                }
            }
            // The folder and the final file path are both resolved with GetFullPath and must stay
            // inside rootPath. Names like "../x.aspx" are refused before any directory is created.
            if (!IsWithinFolder(rootPath, path) || !IsWithinFolder(rootPath, path + Path.DirectorySeparatorChar + fileName))
                throw new MetaWeblogException("0", "Invalid file name");
            //Check path exists
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            path += Path.DirectorySeparatorChar;
        
            if (File.Exists(path + fileName))
            {
                // On a name clash a counter goes before the last dot: "a.png" becomes "a_1.png",
                // then "a_2.png", and so on. The first free name is used. If all 29999 are taken,
                // the original name stays and FileMode.Create overwrites it.
                for (int i = 1; i < 30000; i++)
                {
                    string newFilename = fileName.Insert(fileName.LastIndexOf('.'), string.Format("_{0}",i));
                    if (File.Exists(path + newFilename))
                    {
                        continue;
                    }

                    fileName = newFilename;
                    break;
                }
            }

            string saveFile = path + fileName;
            // Checked again because the final name, possibly renamed, is what gets written.
            if (!IsWithinFolder(rootPath, saveFile))
                throw new MetaWeblogException("0", "Invalid file name");

                // Save file
                using (FileStream fs = new System.IO.FileStream(saveFile, FileMode.Create))
                {
                    using (BinaryWriter w = new BinaryWriter(fs))
                    {
                        // The decoded bytes are written as they are. FileMode.Create truncates any
                        // file already at this path.
                        w.Write(mediaObject.bits);
                        w.Close();
                    }
                }

                string type = mediaObject.type;
                if (type.IndexOf('/') > -1)
                {
                    type = type.Substring(0, type.IndexOf('/'));
                }
              
                ent.FileName = fileName;
                ent.FileMate = mediaObject.type;
                ent.FileExtension =Path.GetExtension(saveFile).Replace(".","");
                // Replaces the FileName set above with the name minus its extension: "a_1.png"
                // gives FileName "a_1" and FileExtension "png".
                ent.FileName = fileName.Replace(Path.GetExtension(saveFile),"");
                // Relative to the portal home directory, always with forward slashes, e.g.
                // "xBlog/img/2020/a_1.png".
                ent.FilePath =string.Format("xBlog/{0}{1}",filePath, fileName);

                ent.PortalId = PortalId;
                ent.ModuleId = ModuleId;
                ent.LastIP = WebHelper.UserHost;
                ent.LastTime = xUserTime.UtcTime();
                ent.LastUser = uInfo.UserID;
                ent.Insert();

                // The URL is scheme + GetHomeUrl() + HomeDirectory + FilePath. It must match the
                // directory that MapPath resolved above, or clients receive a link to a missing
                // file.
                mediaInfo.url = string.Format("{3}://{0}{1}{2}",WebHelper.GetHomeUrl(),PortalSettings.HomeDirectory,ent.FilePath,(IsSSL?"https":"http"));
            
            return mediaInfo;
        }

        #endregion

        #region New Object

        internal string NewPage(string blogId, string userName, string password, MWAPage mwaPage,bool publish)
        {
            throw new MetaWeblogException("0", "Does not support this function");
        }

        internal string NewPost(string blogId, UserInfo uInfo, string password,
            MWAPost sentPost,bool publish)
        {
            // Needs module author rights. Superusers pass as well, through the superuser check in
            // HasModuleAccess.
            if (!IsAuthor(uInfo))
                throw new MetaWeblogException("11", "User authentication failed");
            // Get the author
            string author = string.IsNullOrEmpty(sentPost.author) ? uInfo.Username : sentPost.author;

            //Make the new post
            bool xBlogArticleCheck = (xBlog_Settings["xBlog_ArticleCheck"] == null || string.IsNullOrEmpty(xBlog_Settings["xBlog_ArticleCheck"].ToString()) ? true : Convert.ToBoolean(xBlog_Settings["xBlog_ArticleCheck"]));
            // Status rules match EditPost: review decides between WaitApprove and Approved when
            // publishing, and Draft is used otherwise.
            int status = publish ? (xBlogArticleCheck ? (int)ArtilceStatus.WaitApprove : (int)ArtilceStatus.Approved) : (int)ArtilceStatus.Draft;
            if (IsAdministrator(uInfo) || IsAdmin(uInfo))
            {
                status = publish ? (int)ArtilceStatus.Approved : (int)ArtilceStatus.Draft;
            }

            NorteNor_xBlog_Articles post = new NorteNor_xBlog_Articles()
            {
                Title = sentPost.title,
                ContentText = HttpUtility.HtmlEncode(sentPost.description),
                Summary = sentPost.excerpt,
                Tags = Common.GetStringByList(sentPost.tags),
                Status = status,
              
            };

            if (sentPost.postDate != DateTime.MinValue)
                post.PublishTime = sentPost.postDate;
            post.ModuleId = ModuleId;
            post.PortalId = PortalId;
            post.LastIP = WebHelper.UserHost;
            post.LastUser = post.CreateUser = uInfo.UserID;
            // CreateTime, LastTime and PublishTime all receive the same UTC value from
            // xUserTime.UtcTime().
            post.LastTime = post.CreateTime = post.PublishTime = xUserTime.UtcTime();
  
            // Tags and category links are attached only after Insert reports success, because the
            // links need the new post.ID.
            if (post.Insert()>0)
            {
                

                // Check IF the tags added
                if (!string.IsNullOrEmpty(post.Tags))
                {
                    
                    NorteNor_xBlog_Tags.Update(post.Tags, Module.ModuleID, PortalId);//添加标签,更新标签统计

                }


                // Check if the categories added
                if (sentPost.categories != null && sentPost.categories.Count > 0)
                {
                    NorteNor_xBlog_Category_Relationships.Update(post.ID, GetIDsByCategories(sentPost.categories));//添加分类
                }
            }


            // Clients keep this ID as postID for later editPost, getPost and deletePost calls,
            // which look the article up by this key.
            return post.ID.ToString();
        }
        #endregion
        #endregion
        #region Utility methods

        private static bool IsWithinFolder(string baseFolder, string candidate)
        {
            // Both paths are normalised and stripped of trailing separators before comparing, so
            // "..\" segments are resolved first.
            string root = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string full = Path.GetFullPath(candidate).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            // Appending the separator blocks prefix matches on sibling folders. For root
            // "C:\p\xBlog", "C:\p\xBlog2\a.png" is rejected while "C:\p\xBlog\img\a.png" is
            // accepted. Case is ignored.
            return full.Equals(root, StringComparison.OrdinalIgnoreCase)
                || full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        private static bool LookupCategoryGuidByName(string name, out NorteNor_xBlog_Categorys cat)
        {
            cat = new NorteNor_xBlog_Categorys();
            return false;
        }

        private bool ImpersonateUser(ref UserInfo info, string username, string password)
        {
            bool impersonated = false;
            UserLoginStatus loginStatus = UserLoginStatus.LOGIN_FAILED;
            // Validates the credentials with the "DNN" authentication type, the portal name and
            // the client IP. The outcome goes into loginStatus.
            info = UserController.ValidateUser(PortalId,username, password,"DNN","", PortalSettings.PortalName, HttpContext.Current.Request.UserHostAddress,
                                               ref loginStatus);
            if (info==null)
                throw new MetaWeblogException("11", "Failed to validate user information, account number or password is incorrect.");



            // Superusers are validated but not logged in through UserLogin, so impersonated stays
            // false for them. Their info is still returned, and they pass later checks through
            // IsSuperUser.
            if (loginStatus != UserLoginStatus.LOGIN_SUPERUSER && loginStatus != UserLoginStatus.LOGIN_FAILED)
            {
                // Logs the validated user in for this portal and client IP, then saves the user
                // record through UpdateUser.
                UserController.UserLogin(PortalId,info,PortalSettings.PortalName,HttpContext.Current.Request.UserHostAddress,true);
                DotNetNuke.Entities.Users.UserController.UpdateUser(PortalId, info);
                impersonated = true;
            }



            #region

            if (loginStatus != UserLoginStatus.LOGIN_SUPERUSER &&
                loginStatus != UserLoginStatus.LOGIN_FAILED)
            {
                // Get Default User Role 
                if (IsAdministrator(info))
                {
                    return impersonated;
                }
                else if (IsAuthor(info))
                {
                    return impersonated;
                }
            }

            #endregion
            // ProcessRequest ignores this flag. Later checks rely on the returned info instead.
            return impersonated;

        }

        private bool IsAuthenticated(UserInfo uInfo) {
            if (uInfo == null)
                return false;
            // A positive UserID counts as authenticated. Null, or an ID of 0 or below, does not.
            return uInfo.UserID > 0;
        }

        private bool IsAdministrator(UserInfo uInfo)
        {
            if (!IsAuthenticated(uInfo))
                return false;
            // Site-level rights: superuser, or member of the "Administrators" role.
            return (uInfo.IsSuperUser || uInfo.IsInRole("Administrators"));
        }

        public bool IsAuthor(UserInfo uInfo)
        {
            //新建或编辑文章的必须是管理员或作者角色的用户
            if (!IsAuthenticated(uInfo))
                return false;
            // Author means Edit-level access with the MANAGE key on the cached Module.
            return HasModuleAccess(DotNetNuke.Security.SecurityAccessLevel.Edit, "MANAGE", Module, uInfo);
        }

        public bool IsAdmin(UserInfo uInfo)
        {
            //新建或编辑文章的必须是管理员或作者角色的用户
            bool isAdmin = false;
            //获取或设置模块管理角色 后台模块管理权限
            string allAdmin = xBlog_ManagerModuleAdmin;
            if (!string.IsNullOrEmpty(allAdmin))
            {
                // The list is searched with each entry between commas. With
                // ",user:7,role:Editors", user 7 matches ",user:7," and role Editors matches
                // ",role:Editors," thanks to the appended comma. The first entry matches only if
                // the list starts with a comma.
                if ((allAdmin + ",").IndexOf(string.Format(",user:{0},", uInfo.UserID)) >= 0)
                    isAdmin = true;//设置为当前模块"管理员角色"
                foreach (string role in uInfo.Roles)
                {
                    if ((allAdmin + ",").IndexOf(string.Format(",role:{0},", role)) >= 0)
                        isAdmin = true;//设置为当前模块"管理员角色"
                }

            }
            return isAdmin;
        }


        /// <summary>
        /// 判断给定用户是否具有相应模块权限
        /// </summary>
        public static bool HasModuleAccess(DotNetNuke.Security.SecurityAccessLevel AccessLevel, string permissionKey, ModuleInfo ModuleConfiguration, UserInfo objUser)
        {
            // Access is denied unless one of the branches below grants it.
            bool hasAccess = false;
            // The superuser test is the only place objUser is consulted. The page and module
            // permission checks below take no user argument.
            if ((objUser != null) && (objUser.IsSuperUser ))
            {
                hasAccess = true;
            }
            else
            {
                switch (AccessLevel)
                {
                    case DotNetNuke.Security.SecurityAccessLevel.Anonymous:
                        hasAccess = true;
                        break;
                    case DotNetNuke.Security.SecurityAccessLevel.View:
                        if (DotNetNuke.Security.Permissions.TabPermissionController.CanViewPage()
                            || DotNetNuke.Security.Permissions.ModulePermissionController.CanViewModule(ModuleConfiguration))
                        {
                            hasAccess = true;
                        }
                        break;
                    case DotNetNuke.Security.SecurityAccessLevel.Edit:
                        if (DotNetNuke.Security.Permissions.TabPermissionController.CanAddContentToPage())
                        {
                            hasAccess = true;
                        }
                        else
                        {
                            // An empty key is widened to a comma-separated set of module
                            // permission keys.
                            if (string.IsNullOrEmpty(permissionKey))
                            {
                                //判断当前用户是否具有编辑权限
                                permissionKey = "CONTENT,DELETE,EDIT,EXPORT,IMPORT,MANAGE";
                            }
                            // Edit access through the module needs view rights plus either the
                            // requested key or EDIT.
                            if (ModuleConfiguration != null && DotNetNuke.Security.Permissions.ModulePermissionController.CanViewModule(ModuleConfiguration) 
                                &&
                                (DotNetNuke.Security.Permissions.ModulePermissionController.HasModulePermission(ModuleConfiguration.ModulePermissions, permissionKey)
                                || DotNetNuke.Security.Permissions.ModulePermissionController.HasModulePermission(ModuleConfiguration.ModulePermissions, "EDIT")
                                ))
                            {
                                hasAccess = true;
                            }
                        }
                        break;
                    case DotNetNuke.Security.SecurityAccessLevel.Admin:
                        if (DotNetNuke.Security.Permissions.TabPermissionController.CanAddContentToPage())
                        {
                            hasAccess = true;
                        }
                        break;
                    case DotNetNuke.Security.SecurityAccessLevel.Host:
                        // Host level grants nothing here. Only the superuser test above can pass
                        // it.
                        break;
                    default:

                        break;
                }

            }
            return hasAccess;

        }



        public string GoRssUrl(NorteNor_xBlog_Categorys DataItem)
        {
            
            // The language comes from the request's "language" parameter and falls back to the
            // portal's default language.
            string language = WebHelper.GetStringParam(HttpContext.Current.Request, "language", PortalSettings.DefaultLanguage, true);
            // An ID of 0 omits the Category parameter, so the feed covers the whole module.
            string url = string.Format("{0}Resource_Ajax.aspx?ModuleId={1}&ajaxType={2}&TabId={3}&PortalId={4}&language={5}{6}",
                ModulePath, ModuleId, (int)ajaxType.RSS, TabId, PortalId, language,
                (DataItem.ID == 0 ? "" : string.Format("&Category={0}", DataItem.ID)));
            if (!string.IsNullOrEmpty(url) && url.ToLower().IndexOf("http://") < 0 && url.ToLower().IndexOf("https://") < 0)
            {
                url = string.Format("{2}://{0}{1}", WebHelper.GetHomeUrl(),url, (IsSSL ? "https" : "http"));
            }
            return url;
        }



        public string GoUrl(NorteNor_xBlog_Categorys DataItem)
        {

            // The parameter name comes from the SEOSettings.CategoryUrl view setting, with
            // "CategoryID" as the fallback. Category 5 then yields "CategoryID=5".
            string url = Globals.NavigateURL(TabId, "", ViewSettingT<string>("SEOSettings.CategoryUrl", "CategoryID") + "=" + DataItem.ID.ToString());

            if (!string.IsNullOrEmpty(url) && url.ToLower().IndexOf("http://") < 0 && url.ToLower().IndexOf("https://") < 0) {
                url = string.Format("{2}://{0}{1}", WebHelper.GetHomeUrl(),url, (IsSSL ? "https" : "http"));
            }
            return url;

        }

        public string GoUrl(NorteNor_xBlog_Articles DataItem)
        {

            // The article parameter name comes from Settings_Seo_UrlParameterName. If that name
            // were "ArticleID", article 12 would give "ArticleID=12".
            string url = Globals.NavigateURL(TabId, "", string.Format("{0}={1}", Settings_Seo_UrlParameterName, DataItem.ID.ToString()));

            // The same absolute-URL rule as the blog root: relative results get the scheme and
            // home URL prefixed.
            if (!string.IsNullOrEmpty(url) && url.ToLower().IndexOf("http://") < 0 && url.ToLower().IndexOf("https://") < 0)
            {
                url = string.Format("{2}://{0}{1}", WebHelper.GetHomeUrl(), url, (IsSSL ? "https" : "http"));
            }
            return url;
        }

        public List<string> ViewCategories(NorteNor_xBlog_Articles DataItem)
        {
            // Looks up each category linked to the article by its own query. Links whose category
            // is missing or has an ID of 0 or below are skipped, and only names are returned.
            List<NorteNor_xBlog_Category_Relationships> models = NorteNor_xBlog_Category_Relationships.FindAllByArticleID(DataItem.ID);

            List<string> cats = new List<string>();
            foreach (NorteNor_xBlog_Category_Relationships m in models)
            {
                NorteNor_xBlog_Categorys cat = NorteNor_xBlog_Categorys.FindByID(m.CategoryID);
                if (cat!=null&&cat.ID>0)
                {
                    cats.Add(cat.Name);
                }
            }
            return cats;
        }

        public string GetIDsByCategories(List<string> CategorieNames)
        {
            // Maps names to IDs within this module, one query per name. ["News", "", "Tech"], with
            // News = 3 and Tech = 8, gives "3,8". Unknown or empty names are skipped, and an empty
            // string results when nothing matches.
            StringBuilder ids = new StringBuilder();
            if (CategorieNames != null && CategorieNames.Count > 0)
            {
                foreach (string cName in CategorieNames)
                {
                    if (!string.IsNullOrEmpty(cName))
                    {
                        QueryParam qp = new QueryParam();
                        qp.Where.Add(new SearchParam("ModuleId", ModuleId, SearchType.Equal));
                        qp.Where.Add(new SearchParam("Name", cName, SearchType.Equal));
                        NorteNor_xBlog_Categorys cat = NorteNor_xBlog_Categorys.Find(qp);
                        if (cat != null && cat.ID > 0)
                        {
                            ids.AppendFormat("{0}{1}", (ids.Length == 0 ? "" : ","), cat.ID);
                        }
                    }
                }
            }
            return ids.ToString();
        }


        #endregion
    }
}
