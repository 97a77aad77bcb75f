/*
 * Renders one blog article inside a DNN module and handles comments posted on it. On a first load
 * it may redirect to a language copy of the article, then checks ownership, approval, publish
 * time, preview rights and role permissions. It fills a Hashtable with the article, a page of
 * top-level comments, settings and optional lists, renders it through skin templates into
 * liContent, and fills placeholders for attachments, related articles and effects. PreRender sets
 * the title, meta tags and OpenGraph/Twitter head tags and adds one to the view count. A
 * SubmitButton postback verifies the reCAPTCHA token, stores a comment, may send notification mail
 * and renders the page again with a status message; shared request state travels through
 * Context.Items keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DotNetNuke;
using DotNetNuke.Framework;
using DotNetNuke.Services;
using DotNetNuke.Entities.Users;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Services.Localization;

namespace NorteNor.Modules.xBlog
{
    /// <summary>
    /// View_Article.ascx 控件的代码隐藏类。
    /// </summary>
    ///
    public class View_Article_Info : basePortalModule
    {
        /// <summary>
        /// Holds the token that SubmitButton_Click reads by UniqueID from the posted form and
        /// passes to VerifyGoogleRecaptcha.
        /// </summary>
        protected HiddenField hfGoogleRecaptchaResponse;
        /// <summary>
        /// Both reply fields are read by UniqueID in SubmitComments to decide whether a new comment
        /// is a reply and to which comment.
        /// </summary>
        protected HiddenField hfReply_ID;
        protected HiddenField hfReply_UserName;
        /// <summary>
        /// Receives the fully rendered article HTML, or the no-template text when no skin is set.
        /// </summary>
        protected Literal liContent;
        /// <summary>
        /// Handed to TemplateFormat as ViewButton during binding and registered for event
        /// validation in Render.
        /// </summary>
        protected Button SubmitButton;

        /// <summary>
        /// 当前评论页数
        /// </summary>
        public int PageIndex
        {
            // The query key includes ModuleId so that several instances on one page page their
            // comments separately; for ModuleId 412 the key is "PageIndex412", and the default is
            // 1 when it is absent.
            get { return WebHelper.GetIntParam(HttpContext.Current.Request, string.Format("PageIndex{0}", ModuleId), 1); }
        }
        /// <summary>
        /// A field initializer, so it reads the "Preview" query value from the current request when
        /// the control is constructed, defaulting to false. It only matters for articles in the
        /// EnumStatus.待审核 state, and only for editors or the article's author.
        /// </summary>
        public bool Preview = WebHelper.GetBooleanParam(HttpContext.Current.Request, "Preview", false);
        /// <summary>
        /// SEO优化-页面Title
        /// </summary>
        public bool SeoTitle
        {
            get
            {
                // The SEOSettings.PageTitle setting wins; when it is not set, the fallback is
                // whether the integer setting xBlog_SeoTitle equals 1, with default 1 giving true.
                // True makes SetDataItem append the existing page title after the article title.
                return ViewSettingT("SEOSettings.PageTitle", ViewSettingT("xBlog_SeoTitle", 1) == 1);
            }
        }
        #region ------ Event Handlers ------

        /// <summary>
        /// 绑定文章数据
        /// </summary>
        /// <param name="XmlDB"></param>
        void BindDataItem(XmlDBEntity XmlDB)
        {
            // An empty error message selects the normal render path in the overload below, not the
            // error redirect.
            BindDataItem(XmlDB, "");
        }

        /// <summary>
        /// 切换到其它语言备份版本
        /// </summary>
        /// <param name="DataItem"></param>
        /// <param name="ArticleLanguageLink"></param>
        /// <returns></returns>
        public bool SwitchArticleToLanguage(NorteNor_xBlog_Articles DataItem, out string ArticleLanguageLink)
        {
            bool Result = false;
            ArticleLanguageLink = string.Empty;
            int RecordCount = 0;
            QueryParam xQuery = new QueryParam();
            // Matches a language row by the article's ID and the current language.
            xQuery.Where.Add(new SearchParam("ArticleID", DataItem.ID, SearchType.Equal));
            xQuery.Where.Add(new SearchParam("Language", language, SearchType.Equal));
            NorteNor_xBlog_Articles_Language response = NorteNor_xBlog_Articles_Language.FindItem(xQuery, out RecordCount);
            // Only a row with a positive ID, Status 1 and a non-empty link counts; any other
            // result leaves the link empty and returns false.
            if (response != null && response.ID > 0 && response.Status == 1 && !string.IsNullOrEmpty(response.ArticleLink))
            {
                ArticleLanguageLink = response.ArticleLink;
                Result = true;
            }
            return Result;
        }

        /// <summary>
        /// 绑定文章数据
        /// </summary>
        /// <param name="XmlDB"></param>
        /// <param name="ErrorMessage"></param>
        void BindDataItem(XmlDBEntity XmlDB, string ErrorMessage, string CommentNotify = "")
        {
            // ArticleItem is the article that this request addresses; it may be null or have ID 0,
            // which the checks below handle.
            NorteNor_xBlog_Articles DataItem = ArticleItem;
            // switch to other language's post.
            string ArticleLanguageLink = string.Empty;
            if (SwitchArticleToLanguage(DataItem, out ArticleLanguageLink))
            {
                // This overload of Redirect ends the response, so nothing below runs, unlike the
                // later redirects that pass false and let the page continue.
                Response.Redirect(ArticleLanguageLink);
            }

            // Marks the request as an article detail view for other code on the same request; the
            // Contains check is needed because Hashtable.Add throws on a duplicate key.
            if (!Context.Items.Contains("IsBlogInfo"))
            {
                Context.Items.Add("IsBlogInfo", true);
            }
            Hashtable ht = new Hashtable();
            TemplateFormat xf = new TemplateFormat(this);
            xf.ViewButton = SubmitButton;
            xf.ModuleId = ModuleId;
            xf.TemplateName = Settings_SkinName;
            if (string.IsNullOrEmpty(ErrorMessage))
            {
                // The article must exist, must not be in the EnumStatus.已删除 state, and must belong
                // to this module or to the module named by Settings_ModuleID; otherwise the else
                // branch renders an empty article and marks the page no-index.
                if (DataItem != null && DataItem.ID > 0 && DataItem.Status != (int)EnumStatus.已删除 && (DataItem.ModuleId == ModuleId || DataItem.ModuleId == Settings_ModuleID))
                {
                    // Visible when approved and past its publish time, or when preview is
                    // requested by an editor or the signed-in author while the article is
                    // EnumStatus.待审核; the preview path does not check the publish time.
                    if ((DataItem.Status == (int)EnumStatus.已通过 && IsPublishTime(DataItem)) || (Preview && (IsEditable || (UserId > 0 && DataItem.CreateUser == UserId)) && DataItem.Status == (int)EnumStatus.待审核))
                    {
                        //状态为预览，判断访问用户是否具有浏览权限
                        if (IsPreView(DataItem))
                        {
                            //读取评论列表
                            ht.Add("DataItem", DataItem);
                            ht.Add("CreateUser", new UserController().GetUser(PortalId, DataItem.CreateUser));
                            int RecordCount = 0;
                            int CommentSize = ViewSettingT("xBlog_NumberComments", 15);
                            // ParentID 0 fetches only top-level approved comments for the current
                            // PageIndex; RecordCount receives the total, which drives the pager.
                            ht.Add("DataList", GetCommentsByArticle(DataItem, 0, CommentSize, out RecordCount));

                            // The pager is built only when there is more than one page: with 15
                            // per page, 40 comments give a pager and exactly 15 give an empty
                            // string, so the template key is present either way.
                            if (RecordCount > CommentSize)
                            {
                                ht.Add("Pager", new Pager(this).CreateHtml(PageIndex, CommentSize, RecordCount));
                            }
                            else
                            {
                                ht.Add("Pager", "");
                            }
                            // These comment settings let the template decide whether to show the
                            // form; SubmitComments checks the same settings again when a comment
                            // is posted.
                            ht.Add("LoginComment", ViewSettingT<int>("xBlog_LoginComment", 0));
                            ht.Add("EnabledComment", ViewSettingT<int>("xBlog_EnabledComment", 0));
                            ht.Add("CommentService", this.ViewSettingT<int>("xBlog_CommentService", 0));
                            ht.Add("Comment_DisqusShortname", this.ViewSettingT<string>("xBlog_Comment_DisqusShortname", "nortenor"));
                            ht.Add("DisplayAuthor", ViewSettingT("xBlog_DisplayAuthor", 1));
                            ht.Add("DisplaySharingTool", ViewSettingT("xBlog_SharingToolEnable", true));
                            ht.Add("CommentNotify", CommentNotify);
                            ht.Add("ErrorMessage", ErrorMessage);
                            // Neighbouring articles are looked up only when the skin enables them;
                            // passing false asks for the previous article and the default asks for
                            // the next one.
                            if (xf.ViewSkinSettingT<bool>("EnablePreviousNext", false))
                            {
                                ht.Add("PreviousItem", PreviousAndNext(DataItem, false));
                                ht.Add("NextItem", PreviousAndNext(DataItem));
                            }
                            //是否显示内容切换组件
                            bool DisplayGallery = xf.ViewItemSettingT<bool>(DataItem, "displaygallery", true);
                            bool DisplayAttachments = xf.ViewItemSettingT<bool>(DataItem, "displayattachments", true);
                            ht.Add("DisplayGallery", DisplayGallery);
                            if (DisplayGallery)
                            {
                                ht.Add("PhotoList", xf.GetPhotosByArticle(DataItem, 0));
                            }
                            ht.Add("DisplayAttachments", DisplayAttachments);
                            if (DisplayAttachments)
                            {
                                ht.Add("Attachments", xf.GetPhotosByArticle(DataItem, 1));
                            }

                            // The main template is rendered first; each step below replaces a
                            // placeholder in this HTML with a sub-template rendered from the same
                            // Hashtable.
                            string strXml = ViewTemplate(XmlDB, "view_article_info.html", ht, xf);
                            //如果有附件数据，就绑定到模板中的Attachments位置
                            if (DisplayAttachments && !string.IsNullOrEmpty(strXml) && strXml.IndexOf("[Attachments]", StringComparison.CurrentCultureIgnoreCase) >= 0)
                            {
                                strXml = Common.ReplaceNoCase(strXml, "[Attachments]", ViewTemplate(XmlDB, "view_attachments.html", ht, xf));
                            }
                            // The related list is queried only when the skin enables it and the
                            // template has the placeholder, so the lookup costs nothing otherwise.
                            if (xf.ViewSkinSettingT<bool>("EnableRelatedList", true) && strXml.IndexOf("[RelationDataList]", StringComparison.CurrentCultureIgnoreCase) >= 0)
                            {
                                ht.Add("RelationList", GetRelationList(DataItem, xf));
                                strXml = Common.ReplaceNoCase(strXml, "[RelationDataList]", ViewTemplate(XmlDB, "view_relationList.html", ht, xf));
                            }

                            //加载图片附加效果
                            if (DisplayGallery && !string.IsNullOrEmpty(strXml) && strXml.IndexOf("[Effect]", StringComparison.CurrentCultureIgnoreCase) >= 0)
                            {
                                // From here on xf points at the effect skin, which is why the
                                // effect replacement comes after every step that uses the article
                                // skin.
                                xf.TemplateName = Settings_SkinEffectName;
                                strXml = Common.ReplaceNoCase(strXml, "[Effect]", ViewTemplate(Setting_SkinEffectDB, "Effect.html", ht, xf));
                            }

                            // Publishes the canonical article URL for other code on the request,
                            // overwriting an earlier value, since Add would throw on an existing
                            // key.
                            if (Context.Items.Contains("xBlog.SeoCanonical"))
                            {
                                Context.Items["xBlog.SeoCanonical"] = xf.GoUrl(DataItem);
                            }
                            else
                            {
                                Context.Items.Add("xBlog.SeoCanonical", xf.GoUrl(DataItem));
                            }
                            liContent.Text = strXml;
                        }
                        else
                        {
                            // The role check failed; false lets the page life cycle continue
                            // rather than ending the response.
                            Response.Redirect(xf.GoMessagesUrl("ArticleInfo_NoPublic", "", EnumMessagesType.Alert), false);
                        }
                    }
                    else
                    {
                        // Reached when the article is not approved, is not yet past its publish
                        // time, or preview is not allowed for this user.
                        Response.Redirect(xf.GoMessagesUrl("ArticleInfo_NoPublished", "", EnumMessagesType.Alert), false);
                    }
                }
                else
                {
                    // An empty article object lets the template render its not-found state without
                    // a null item.
                    ht.Add("DataItem", new NorteNor_xBlog_Articles());
                    liContent.Text = ViewTemplate(XmlDB, "view_article_info.html", ht, xf);

                    // Asks for the page to be kept out of search indexes, again set or overwritten
                    // because Add throws on an existing key.
                    if (Context.Items.Contains("xBlog.SeoNoIndex"))
                    {
                        Context.Items["xBlog.SeoNoIndex"] = true;
                    }
                    else
                    {
                        Context.Items.Add("xBlog.SeoNoIndex", true);
                    }

                    // Optionally sends visitors from a missing article to the module's main URL.
                    if (this.ViewSettingT("SEOSettings.ArticleNotFoundRedirect", false))
                    {
                        Response.Redirect(xf.GoUrl(), false);
                    }
                }
            }
            else
            {
                // The error text is passed as message content with an empty resource key, and the
                // message page shows it as an error.
                Response.Redirect(xf.GoMessagesUrl("", ErrorMessage, EnumMessagesType.Error), false);
            }
        }

        /// <summary>
        /// 判断是否允许浏览
        /// </summary>
        /// <param name="DataItem"></param>
        /// <returns></returns>
        public bool IsPreView(NorteNor_xBlog_Articles DataItem)
        {
            bool r = false;
            //判断是否有访问权限
            if ((DataItem.Per_AllUsers == 0) || ((UserId > 0) && UserInfo.IsSuperUser))
            {
                r = true;
            }
            else
            {
                //如果能获取用户角色名
                if (UserId > 0 && !string.IsNullOrEmpty(DataItem.Per_Roles))
                {
                    // A signed-in user passes when any of their roles appears in the article's
                    // Per_Roles list, and the first match ends the loop.
                    foreach (string item in UserInfo.Roles)
                    {
                        List<string> groups = Common.GetList(DataItem.Per_Roles);
                        if (groups.IndexOf(item) >= 0)
                        {
                            r = true;
                            break;
                        };
                    };
                }
            }
            return r;
        }

        /// <summary>
        /// 是否到发布时间
        /// </summary>
        /// <param name="DataItem"></param>
        /// <returns></returns>
        public bool IsPublishTime(NorteNor_xBlog_Articles DataItem)
        {
            // With the publish-time feature off every article counts as published; with it on,
            // PublishTime must be strictly earlier than the user's local time, so an article set
            // for 10:00 is hidden at exactly 10:00.
            return ((Settings_EnablePublishTime && DataItem.PublishTime < xUserTime.LocalTime())) || (!Settings_EnablePublishTime);
        }

        /// <summary>
        /// 获得文章评论信息
        /// </summary>
        /// <param name="DataItem"></param>
        /// <param name="pageindex"></param>
        /// <param name="pagesize"></param>
        /// <param name="recordcount"></param>
        /// <returns></returns>
        List<NorteNor_xBlog_Comments> GetCommentsByArticle(NorteNor_xBlog_Articles DataItem, int ParentID, int PageSize, out int RecordCount)
        {
            QueryParam xQuery = new QueryParam();
            // Sorts by LevelID descending and then by ID; top-level comments take their own ID as
            // LevelID once inserted, so newer threads come first.
            xQuery.Orderfld = string.Format("{0} desc ,{1}", "LevelID", "ID");
            xQuery.OrderType = 1;
            xQuery.PageSize = PageSize;
            // Top-level comments follow the URL's PageIndex, while replies always read page 1, so
            // moving the comment pager to page 3 does not shift reply lists.
            xQuery.PageIndex = ParentID > 0 ? 1 : PageIndex;
            // Only approved comments of one parent and one article are returned.
            xQuery.Where.Add(new SearchParam("Status", (int)EnumStatus.已通过, SearchType.Equal));
            xQuery.Where.Add(new SearchParam("ParentID", ParentID, SearchType.Equal));
            xQuery.Where.Add(new SearchParam("ArticleID", DataItem.ID, SearchType.Equal));
            return NorteNor_xBlog_Comments.FindAll(xQuery, out RecordCount);
        }

        /// <summary>
        /// 获得文章评论信息
        /// </summary>
        /// <param name="DataItem"></param>
        /// <param name="pageindex"></param>
        /// <param name="pagesize"></param>
        /// <param name="recordcount"></param>
        /// <returns></returns>
        public List<NorteNor_xBlog_Comments> GetComments(int ParentID)
        {
            NorteNor_xBlog_Articles DataItem = ArticleItem;
            int RecordCount = 0;
            // int.MaxValue as the page size returns every approved reply to ParentID in a single
            // page; the total count is not needed here.
            return GetCommentsByArticle(DataItem, ParentID, int.MaxValue, out RecordCount);
        }

        /// <summary>
        /// 获得相关文章列表
        /// </summary>
        /// <param name="DataItem"></param>
        /// <param name="xf"></param>
        /// <returns></returns>
        public List<NorteNor_xBlog_Articles> GetRelationList(NorteNor_xBlog_Articles DataItem, TemplateFormat xf)
        {
            List<NorteNor_xBlog_Articles> DataList = new List<NorteNor_xBlog_Articles>();
            // Defaults: 6 related articles and a date range setting of 0.
            int Setting_RelatedListCount = xf.ViewSkinSettingT<int>("RelatedList_Number", 6);
            int Setting_RelatedListDateRange = xf.ViewSkinSettingT<int>("RelatedListDateRange", 0);
            // Tag-based matching runs only when the skin enables it, and both queries are filtered
            // by the user's roles through CreateQueryByRoles.
            if (xf.ViewSkinSettingT<bool>("EnableRelatedLike", false))
            {
                //标签相关
                QueryParam xQuery = CreateQueryByRoles(new QueryParam());
                DataList = NorteNor_xBlog_Articles.FindAllByLike(xQuery, DataItem, Settings_ModuleID, Setting_RelatedListCount, Setting_RelatedListDateRange, Settings_EnablePublishTime);
            }

            //推荐文章数大于0，则随机推荐该文章所在栏目下的文章
            if ((DataList == null || DataList.Count <= 0) && xf.ViewSkinSettingT<bool>("EnableRelatedRandom", true))
            {
                QueryParam xQuery = CreateQueryByRoles(new QueryParam());
                DataList = NorteNor_xBlog_Articles.FindAllByRandom(xQuery, DataItem, Settings_ModuleID, Setting_RelatedListCount, Setting_RelatedListDateRange, Settings_EnablePublishTime);
            }
            return DataList;
        }

        /// <summary>
        /// 设置文章信息
        /// </summary>
        /// <param name="DataItem"></param>
        void SetDataItem(NorteNor_xBlog_Articles DataItem)
        {
            // Runs from PreRender for any article with a positive ID and writes only head metadata
            // and the view count.
            if (DataItem != null && DataItem.ID > 0)
            {
                if (SeoTitle)
                {
                    //设置页标题
                    Page.Title = string.Format("{0} - {1}", string.IsNullOrEmpty(DataItem.SearchTitle) ? DataItem.Title : DataItem.SearchTitle, Page.Title);
                }
                else
                {
                    //设置文章标题
                    Page.Title = string.Format("{0}", string.IsNullOrEmpty(DataItem.SearchTitle) ? DataItem.Title : DataItem.SearchTitle);
                }

                //设置SEO Description
                HtmlMeta Description = Page.FindControl("MetaDescription") as HtmlMeta;
                if (Description != null)
                {
                    // Without a stored SearchDescription, the description is built by ViewSummary
                    // with a limit of 200.
                    Description.Content = string.IsNullOrEmpty(DataItem.SearchDescription) ? new TemplateFormat(this).ViewSummary(DataItem, 200) : DataItem.SearchDescription;
                    Description.Visible = true;
                }
                //设置SEO Keywords
                HtmlMeta Keywords = Page.FindControl("MetaKeywords") as HtmlMeta;
                if (Keywords != null)
                {
                    // Falls back to the article's Tags when no SearchKeywords are stored.
                    Keywords.Content = string.IsNullOrEmpty(DataItem.SearchKeywords) ? DataItem.Tags : DataItem.SearchKeywords;
                }
                // The page control named "CSS" is used as the place where the extra head markup is
                // inserted.
                Control CSS = Page.FindControl("CSS");
                if (CSS != null)
                {
                    StringBuilder Links = new StringBuilder();
                    Links.AppendLine();
                    // 写入OpenGraph信息
                    if (ViewSettingT("SEOSettings.OpenGraph", true))
                    {
                        // The request-level marker makes sure the OpenGraph and Twitter tags are
                        // written only once per request, even with several module instances on the
                        // page.
                        if (HttpContext.Current.Items["xBlogOpenGraph"] == null)
                        {
                            TemplateFormat xf = new TemplateFormat(this);
                            // Every value placed in an attribute is HTML-attribute encoded.
                            Links.AppendFormat("<meta property=\"og:title\" content=\"{0}\" />", HttpUtility.HtmlAttributeEncode(DataItem.Title.Trim())).AppendLine();
                            Links.AppendFormat("<meta property=\"og:url\" content=\"{0}\" />", HttpUtility.HtmlAttributeEncode(xf.GoUrl(DataItem))).AppendLine();
                            Links.AppendFormat("<meta property=\"og:type\" content=\"article\" />").AppendLine();
                            Links.AppendFormat("<meta property=\"og:site_name\" content=\"{0}\" />", HttpUtility.HtmlAttributeEncode(PortalSettings.PortalName)).AppendLine();
                            Links.AppendFormat("<meta itemprop=\"ratingCount\" content=\"{0}\" />", DataItem.ViewCount).AppendLine();
                            Links.AppendFormat("<meta property=\"og:description\" content=\"{0}\" />", HttpUtility.HtmlAttributeEncode(xf.ViewSummary(DataItem, 250, "").Trim())).AppendLine();
                            Links.AppendFormat("<meta name=\"twitter:card\" content=\"summary_large_image\" />").AppendLine();
                            Links.AppendFormat("<meta name=\"twitter:title\" content=\"{0}\" />", HttpUtility.HtmlAttributeEncode(DataItem.Title.Trim())).AppendLine();
                            Links.AppendFormat("<meta name=\"twitter:description\" content=\"{0}\" />", HttpUtility.HtmlAttributeEncode(xf.ViewSummary(DataItem, 250, "").Trim())).AppendLine();
                            // Image tags are emitted only when the article has an additional
                            // picture, and FullPortalUrl turns its path into an absolute URL.
                            if (DataItem.AdditionalPicture > 0)
                            {
                                string thumbnail = HttpUtility.HtmlAttributeEncode(FullPortalUrl(xf.ViewPicture(DataItem, true)));
                                Links.AppendFormat("<meta property=\"og:image\" content=\"{0}\" />", thumbnail).AppendLine();
                                Links.AppendFormat("<meta name=\"twitter:image\" content=\"{0}\" />", thumbnail).AppendLine();
                            }
                            HttpContext.Current.Items.Add("xBlogOpenGraph", "true");
                        }
                    }

                    // 写入PageHeadTags信息
                    if (ViewSettingT("SEOSettings.PageHeaderTags", false))
                    {
                        // PageHeaderTags is appended as stored, without encoding.
                        if (!string.IsNullOrEmpty(DataItem.PageHeaderTags))
                        {
                            Links.Append(DataItem.PageHeaderTags).AppendLine();
                        }
                    }
                    // The literal is added even when it holds only a newline.
                    CSS.Controls.Add(new Literal { Text = Links.ToString() });
                }
                //更新浏览数
                DataItem.ViewCount += 1;
                DataItem.Update();
            }
        }

        /// <summary>
        /// 发表文章评论
        /// </summary>
        /// <returns></returns>
        int SubmitComments()
        {
            // int.MinValue means that no comment was stored; otherwise the stored comment's status
            // is returned so the caller can choose a message.
            int state = int.MinValue;
            // Form field names include Settings_ModuleID, matching the names used by the
            // template's comment form.
            string Contents = WebHelper.GetStringParam(Request, string.Format("CtlTextArea{0}", Settings_ModuleID), "", true);
            int Reply_ID = WebHelper.GetIntParam(Request, hfReply_ID.UniqueID, 0);
            string Reply_UserName = WebHelper.GetStringParam(Request, hfReply_UserName.UniqueID, "", true);

            // Only where the page shows the comment form: comments enabled, the module's own
            // service, and a signed-in user when the settings ask for one.
            if (!string.IsNullOrEmpty(Contents) && ViewSettingT<int>("xBlog_EnabledComment", 0) == 1 && ViewSettingT<int>("xBlog_CommentService", 0) == 0
                && (UserId > 0 || ViewSettingT<int>("xBlog_LoginComment", 0) != 1))
            {
                //判断是否回复内容
                if (Contents.IndexOf("@" + Reply_UserName) < 0)
                {
                    Reply_ID = 0;
                }
                NorteNor_xBlog_Articles DataItem = ArticleItem;
                NorteNor_xBlog_Comments xBlog_Comments = new NorteNor_xBlog_Comments();
                xBlog_Comments.ArticleID = ArticleID;
                // NoHTML is applied to the comment text and to the visitor-supplied fields below
                // before they are stored.
                xBlog_Comments.ContentText = Common.NoHTML(Contents);
                xBlog_Comments.Title = DataItem.Title;
                xBlog_Comments.CreateTime = xUserTime.LocalTime();
                xBlog_Comments.ModuleId = Settings_ModuleID;
                xBlog_Comments.PortalId = Settings_PortalID;
                xBlog_Comments.UserIP = WebHelper.UserHost;
                xBlog_Comments.UserID = UserId;
                // 设置评论父级楼层
                if (Reply_ID > 0)
                {
                    // Threads are two levels deep: a reply to comment 57 whose ParentID is 12 is
                    // attached to 12, as is a direct reply to 12; ParentID and LevelID both get
                    // that value.
                    NorteNor_xBlog_Comments Reply = NorteNor_xBlog_Comments.FindByID(Reply_ID);
                    if (Reply != null && Reply.ID > 0)
                    {
                        if (Reply.ParentID > 0)
                            Reply_ID = Reply.ParentID;
                        else
                            Reply_ID = Reply.ID;
                        xBlog_Comments.ParentID = xBlog_Comments.LevelID = Reply_ID;
                    }
                }

                // Signed-in users take name and email from their profile; anonymous visitors
                // supply them through form fields.
                if (UserId > 0)
                {
                    //写入登录用户名和邮箱
                    UserInfo uInfo = UserInfo;
                    xBlog_Comments.Email = uInfo.Email;
                    xBlog_Comments.UserName = uInfo.DisplayName;
                }
                else
                {
                    xBlog_Comments.Email = Common.NoHTML((WebHelper.GetStringParam(Request, string.Format("CtlText{0}{1}", "Email", Settings_ModuleID), "", true)));
                    xBlog_Comments.UserName = Common.NoHTML((WebHelper.GetStringParam(Request, string.Format("CtlText{0}{1}", "UserName", Settings_ModuleID), "", true)));
                }
                xBlog_Comments.WebSite = Common.NoHTML((WebHelper.GetStringParam(Request, string.Format("CtlText{0}{1}", "WebSite", Settings_ModuleID), "", true)));
                // The initial status comes from settings with default 0, and SubmitButton_Click
                // compares it with EnumStatus.已通过 to pick its message.
                xBlog_Comments.Status = ViewSettingT<int>("xBlog_CommentInitialstate", 0);
                if (xBlog_Comments.Insert() > 0)
                {
                    // The ID is known only after Insert, so a top-level comment gets its own ID as
                    // LevelID in a second save, which groups it with its replies when sorted.
                    if (xBlog_Comments.ParentID == 0)
                    {
                        xBlog_Comments.LevelID = xBlog_Comments.ID;
                        xBlog_Comments.Update();
                    }
                    // The comment count is recounted from stored comments rather than incremented.
                    DataItem.CommentCount = NorteNor_xBlog_Comments.FindEffectiveCount(DataItem.ID);
                    DataItem.Update();

                    // 返回评论状态
                    state = xBlog_Comments.Status;

                    // 发送文章评论通知邮件
                    if (ViewSettingT("xBlog_CommentNotification", 1) == 1)
                        SendNotificationMail(DataItem, xBlog_Comments);
                }
            }
            return state;
        }

        /// <summary>
        /// 发送评论邮件通知
        /// </summary>
        /// <param name="ArticleItem"></param>
        /// <param name="Comment"></param>
        private void SendNotificationMail(NorteNor_xBlog_Articles ArticleItem, NorteNor_xBlog_Comments Comment)
        {
            XmlDBEntity DB = Setting_SkinDB;
            // Mail bodies are rendered from the skin's templates, so without a named skin database
            // nothing is sent.
            if (null != DB && !string.IsNullOrEmpty(DB.Name))
            {
                UserInfo _userinfo = new UserController().GetUser(PortalId, ArticleItem.CreateUser);
                EmailInfo xEmailInfo = new EmailInfo();
                xEmailInfo.Settings = xBlog_Settings;
                // Loads the module's mail settings, including the sender address checked below,
                // into the message object.
                xEmailInfo.PushSettings();
                TemplateFormat xf = new TemplateFormat(this);
                xf.ModuleId = ModuleId;

                Hashtable ht = new Hashtable();
                ht.Add("DataItem", ArticleItem);
                ht.Add("Comment", Comment);

                // 发送评论回复到邮箱
                NorteNor_xBlog_Comments parentComment = Comment.ParentID > 0 ? NorteNor_xBlog_Comments.FindByKeyForEdit(Comment.ParentID) : null;
                // No reply notice when the parent's author and the replier use the same address,
                // ignoring case, so replying to yourself sends nothing.
                if (parentComment != null && !string.Equals(parentComment.Email, Comment.Email, StringComparison.OrdinalIgnoreCase))
                {
                    ht.Add("ParentComment", parentComment);
                    xEmailInfo.Content = ViewTemplate(DB, "mail_commentreply.html", ht, xf);
                    // The localized subject receives an empty string as {0} and the article title
                    // as {1}.
                    xEmailInfo.Subject = string.Format(Localization.GetString("Email_CommentReplyTitle.EmailText", Localization.GetResourceFile(this, "Message.ascx.resx")), "", ArticleItem.Title);
                    xEmailInfo.MailTo = parentComment.Email;
                    // A message is queued when no sender is configured or when the sender and
                    // recipient differ, ignoring case.
                    if ((!string.IsNullOrEmpty(xEmailInfo.MailFrom) && xEmailInfo.MailFrom.ToLower() != xEmailInfo.MailTo.ToLower()) || string.IsNullOrEmpty(xEmailInfo.MailFrom))
                        MailScheduler.AssignMessage(xEmailInfo);
                }
                // 发送评论邮件到博客作者邮箱
                if (!string.IsNullOrEmpty(_userinfo.Email) && DotNetNuke.Services.Mail.Mail.IsValidEmailAddress(_userinfo.Email, DotNetNuke.Common.Utilities.Null.NullInteger))
                {
                    xEmailInfo.Content = ViewTemplate(DB, "mail_comment.html", ht, xf);
                    xEmailInfo.Subject = string.Format(Localization.GetString("Email_CommentTitle.EmailText", Localization.GetResourceFile(this, "Message.ascx.resx")), "", ArticleItem.Title);
                    xEmailInfo.MailTo = _userinfo.Email;
                    if ((!string.IsNullOrEmpty(xEmailInfo.MailFrom) && xEmailInfo.MailFrom.ToLower() != xEmailInfo.MailTo.ToLower()) || string.IsNullOrEmpty(xEmailInfo.MailFrom))
                        MailScheduler.AssignMessage(xEmailInfo);
                }
            }
        }

        /// <summary>
        /// 获得相邻的上下一篇文章
        /// </summary>
        /// <param name="DataItem"></param>
        /// <returns></returns>
        public NorteNor_xBlog_Articles PreviousAndNext(NorteNor_xBlog_Articles DataItem, bool HasNext = true)
        {
            QueryParam xQuery = new QueryParam();
            // Asks for one row ordered by ID, and the data layer picks the neighbour on either
            // side of the current article.
            xQuery.Orderfld = "ID";
            xQuery.PageIndex = 1;
            xQuery.PageSize = 1;
            // Neighbours come from the same module, must be approved in both status fields,
            // exclude the article itself and, when publish time is on, must be published by the
            // current UTC time.
            xQuery.Where.Add(new SearchParam("ModuleId", DataItem.ModuleId, SearchType.Equal));
            xQuery.Where.Add(new SearchParam("Status", (int)EnumStatus.已通过, SearchType.Equal));
            xQuery.Where.Add(new SearchParam("AttributionStatus", (int)EnumStatus.已通过, SearchType.Equal));
            xQuery.Where.Add(new SearchParam("ID", DataItem.ID, SearchType.Ne));
            if (Settings_EnablePublishTime)
                xQuery.Where.Add(new SearchParam("PublishTime", xUserTime.UtcTime(), SearchType.LtEqual));
            // Role filtering keeps neighbours the visitor is not allowed to see out of the result.
            xQuery = CreateQueryByRoles(xQuery);
            return NorteNor_xBlog_Articles.PreviousAndNext(DataItem, xQuery, HasNext);
        }

        #endregion ------ Event Handlers ------

        #region ------ Web Form Control Events ------

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // Without a skin there are no templates, so only the no-template text is shown.
                if (!string.IsNullOrEmpty(Settings_SkinName))
                {
                    // 加载前台CSS样式
                    LoadViewScript();
                    //获取皮肤模板
                    XmlDBEntity DB = Setting_SkinDB;
                    // Binding happens only on the first request; on a postback SubmitButton_Click,
                    // which runs after Load, renders the content with its message.
                    if (!IsPostBack)
                    {
                        BindDataItem(DB);
                    }
                    //绑定X-XML组件的样式
                    string strThemeKey = string.Format("{0}_Theme", Settings_SkinName);
                    // With skin "Default" this points at Skins/Default/Theme/Style.css under
                    // ModulePath.
                    string strStyleFile = string.Format("{0}Skins/{1}/Theme/Style.css", ModulePath, Settings_SkinName);
                    //绑定自定义CSS样式
                    BindStyleFile(strThemeKey, strStyleFile);
                    //绑定X-XML组件的自定义样式
                    BindXmlDBToPage(DB, "Skin");

                    //绑定X-XML组件的样式
                    string strEffectThemeKey = string.Format("{0}_{1}", Settings_SkinEffectName, Settings_SkinEffectThemeName);
                    string strEffectStyleFile = string.Format("{0}SkinEffects/{1}/Themes/{2}/Style.css", ModulePath, Settings_SkinEffectName, Settings_SkinEffectThemeName);

                    //绑定自定义CSS样式
                    BindStyleFile(strEffectThemeKey, strEffectStyleFile);
                    //绑定X-XML组件的自定义JS、CSS样式
                    BindXmlDBToPage(Setting_SkinEffectDB, "SkinEffect");

                    // 评论表单开启防止垃圾人机机验证
                    if (ViewSettingT("xBlog_Recaptcha_v3_Enable", false))
                    {
                        // Loads the reCAPTCHA v3 script with the configured site key and current
                        // language, so the page can fill the hidden token field before posting.
                        BindJavaScriptFile("google.recaptcha", $"{ViewSettingT("xBlog_Recaptcha_v3_BaseAddress", "https://www.google.com/recaptcha")}/api.js?render={ViewSettingT("xBlog_Recaptcha_v3_SiteKey", "")}&hl={language}");
                    }
                }
                else
                {
                    liContent.Text = ViewNoTemplate();
                }
            }
            catch (Exception exc)
            {
                // Any exception, including one raised from binding, is passed to DNN's module load
                // handler.
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }

        protected void Page_PreRender(object sender, EventArgs e)
        {
            try
            {
                // Only first requests set head tags and count a view, so comment postbacks neither
                // add a view nor emit the tags again.
                if (!IsPostBack)
                {
                    NorteNor_xBlog_Articles DataItem = ArticleItem;
                    SetDataItem(DataItem);
                }
            }
            catch (Exception exc)
            {
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }

        /// <summary>
        /// 把该按钮加入到约束验证器
        /// </summary>
        /// <param name="writer"></param>
        protected override void Render(HtmlTextWriter writer)
        {
            // Registering the button's UniqueID lets a postback from it pass ASP.NET event
            // validation; this call is only allowed during Render, so it must stay here.
            Page.ClientScript.RegisterForEventValidation(SubmitButton.UniqueID);
            base.Render(writer);
        }

        #endregion ------ Web Form Control Events ------

        #region ------ Asynchronous Event ------

        protected void SubmitButton_Click(object sender, EventArgs e)
        {
            try
            {
                string ErrorMessage = string.Empty;
                // The token posted from the hidden field is verified first, and a failure puts
                // text into ErrorMessage.
                string GoogleRecaptchaResponse = WebHelper.GetStringParam(Request, hfGoogleRecaptchaResponse.UniqueID, "", false);
                if (VerifyGoogleRecaptcha(GoogleRecaptchaResponse, ref ErrorMessage))
                {
                    //评论
                    int r = SubmitComments();
                    string message = string.Empty;
                    // No message when nothing was stored; a status other than EnumStatus.已通过 means
                    // the comment awaits review, and approved status gives the success text.
                    if (r != int.MinValue && r != (int)EnumStatus.已通过)
                    {
                        message = ViewResourceText("CommentNotify", "Comment submitted and will be displayed after review.");
                    }
                    else if (r == (int)EnumStatus.已通过)
                    {
                        message = ViewResourceText("CommentSuccess", "Comments have been submitted successfully.");
                    }

                    // Renders the page again with the message passed as CommentNotify and an empty
                    // error.
                    BindDataItem(Setting_SkinDB, "", message);
                }
                else
                {
                    // A non-empty error makes BindDataItem redirect to the error message page
                    // instead of rendering.
                    BindDataItem(Setting_SkinDB, ErrorMessage);
                }
            }
            catch (Exception exc)
            {
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }
        #endregion
    }
}
