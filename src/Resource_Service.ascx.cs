/*
 * Serves the blog module's AJAX and redirect endpoints, choosing the handler from the lower-cased
 * "Token" query value that is read once when the page object is built. Each Push handler builds a
 * QueryParam or loads one record, turns the entities into string-keyed dictionaries, and writes
 * them to the response with JavaScriptSerializer. Each handler then ends the response, so it must
 * be the last step of the request. The Redirect handlers send the browser to an article URL or to
 * the unsubscribe view, and fall back to the default page URL. PushAjaxArticles also narrows its
 * query with the CreateQueryBy helpers, which add either SearchParam conditions or raw text in
 * QueryParam.WhereSql.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.Security;

using DotNetNuke.Common;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Entities.Urls;
using DotNetNuke.Security;
using DotNetNuke.UI.Skins.Controls;
using DotNetNuke.Services.FileSystem;
using DotNetNuke.Security.Roles;
using Newtonsoft.Json;


namespace NorteNor.Modules.xBlog
{
    public class Resource_Service : BasePage
    {
        /// <summary>
        /// Initialised with the page instance from the current request, and lower-cased here, so
        /// the later ToLower calls in Page_Load do not change it; a missing parameter yields an
        /// empty string.
        /// </summary>
        private String Token = WebHelper.GetStringParam(HttpContext.Current.Request, "Token", "", true).ToLower();


        #region Base Method

        /// <summary>
        /// Overridden with an empty body, so no base initialisation runs for this endpoint page.
        /// </summary>
        protected override void Page_Init(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Dispatches on Token only on a first GET; a postback, an empty token or an unknown token
        /// writes nothing here and lets the page render normally.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
               
                if (!String.IsNullOrEmpty(Token))
                {
                    if (Token.ToLower() == "picturelist")
                    {
                        PushPictureList();
                    }
                    else if (Token.ToLower() == "pictureitem")
                    {
                        PushPictureItem();
                    }
                    else if (Token.ToLower() == "articlerating")
                    {
                        PushArticleRating();
                    }
                    else if (Token.ToLower() == "ajaxarticles")
                    {
                        PushAjaxArticles();
                    }
                    else if (Token.ToLower() == "ajaxafiles")
                    {
                        PushAjaxFiles();
                    }
                    else if (Token.ToLower() == "redirectarticle")
                    {
                        RedirectArticle();
                    }
                    else if (Token.ToLower() == "redirectunsubscribe")
                    {
                        RedirectUnsubscribe();
                    }
                }
            }
        }

        #endregion

        #region PushPictureList
        public void PushPictureList()
        {
            // Lists active multimedia for the current portal in ascending ID order; with the
            // int.MaxValue page-size default, a request without PageSize gets every record in one
            // page.
            var qp = new QueryParam();
            qp.Orderfld = "ID";
            qp.PageIndex = WebHelper.GetIntParam(Request, "PageIndex", 1);
            qp.PageSize = WebHelper.GetIntParam(Request, "PageSize", int.MaxValue);
            qp.Where.Add(new SearchParam("Status", 1, SearchType.Equal));
            qp.Where.Add(new SearchParam("PortalId", this.PortalId, SearchType.Equal));


            var total = 0;
            // total receives the overall count, but only qp.Pages, read after this call, reaches
            // the output.
            var Items = NorteNor_xBlog_Multimedia.FindAll(qp, out total);
            // Top-level keys are the item positions as strings ("0", "1", …), so the client reads
            // an object keyed by index rather than an array.
            Dictionary<string, object> jsonObject = new Dictionary<string, object>();
            TemplateFormat t = new TemplateFormat();
            System.Web.Script.Serialization.JavaScriptSerializer jsSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();

            foreach (var item in Items)
            {
                int index = Items.IndexOf(item);
                Dictionary<string, object> jsonitem = new Dictionary<string, object>();
                // Every item repeats the same page count, so the client can read it from any
                // entry.
                jsonitem.Add("Pages", qp.Pages);
                jsonitem.Add("ID", item.ID);
                jsonitem.Add("CreateTime", item.LastTime);
                // Names are cut to 20 characters with "..." appended by WebHelper.leftx for list
                // display; PushPictureItem sends the full name.
                jsonitem.Add("Name", WebHelper.leftx(item.Name, 20, "..."));
                jsonitem.Add("Extension", item.FileExtension);
                // The thumbnail goes through the MediaID branch of ViewLinkUrl, so a record that
                // cannot be found again still gets the module's no_image.png.
                String ThumbnailUrl = ViewLinkUrl(String.Format("MediaID={0}", item.ID));
                jsonitem.Add("ThumbnailUrl", ThumbnailUrl);
                jsonitem.Add("FileUrl", GetPhotoPath(item.FilePath));
                jsonitem.Add("Thumbnail", String.Format("<img style=\"border-width:0px; max-height:60px;max-width:80px;\"  src=\"{0}\"  /> ", ThumbnailUrl));
                // Type detection is a case-insensitive substring search of the extension inside a
                // comma-separated list, so "JPG" counts as a picture; the branches are tested in
                // order picture, video, Flash.
                if (!String.IsNullOrEmpty(item.FileExtension) && "gif,jpg,jpeg,bmp,png".IndexOf(item.FileExtension, StringComparison.CurrentCultureIgnoreCase) >= 0)
                {/*是否图片*/
                    jsonitem.Add("IsVideo", false);
                    jsonitem.Add("IsPicture", true);

                }
                else if (!String.IsNullOrEmpty(item.FileExtension) && "mp4,mkv,avi,ogv,webm,m4v".IndexOf(item.FileExtension, StringComparison.CurrentCultureIgnoreCase) >= 0)
                {/*是否视频*/
                    jsonitem.Add("IsVideo", true);
                    jsonitem.Add("IsPicture", false);
                    // This switch is case-sensitive, unlike the IndexOf test above: "MP4" gets
                    // IsVideo true but no IsMp4 key, and mkv or avi also get no format flag.
                    switch (item.FileExtension)
                    {
                        case "mp4":
                            jsonitem.Add("IsMp4", true);
                            break;
                        case "m4v":
                            jsonitem.Add("IsM4v", true);
                            break;
                        case "ogv":
                            jsonitem.Add("IsOgv", true);
                            break;
                        case "webm":
                            jsonitem.Add("IsWebm", true);
                            break;
                        default:
                            break;
                    }
                }
                else if (!String.IsNullOrEmpty(item.FileExtension) && "flv,swf".IndexOf(item.FileExtension, StringComparison.CurrentCultureIgnoreCase) >= 0)
                {
                    // Flash items get no IsVideo key, only IsFlash, IsPicture and a fresh Guid per
                    // response, which the client can use as a unique element id.
                    jsonitem.Add("IsFlash", true);
                    jsonitem.Add("IsPicture", false);
                    jsonitem.Add("Guid", System.Guid.NewGuid().ToString());
                }
                else
                {
                    jsonitem.Add("IsVideo", false);
                    jsonitem.Add("IsPicture", false);
                }
                // Serialized before the Json key itself is added, so the embedded string holds
                // every other field of this item and not itself.
                jsonitem.Add("Json", jsSerializer.Serialize(jsonitem));
                jsonObject.Add(index.ToString(), jsonitem);
            }
            //Response
            Response.Clear();
            // Response.End stops the request after the JSON is written, so nothing of the page
            // markup follows it.
            Response.Write(jsSerializer.Serialize(jsonObject));
            Response.End();

        }

        /// <summary>
        /// Returns one multimedia record as a flat JSON object with the same fields and type flags
        /// as one entry of PushPictureList, except that Name is not shortened and there is no Pages
        /// or Json key.
        /// </summary>
        public void PushPictureItem()
        {
            System.Web.Script.Serialization.JavaScriptSerializer jsSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            Dictionary<string, object> jsonitem = new Dictionary<string, object>();
            int MediaID = WebHelper.GetIntParam(Request, "MediaID", 0);
            // A missing, zero or unknown MediaID leaves the dictionary empty, and the client
            // receives "{}".
            if (MediaID > 0)
            {
                // Loaded through FindByKeyForEdit, while the thumbnail below loads the record
                // again through FindByID inside ViewLinkUrl.
                var item = NorteNor_xBlog_Multimedia.FindByKeyForEdit(MediaID);
                if (item != null && item.ID > 0)
                {
                    jsonitem.Add("ID", item.ID);
                    jsonitem.Add("CreateTime", item.LastTime);
                    jsonitem.Add("Name", item.Name);
                    jsonitem.Add("Extension", item.FileExtension);
                    String ThumbnailUrl = ViewLinkUrl(String.Format("MediaID={0}", item.ID));
                    jsonitem.Add("ThumbnailUrl", ThumbnailUrl);
                    jsonitem.Add("FileUrl", GetPhotoPath(item.FilePath));
                    jsonitem.Add("Thumbnail", String.Format("<img style=\"border-width:0px; max-height:60px;max-width:80px;\"  src=\"{0}\"  /> ", ThumbnailUrl));
                    if (!String.IsNullOrEmpty(item.FileExtension) && "gif,jpg,jpeg,bmp,png".IndexOf(item.FileExtension, StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {/*是否图片*/
                        jsonitem.Add("IsVideo", false);
                        jsonitem.Add("IsPicture", true);

                    }
                    else if (!String.IsNullOrEmpty(item.FileExtension) && "mp4,mkv,avi,ogv,webm,m4v".IndexOf(item.FileExtension, StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {/*是否视频*/
                        jsonitem.Add("IsVideo", true);
                        jsonitem.Add("IsPicture", false);
                        switch (item.FileExtension)
                        {
                            case "mp4":
                                jsonitem.Add("IsMp4", true);
                                break;
                            case "m4v":
                                jsonitem.Add("IsM4v", true);
                                break;
                            case "ogv":
                                jsonitem.Add("IsOgv", true);
                                break;
                            case "webm":
                                jsonitem.Add("IsWebm", true);
                                break;
                            default:
                                break;
                        }
                    }
                    else if (!String.IsNullOrEmpty(item.FileExtension) && "flv,swf".IndexOf(item.FileExtension, StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {
                        jsonitem.Add("IsFlash", true);
                        jsonitem.Add("IsPicture", false);
                        jsonitem.Add("Guid", System.Guid.NewGuid().ToString());
                    }
                    else
                    {
                        jsonitem.Add("IsVideo", false);
                        jsonitem.Add("IsPicture", false);
                    }
                }
            }
            //Response
            Response.Clear();
            Response.Write(jsSerializer.Serialize(jsonitem));
            Response.End();

        }
        /// <summary>
        /// 链接地址统一处理
        /// </summary>
        /// <param name="UrlValue">格式解释如下: FileID=4：调用文件管理器图片，并返回图片路径; MediaID=2：调用图片管理器图片，并返回图片路径; TabID=21：导航到TabID返回链接; 直接链接：直接输出URL</param>
        /// <returns></returns>
        public String ViewLinkUrl(String UrlValue)
        {
            // Defaults to true, so MediaID values resolve through GetPhotoExtension rather than
            // the raw file path.
            return ViewLinkUrl(UrlValue, true);
        }
        /// <summary>
        /// 链接地址统一处理
        /// </summary>
        /// <param name="UrlValue">格式解释如下: FileID=4：调用文件管理器图片，并返回图片路径; MediaID=2：调用图片管理器图片，并返回图片路径; TabID=21：导航到TabID返回链接; 直接链接：直接输出URL</param>
        /// <param name="IsPhotoExtension">是否判断图片属性</param>
        /// <returns></returns>
        public String ViewLinkUrl(String UrlValue, bool IsPhotoExtension)
        {
            // Stays empty for null, empty or "0" input and for a FileID that does not resolve.
            String RealUrl = String.Empty;
            if (!String.IsNullOrEmpty(UrlValue) && UrlValue != "0")
            {
                // The prefix is found case-insensitively but removed with a case-sensitive
                // Replace, so "fileid=4" passes this test, fails TryParse and returns an empty
                // string; "FileID=4" parses to 4.
                if (UrlValue.IndexOf("FileID=", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {
                    var fileId = 0;
                    if (int.TryParse(UrlValue.Replace("FileID=", ""), out fileId) && fileId > 0)
                    {
                        var f = DotNetNuke.Services.FileSystem.FileManager.Instance.GetFile(fileId);
                        if (f != null && f.FileId > 0)
                        {
                            // Builds the path as portal home directory + folder path +
                            // URL-path-encoded file name, for example a home directory, "Images/"
                            // and "a b.png" give ".../Images/a%20b.png".
                            RealUrl = String.Format("{0}{1}{2}", PortalSettings.HomeDirectory, f.Folder, Server.UrlPathEncode(f.FileName));
                        }
                    }
                }
                else if (UrlValue.IndexOf("MediaID=", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {
                    // Set before parsing so that a bad ID or a missing record still returns the
                    // module placeholder image instead of an empty string.
                    RealUrl = String.Format("{0}Resource/images/no_image.png", ModulePath);
                    var iValue = 0;
                    if (int.TryParse(UrlValue.Replace("MediaID=", ""), out iValue) && iValue > 0)
                    {
                        var m = NorteNor_xBlog_Multimedia.FindByID(iValue);
                        if (m != null && m.ID > 0)
                        {
                            if (IsPhotoExtension)
                            {
                                // The whole URL is path-encoded after GetPhotoExtension, which may
                                // give an icon for non-image extensions rather than the file
                                // itself.
                                RealUrl = HttpUtility.UrlPathEncode(GetPhotoExtension(m.FileExtension, m.FilePath));
                            }
                            else
                            {
                                RealUrl = HttpUtility.UrlPathEncode(GetPhotoPath(m.FilePath));
                            }
                        }
                    }
                }
                else if (UrlValue.IndexOf("TabID=", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {
                    // Convert.ToInt32 throws on a non-numeric tab value such as "TabID=abc",
                    // unlike the TryParse used for FileID and MediaID.
                    RealUrl = Globals.NavigateURL(Convert.ToInt32(UrlValue.Replace("TabID=", "")), false, PortalSettings, Null.NullString, "", "");
                }
                else
                {
                    // Any other value is treated as an already complete URL and returned
                    // unchanged.
                    RealUrl = UrlValue;
                }
            }
            return RealUrl;
        }

        #endregion

        #region Public Artcile Rating
        /// <summary>
        /// Adds one vote to an article by keeping a running total and a vote count inside the
        /// article's Options JSON, then answers with a small status object.
        /// </summary>
        public void PushArticleRating()
        {
            System.Web.Script.Serialization.JavaScriptSerializer jsSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            Dictionary<string, string> jsonitem = new Dictionary<string, string>();
            int idBox = WebHelper.GetIntParam(Request, "idBox", 0);
            // A vote is one to five stars, as the rating widget posts it.
            int rate = WebHelper.GetIntParam(Request, "rate", 0);
            // Anything outside idBox > 0 and 1–5 is answered with the error pair; a valid vote for
            // an unknown article gets an empty object.
            if (idBox > 0 && rate >= 1 && rate <= 5)
            {
                var item = NorteNor_xBlog_Articles.FindByKeyForEdit(idBox);
                if (item != null && item.ID > 0)
                {
                    List<KeyValueEntity> list = new List<KeyValueEntity>();
                    // Unreadable Options JSON is replaced by an empty list, so the article's other
                    // stored options are lost when it is saved below.
                    try
                    {
                        if (!String.IsNullOrEmpty(item.Options))
                        {
                            list = ConvertTo.Deserialize<List<KeyValueEntity>>(item.Options);
                        }
                    }
                    catch
                    {
                        list = new List<KeyValueEntity>();
                    }
                    // RatingScore holds the sum of all votes: a stored 12 plus a rate of 4 becomes
                    // 16; a value that does not parse as an integer is reset to the current rate.
                    if (list.Exists(r => r.Key == "RatingScore"))
                    {
                        var k = list.Find(r => r.Key == "RatingScore");
                        // The entry is removed and added again, so an updated key moves to the end
                        // of the Options list.
                        list.Remove(k);
                        var t = 0;
                        k.Value = int.TryParse(k.Value.ToString(), out t) ? rate + t : rate;
                        list.Add(k);
                    }
                    else
                    {
                        list.Add(new KeyValueEntity("RatingScore", rate));
                    }

                    // RatingRequest counts the votes; with the example above 3 becomes 4, so the
                    // average is RatingScore divided by RatingRequest, 16 / 4 = 4.
                    if (list.Exists(r => r.Key == "RatingRequest"))
                    {
                        var k = list.Find(r => r.Key == "RatingRequest");
                        list.Remove(k);
                        var t = 0;
                        k.Value = int.TryParse(k.Value.ToString(), out t) ? t + 1 : 1;
                        list.Add(k);
                    }
                    else
                    {
                        list.Add(new KeyValueEntity("RatingRequest", 1));
                    }
                    // Both keys are written back in one update, so score and count change together
                    // for this request.
                    item.Options = ConvertTo.Serialize<List<KeyValueEntity>>(list);
                    item.Update();
                    jsonitem.Add("server", "ok!");
                    jsonitem.Add("message", "Your rate has been successfuly recorded. Thanks for your rate :)");
                }
            }
            else
            {
                jsonitem.Add("error", "true");
                jsonitem.Add("message", "action post data not equal to 'rating'");
            }

            //Response
            Response.Clear();
            Response.Write(jsSerializer.Serialize(jsonitem));
            Response.End();
        }

        #endregion

        #region PushAjaxArticles
        /// <summary>
        /// Serves "load more" article pages: it filters by module, status, dates, category, title,
        /// tags, categories and roles, then writes a JSONP call.
        /// </summary>
        public void PushAjaxArticles()
        {
            QueryParam qp = new QueryParam();
            // PageIndex defaults to 2, PageSize comes from LoadDisplay, and FirstScreen is passed
            // into QueryParam alongside them.
            qp.PageIndex = WebHelper.GetIntParam(Request, "PageIndex", 2);
            qp.PageSize = WebHelper.GetIntParam(Request, "LoadDisplay", 10);
            qp.FirstScreen = WebHelper.GetIntParam(Request, "FirstScreen", 10);
            qp.OrderType = WebHelper.GetIntParam(Request, "Order", 1);
            int Sequence = WebHelper.GetIntParam(Request, "Sequence", -1);//Sequence: 1.Default 2.CommentCount  3.ViewCount
            // Sequence 2 orders by CommentCount, 3 by ViewCount and 4 by Title; any other value
            // puts top articles first, then orders by PublishTime.
            if (Sequence == 2)
                qp.Orderfld = "CommentCount";
            else if (Sequence == 3)
                qp.Orderfld = "ViewCount";
            else if (Sequence == 4)
                qp.Orderfld = "Title";
            else
                qp.Orderfld = String.Format("{0} desc,{1}", "TopStatus", "PublishTime");
            int Feature = WebHelper.GetIntParam(Request, "Feature", -1);//Recommended 0.Natural 1.Recommended
            // Only Feature 1 filters; 0 or the -1 default returns recommended and ordinary
            // articles together.
            if (Feature == 1)
            {
                qp.Where.Add(new SearchParam("Feature", Feature, SearchType.Equal));
            }
            qp.Where.Add(new SearchParam("ModuleId", this.ModuleId, SearchType.Equal));
            qp.Where.Add(new SearchParam("Status", 1, SearchType.Equal));

            int CategoryID = WebHelper.GetIntParam(HttpContext.Current.Request, "CategoryID", 0);
            if (CategoryID > 0)
            {
                // The category must exist before its article IDs become an IN condition; an
                // unknown CategoryID adds no filter at all.
                var db = NorteNor_xBlog_Categorys.FindByID(CategoryID);
                if (db != null && db.ID > 0)
                {
                    qp.Where.Add(new SearchParam("ID", NorteNor_xBlog_Category_Relationships.BuilderArticleIDs(CategoryID), SearchType.In));
                }
            }
            string Title = WebHelper.GetStringParam(Request, "Title", "", true);
            if (!String.IsNullOrEmpty(Title))
            {
                qp.Where.Add(new SearchParam("Title", Title, SearchType.Like));
            }
            // When the xBlog_EnablePublishTime setting is on, which is the default, articles with
            // a future PublishTime are hidden; EndTime is always checked against the current UTC
            // time.
            if (ViewSettingT<bool>("xBlog_EnablePublishTime", true))
            {
                qp.Where.Add(new SearchParam("PublishTime", xUserTime.UtcTime(), SearchType.LtEqual));
            }
            qp.Where.Add(new SearchParam("EndTime", xUserTime.UtcTime(), SearchType.GtEqual));
            string Tags = WebHelper.GetStringParam(Request, "Tags", "", true);
            // Tags and roles are added as raw text in WhereSql, while categories are added as a
            // SearchParam in Where; both kinds of condition go into the same QueryParam.
            qp = CreateQueryByTags(qp, Tags);

            string Categorys = WebHelper.GetStringParam(Request, "Categorys", "", true);
            qp = CreateQueryByCategories(qp, Categorys);
            qp = CreateQueryByRoles(qp);


            var total = 0;
            var Items = NorteNor_xBlog_Articles.FindAll(qp, out total);
            // A page index beyond the last page returns an empty object instead of repeating data,
            // which tells a scrolling client to stop.
            if (qp.Pages < qp.PageIndex)
            {
                Items = new List<NorteNor_xBlog_Articles>();
            }
            Dictionary<string, object> jsonObject = new Dictionary<string, object>();

            // TemplateFormat needs this page plus ModuleId and TabId for building article URLs and
            // pictures.
            TemplateFormat t = new TemplateFormat(this);
            t.ModuleId = this.ModuleId;
            t.TabId = this.TabId;
            // Thumbnail size defaults to 200 by 200 with mode "W" when the client sends no values.
            int Thumbnail_Width = WebHelper.GetIntParam(Request, "Thumbnail_Width", 200);
            int Thumbnail_Height = WebHelper.GetIntParam(Request, "Thumbnail_Height", 200);
            string Thumbnail_Mode = WebHelper.GetStringParam(Request, "Thumbnail_Mode", "W", true);
            foreach (NorteNor_xBlog_Articles item in Items)
            {
                int index = Items.IndexOf(item);
                Dictionary<string, object> jsonArticles = new Dictionary<string, object>();
                // Copies every mapped column, converted to its property type, so the client sees
                // the raw article fields before the computed ones are added.
                foreach (FieldItem info in NorteNor_xBlog_Articles.Meta.Fields)
                {
                    jsonArticles.Add(info.ColumnName, Convert.ChangeType(item[info.ColumnName], info.Property.PropertyType));
                }
                // UpdateDictionary overwrites any column of the same name, so these computed
                // values win over the raw columns.
                jsonArticles = UpdateDictionary(jsonArticles, "ThumbnailUrl", t.ThumbnailUrl(item, Thumbnail_Width, Thumbnail_Height, Thumbnail_Mode));
                jsonArticles = UpdateDictionary(jsonArticles, "PictureUrl", t.ViewPicture(item, true));
                jsonArticles = UpdateDictionary(jsonArticles, "ArticleUrl", t.GoUrl(item));
                jsonArticles = UpdateDictionary(jsonArticles, "CreateTimeShort", item.CreateTime.ToShortDateString());
                jsonArticles = UpdateDictionary(jsonArticles, "PublishTimeShort", item.PublishTime.ToShortDateString());
                jsonArticles = UpdateDictionary(jsonArticles, "EndTimeShort", item.EndTime.ToShortDateString());
                jsonArticles = UpdateDictionary(jsonArticles, "Categories", t.ViewCategories(item));
                // The summary is limited to 500 by ViewSummary.
                jsonArticles = UpdateDictionary(jsonArticles, "Summary", t.ViewSummary(item, 500));
                jsonArticles.Add("Pages", qp.Pages);
                Dictionary<string, object> jsonOptions = new Dictionary<string, object>();
                // Options are flattened into a nested object; for a duplicate key, the first entry
                // in the list is kept.
                if (!String.IsNullOrEmpty(item.Options))
                {
                    List<KeyValueEntity> list = ConvertTo.Deserialize<List<KeyValueEntity>>(item.Options);
                    foreach (KeyValueEntity kv in list)
                    {
                        if (!jsonOptions.ContainsKey(kv.Key))
                        {
                            jsonOptions.Add(kv.Key, kv.Value);
                        }
                    }
                }
                jsonArticles = UpdateDictionary(jsonArticles, "Options", jsonOptions);
                // Keys count down from "10000" ("10000", "9999", …), so each item's key falls as
                // its position in the result list rises.
                jsonObject.Add((10000 - index).ToString(), jsonArticles);
            }
            string jsoncallback = WebHelper.GetStringParam(this.Context.Request, "jsoncallback","",true);
            if (!string.IsNullOrEmpty(jsoncallback))
            {
                // The callback name is stripped to text, then URL-encoded and HTML-encoded, so the
                // reply contains only the encoded form of the name the client sent.
                jsoncallback = HtmlUtils.ConvertToText(jsoncallback);
                jsoncallback = HttpUtility.UrlEncode(jsoncallback);
                jsoncallback = HttpUtility.HtmlEncode(jsoncallback);
            }
            System.Web.Script.Serialization.JavaScriptSerializer jsSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            Response.Clear();
            // With no jsoncallback the reply is just "(json);", a parenthesised literal rather
            // than a function call.
            Response.Write(String.Format("{1}({0});", jsSerializer.Serialize(jsonObject), jsoncallback));
            Response.End();

        }

        /// <summary>
        /// Returns, as a JSON array, the multimedia records attached to one article, joined with
        /// the per-article title, description, sort and image size from the link rows.
        /// </summary>
        public void PushAjaxFiles()
        {
            List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();

            int ArticleID = WebHelper.GetIntParam(HttpContext.Current.Request, "ArticleID", 0);
            bool insert_type = WebHelper.GetBooleanParam(HttpContext.Current.Request, "insert_type", true);

            List<string> FileIDs = new List<string>();
            if (ArticleID > 0)
            {
                // insert_type true reads link type 0 and labels items "gallery"; false reads type
                // 1 and labels them "file".
                var fileType = insert_type ? 0 : 1;
                var ArticleFiles = NorteNor_xBlog_Articles_Files.FindAllByArticleID(ArticleID, fileType);
                foreach (NorteNor_xBlog_Articles_Files file in ArticleFiles)
                {
                    FileIDs.Add(file.MultimediaID.ToString());
                }

                if (FileIDs.Count > 0)
                {
                    QueryParam qp = new QueryParam();
                    int total = 0;
                    qp.Where.Add(new SearchParam("PortalId", PortalId, SearchType.Equal));
                    qp.Where.Add(new SearchParam("ID", Common.GetStringByList(FileIDs), SearchType.In));
                    // Records are loaded in one IN query limited to the current portal; links to
                    // records of another portal or to deleted records are skipped below.
                    var Multimedia = NorteNor_xBlog_Multimedia.FindAll(qp, out total);
                    if (Multimedia != null && Multimedia.Count > 0)
                    {
                        // Output follows the order of the link rows, not the query order, and a
                        // record linked twice appears twice.
                        foreach (var fileId in FileIDs)
                        {
                            var ArticleFile = Multimedia.Find(r => r.ID.ToString() == fileId);
                            if (ArticleFile != null && ArticleFile.ID > 0)
                            {
                                // Always finds the first link row for this record, so duplicate
                                // links repeat the same title and description.
                                var xfile = ArticleFiles.Find(r => r.MultimediaID == ArticleFile.ID);
                                Dictionary<string, object> jsonArticles = new Dictionary<string, object>();
                                foreach (FieldItem info in NorteNor_xBlog_Multimedia.Meta.Fields)
                                {
                                    jsonArticles.Add(info.ColumnName, Convert.ChangeType(ArticleFile[info.ColumnName], info.Property.PropertyType));
                                }
                                jsonArticles = UpdateDictionary(jsonArticles, "ThumbnailUrl", GetPhotoExtension(ArticleFile.FileExtension, ArticleFile.FilePath));
                                jsonArticles = UpdateDictionary(jsonArticles, "FileUrl", GetPhotoPath(ArticleFile.FilePath));
                                jsonArticles = UpdateDictionary(jsonArticles, "Title", xfile.Title);
                                jsonArticles = UpdateDictionary(jsonArticles, "Description", xfile.Description);
                                jsonArticles = UpdateDictionary(jsonArticles, "Sort", xfile.Sort);
                                jsonArticles = UpdateDictionary(jsonArticles, "ImageWidth", xfile.ImageWidth);
                                jsonArticles = UpdateDictionary(jsonArticles, "ImageHeight", xfile.ImageHeight);
                                jsonArticles = UpdateDictionary(jsonArticles, "type", insert_type ? "gallery" : "file");
                                list.Add(jsonArticles);
                            }
                        }
                    }
                }
            }

            System.Web.Script.Serialization.JavaScriptSerializer jsSerializer = new System.Web.Script.Serialization.JavaScriptSerializer();
            Response.Clear();
            Response.Write(jsSerializer.Serialize(list));
            Response.End();

        }

        /// <summary>
        /// Sets or replaces one key and returns the same dictionary, creating one only when null is
        /// passed, which lets callers chain calls by assignment.
        /// </summary>
        public Dictionary<string, object> UpdateDictionary(Dictionary<string, object> jsonArticles,string Name, object oValue)
        {
            if (jsonArticles == null)
            {
                jsonArticles = new Dictionary<string, object>();
            }
            if (jsonArticles.ContainsKey(Name))
            {
                jsonArticles[Name] = oValue;
            }
            else
            {
                jsonArticles.Add(Name, oValue);
            }
            return jsonArticles;
        }
        #endregion

        #region Query By
        /// <summary>
        /// Adds one parenthesised group to WhereSql in which an article matches any listed tag
        /// through a LIKE condition, for example tags "a,b" give "( LIKE a OR LIKE b )".
        /// </summary>
        public QueryParam CreateQueryByTags(QueryParam qp, string ChooseTags)
        {
            if (!String.IsNullOrEmpty(ChooseTags))
            {
                var list = WebHelper.GetList(ChooseTags);
                if (list != null && list.Count > 0)
                {
                    // AND is inserted only if WhereSql already holds text, so this group can be
                    // the first raw condition or follow earlier ones.
                    if (!String.IsNullOrEmpty(qp.WhereSql.ToString()))
                    {
                        qp.WhereSql.Append(" AND ");
                    }
                    qp.WhereSql.Append(" ( ");
                    var i = 0;
                    foreach (string tag in list)
                    {
                        if (i > 0)
                        {
                            qp.WhereSql.Append("OR");
                        }
                        qp.WhereSql.Append(new SearchParam("Tags", tag, SearchType.Like).ToSql());
                        i++;
                    }
                    qp.WhereSql.Append(" ) ");
                }
            }
            return qp;
        }
        public QueryParam CreateQueryByCategories(QueryParam qp, string ChooseCategories)
        {
            if (!String.IsNullOrEmpty(ChooseCategories))
            {
                // The chosen category IDs are resolved into article IDs before querying.
                var Anum = NorteNor_xBlog_Category_Relationships.FindArticleIDsByCategoryIDs(ChooseCategories);
                if (!String.IsNullOrEmpty(Anum))
                {
                    qp.Where.Add(new SearchParam("ID", Anum, SearchType.In));
                }
                else
                {
                    // When the categories contain no articles, the filter is kept as ID = 0
                    // instead of being dropped, so the result is narrowed rather than widened to
                    // all articles.
                    qp.Where.Add(new SearchParam("ID", 0, SearchType.Equal));
                }
            }
            return qp;
        }
        /// <summary>
        /// Limits articles by viewing rights: anonymous users see only Per_AllUsers = 0, superusers
        /// get no extra condition, and other signed-in users see Per_AllUsers = 0 articles plus
        /// those listing one of their roles.
        /// </summary>
        public QueryParam CreateQueryByRoles(QueryParam qp)
        {
            if (UserId > 0)
            {
                if (!UserInfo.IsSuperUser)
                {
                    if (!String.IsNullOrEmpty(qp.WhereSql.ToString()))
                    {
                        qp.WhereSql.Append(" AND ");
                    }
                    qp.WhereSql.Append(" ( ");
                    qp.WhereSql.Append(new SearchParam("Per_AllUsers", 0, SearchType.Equal).ToSql());
                    // A user without roles gets only the Per_AllUsers test inside the group.
                    if (UserInfo.Roles != null && UserInfo.Roles.Length > 0)
                    {
                        qp.WhereSql.Append(" OR ");
                        qp.WhereSql.Append(" ( ");
                        var i = 0;
                        foreach (string s in UserInfo.Roles)
                        {
                            if (i > 0)
                            {
                                qp.WhereSql.Append(" OR ");
                            }
                            // Each role is tested two ways: a LIKE on ",Role," and a match of
                            // Per_Roles wrapped in commas, so "Editors,Members" becomes
                            // ",Editors,Members," and matches role "Members" even at the ends of
                            // the list.
                            qp.WhereSql.Append(new SearchParam("Per_Roles", string.Format(",{0},", s), SearchType.Like).ToSql());
                            qp.WhereSql.Append(" OR ");
                            // Single quotes in the role name are doubled, because this condition
                            // is built as literal SQL text.
                            qp.WhereSql.Append(string.Format(" (',' + Per_Roles + ',') LIKE '%,{0},%' ", s.Replace("'", "''")));
                            i++;
                        }
                        qp.WhereSql.Append(" ) ");
                    }
                    qp.WhereSql.Append(" ) ");
                }
            }
            else
            {
                qp.Where.Add(new SearchParam("Per_AllUsers", 0, SearchType.Equal));
            }
            return qp;
        }
        #endregion

        #region RedirectArticle
        /// <summary>
        /// Sends the browser to the front-end URL of an existing article; a missing or unknown
        /// ArticleID goes to the default page instead.
        /// </summary>
        public void RedirectArticle()
        {
            int ArticleID = WebHelper.GetIntParam(Request, "ArticleID", 0);
            if (ArticleID > 0)
            {
                var item = NorteNor_xBlog_Articles.FindByKeyForEdit(ArticleID);
                if (item != null && item.ID > 0)
                {
                    TemplateFormat t = new TemplateFormat(this);
                    t.ModuleId = this.ModuleId;
                    t.TabId = this.TabId;
                    // The return only leaves the method when Redirect does not end the request
                    // itself, and it keeps the fallback redirect below from running.
                    Response.Redirect(t.GoUrl(item));
                    return;
                }
            }
            Response.Redirect(Globals.NavigateURL());
        }

        /// <summary>
        /// Moves an unsubscribe link onto the module's own view as Token=Unsubscribe, with the
        /// email URL-encoded; a blank email goes to the default page.
        /// </summary>
        public void RedirectUnsubscribe()
        {
            string Email = WebHelper.GetStringParam(Request, "Email", "", true);
            if (!Email.IsNullOrWhiteSpace())
            {
                string newUrl = Globals.NavigateURL("", "Token=Unsubscribe", "Email=" + HttpUtility.UrlEncode(Email));
                Response.Redirect(newUrl);
                return;
            }
            Response.Redirect(Globals.NavigateURL());
        }

        #endregion
    }
}
