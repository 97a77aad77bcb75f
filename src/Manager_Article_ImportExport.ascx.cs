/*
 * Exports a module's articles and settings to a downloadable XML file, and imports articles from
 * an uploaded XML file in one of several formats. Page_Load fills the import-type radio list on
 * the first request. The import button handler reads the upload and checks its extension, then
 * looks for a text marker that fits the chosen type before passing the text to one format-specific
 * importer. Each importer reports an inserted-article count and an error key through out
 * parameters. The Wordpress and NewsArticle importers skip articles whose Source already exists in
 * the module, and they share the GetElement, GetElements and FindUserIdByName helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.Linq;
using DotNetNuke;
using DotNetNuke.Entities.Users;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Services.Localization;

namespace NorteNor.Modules.xBlog
{
    public class Manager_Article_ImportExport : basePortalModule
    {
        protected System.Web.UI.WebControls.Button cmdExportToXml;
        protected System.Web.UI.WebControls.HyperLink hlExportToBlogML;
        protected System.Web.UI.WebControls.RadioButtonList rblImportType;
        protected System.Web.UI.WebControls.FileUpload fuImportFormXml;
        protected System.Web.UI.WebControls.Button cmdImportFormXml;

        /// <summary>
        /// Shows the outcome messages. Failure paths set IsPostBack on it before loading a message;
        /// the success path does not.
        /// </summary>
        MessageTips mTips = new MessageTips();
        System.Collections.Generic.List<KeyValueEntity> ImportPictureList = new System.Collections.Generic.List<KeyValueEntity>();
        #region Event Handlers

        /// <summary>
        /// Runs its setup only on the first request. Later postbacks keep the confirm script, link
        /// and list items through view state, and the selection the user made survives.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
        {
            try
            {
                if (!this.IsPostBack)
                {
                    // Asks the user to confirm before the import postback. The localized text is
                    // escaped with JavaScriptStringEncode because it is placed inside a
                    // single-quoted JavaScript literal.
                    cmdImportFormXml.Attributes.Add("onClick", "javascript:return confirm('" + HttpUtility.JavaScriptStringEncode(Localization.GetString("ImportArticle", LocalResourceFile)) + "');");
                    // The BlogML export is a separate page reached by this link. It receives
                    // portal, tab, module and language in the query string, not through a postback
                    // of this control.
                    hlExportToBlogML.NavigateUrl = string.Format("{0}Resource_BlogML.aspx?PortalId={1}&TabId={2}&ModuleId={3}&language={4}", ModulePath, PortalId, TabId, ModuleId, language);

                    System.Collections.Generic.List<EnumEntity> el = EnumHelper.GetEnumList(typeof(EnumImportType));
                    // Replaces each enum entry's text with "Name : localized description". The
                    // description comes from the resource key "Import_" plus the enum name; for
                    // General that is "Import_General", giving a label such as "General : ...".
                    for (int i = 0; i < el.Count; i++)
                    {
                        EnumImportType e1 = (EnumImportType)el[i].Value;
                        el[i].Text = string.Format("{0} : {1}", e1.ToString(), ViewResourceText(string.Format("Import_{0}", e1.ToString()), ""));
                    }

                    WebHelper.BindList(rblImportType, el, "Text", "Value");
                    // Preselects General, which is also the fallback the import handler uses when
                    // no value is posted.
                    WebHelper.SelectedListByValue(rblImportType, (object)(int)EnumImportType.General);
                }
            }
            catch (Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }


        /// <summary>
        /// Exports every article of this module, together with the module settings, as one XML file
        /// that is sent to the browser. When the module has no articles, an error message is shown
        /// instead.
        /// </summary>
        protected void cmdExportToXml_Click(object sender, System.EventArgs e)
        {
            try
            {
                ImportExportHelper ieh = new ImportExportHelper();
                ieh.ModuleID = ModuleId;

                // OrderType 0 and a single ModuleId equality filter select all articles of this
                // module. The total count comes back through count but is not used.
                QueryParam qp = new QueryParam();
                qp.OrderType = 0;
                int count = 0;
                qp.Where.Add(new SearchParam("ModuleId", ModuleId, SearchType.Equal));
                System.Collections.Generic.List<NorteNor_xBlog_Articles> entitys = NorteNor_xBlog_Articles.FindAll(qp, out count);
                if (entitys != null && entitys.Count > 0)
                {
                    System.Collections.Generic.List<ArticleEntity> xEntitys = new System.Collections.Generic.List<ArticleEntity>();
                    foreach (NorteNor_xBlog_Articles entity in entitys)
                    {
                        xEntitys.Add(ieh.EntityToXml(entity));
                    }
                    System.Collections.Generic.List<GallerySettingsEntity> settings = new System.Collections.Generic.List<GallerySettingsEntity>();
                    // Copies module settings into name/value entities. The Exists check keeps only
                    // the first entry for any setting name, so a name appears at most once in the
                    // export.
                    foreach (string key in Settings.Keys)
                    {
                        if (settings.Exists(r => r.SettingName == key))
                        {
                            continue;
                        }
                        settings.Add(new GallerySettingsEntity(key, Convert.ToString(Settings[key])));
                    }
                    // The XML layout comes from the ArticleEntity.xml template under the module's
                    // Resource/xml folder. ToXml then writes both the article list and the
                    // settings list into one document.
                    XmlFormat newxml = new XmlFormat(MapPath(string.Format("{0}Resource/xml/ArticleEntity.xml", ModulePath)));
                    string xmlString = newxml.ToXml<ArticleEntity>(xEntitys, settings);
                    // The saved file name includes the module id and a UTC timestamp down to
                    // ten-thousandths of a second, so repeated exports do not share a name. The
                    // browser always receives the file as ArticleListEntity.xml.
                    string xmlPath = FileSystemUtils.SaveXmlToFile(string.Format("ArticleListEntity_{0}_{1}.xml", ModuleId, xUserTime.UtcTime().ToString("yyyyMMddHHmmssffff")), xmlString, this);
                    FileSystemUtils.DownloadFile(xmlPath, "ArticleListEntity.xml");
                }
                else
                {
                    mTips.IsPostBack = true;
                    mTips.LoadMessage("ExportArticleError", EnumTips.Error, this, string.Empty);
                }
            }
            catch (Exception ex)
            {
                ProcessModuleLoadException(ex);
            }
        }


        /// <summary>
        /// Validates the upload and passes it to the importer for the selected type. Warning keys
        /// are shown for an empty upload, a wrong extension or a format mismatch. Any exception
        /// from reading, parsing or inserting is caught here and passed to
        /// ProcessModuleLoadException.
        /// </summary>
        protected void cmdImportFormXml_Click(object sender, System.EventArgs e)
        {
            try
            {
                bool result = false;
                int i = 0;
                string err = string.Empty;
                HttpPostedFile postedFile = fuImportFormXml.PostedFile;//模板文件
                if (fuImportFormXml.HasFile && postedFile.ContentLength > 0)
                {
                    // Only checks that the extension contains ".xml", ignoring case. The content
                    // itself is checked later by the per-type marker test.
                    if (Path.GetExtension(postedFile.FileName).IndexOf(".xml", StringComparison.CurrentCultureIgnoreCase) >= 0)
                    {
                        Stream stream = postedFile.InputStream;
                        // Reads the whole upload into one string with StreamReader's default
                        // encoding detection. Every importer works on this string, not on the
                        // stream.
                        StreamReader sr = new StreamReader(stream);
                        string dataxml = sr.ReadToEnd();

                        if (!string.IsNullOrEmpty(dataxml))
                        {
                            // Reads the selected import type straight from the posted form, using
                            // the radio list's UniqueID, and falls back to General when the value
                            // is missing.
                            int importType = WebHelper.GetIntParam(Request, rblImportType.UniqueID, (int)EnumImportType.General);
                            if (importType == (int)EnumImportType.BlogML)
                            {
                                // A BlogML file is accepted only if its text contains a default
                                // namespace declaration that begins with the blogml.com address.
                                // Otherwise the error key ImportFormatError is shown and nothing
                                // is imported.
                                if (dataxml.IndexOf(@"xmlns=""http://www.blogml.com/", StringComparison.CurrentCulture) >= 0)
                                {
                                    result = ImportFormXml_BlogML(dataxml, out i, out err);
                                }
                                else
                                {
                                    err = "ImportFormatError";
                                }
                            }
                            else if (importType == (int)EnumImportType.Wordpress)
                            {
                                // A Wordpress file must contain the RSS 2.0 root start tag text
                                // exactly as written here. Different quoting or attribute spacing
                                // fails this test.
                                if (dataxml.IndexOf(@"<rss version=""2.0""", StringComparison.CurrentCulture) >= 0)
                                {
                                    result = ImportFormXml_Wordpress(dataxml, out i, out err);
                                }
                                else
                                {
                                    err = "ImportFormatError";
                                }
                            }
                            else if (importType == (int)EnumImportType.NewsArticle)
                            {
                                // The NewsArticle path only requires an XML declaration with
                                // version 1.0. Element checks happen inside the importer, where a
                                // missing element throws.
                                if (dataxml.IndexOf(@"<?xml version=""1.0""", StringComparison.CurrentCulture) >= 0)
                                {
                                    result = ImportFormXml_NewsArticle_AllDNNSkins(dataxml, out i, out err);
                                }
                                else
                                {
                                    err = "ImportFormatError";
                                }
                            }
                            else
                            {
                                // Any other selected value, General included, uses the module's
                                // own export format without a marker check.
                                result = ImportFormXml_General(dataxml, out i, out err);
                            }
                        }

                        if (result)
                        {
                            mTips.LoadMessage("ImportArticleSuccess", EnumTips.Success, this, i.ToString());
                            // Passing false to Redirect means the response is not ended, so no
                            // ThreadAbortException is raised inside this try block. The success
                            // message is loaded just before the redirect to the article list.
                            Response.Redirect(xUrl("ArticleList"), false);
                        }
                        else
                        {
                            mTips.IsPostBack = true;
                            // err holds a resource key, not a message text. When the uploaded text
                            // is empty, err stays empty and result stays false.
                            mTips.LoadMessage(err, EnumTips.Warning, this, string.Empty);
                        }
                    }
                    else
                    {
                        mTips.IsPostBack = true;
                        mTips.LoadMessage("ImportArticleExtensionError", EnumTips.Warning, this, string.Empty);
                    }
                }
                else
                {
                    mTips.IsPostBack = true;
                    mTips.LoadMessage("ImportArticleNullError", EnumTips.Warning, this, string.Empty);
                }
            }
            catch (Exception ex)
            {
                ProcessModuleLoadException(ex);
            }
        }


        /// <summary>
        /// 默认导入
        /// </summary>
        /// <param name="DataXmlString">要导入的XML数据</param>
        /// <param name="ImportRecordCount">记录转换成功的数量</param>
        /// <param name="ErrorMessage">错误信息</param>
        /// <returns></returns>
        public bool ImportFormXml_General(string DataXmlString, out int ImportRecordCount, out string ErrorMessage)
        {
            // Set first because out parameters must be assigned before the method returns.
            // ErrorMessage is never changed afterwards, so failure is reported only through the
            // false return value.
            ErrorMessage = string.Empty;
            ImportRecordCount = 0;

            ImportExportHelper ieh = new ImportExportHelper();
            ieh.ModuleID = ModuleId;
            ieh.UserId = UserId;

            XmlFormat oldxml = new XmlFormat();
            // Setting the resolver to null means the uploaded document's DTD and external entities
            // are not fetched while it loads.
            oldxml.XmlDoc.XmlResolver = null;
            oldxml.XmlDoc.LoadXml(DataXmlString);
            System.Collections.Generic.List<ArticleEntity> Entitys = oldxml.ToList<ArticleEntity>();
            // Reads the articles and the module settings from the same document, in the layout
            // written by cmdExportToXml_Click.
            System.Collections.Generic.List<GallerySettingsEntity> settings = oldxml.ToList<GallerySettingsEntity>();
            int i = 0;
            try
            {
                // Unlike the Wordpress and NewsArticle imports, no check is made for existing
                // articles here, so importing the same file twice inserts the articles again.
                foreach (ArticleEntity gxe in Entitys)
                {
                    NorteNor_xBlog_Articles ArticleEntity = ieh.XmlToEntity(gxe);
                    ArticleEntity.ID = ArticleEntity.Insert();

                    // Only rows that Insert reports with a positive ID are counted. Categories,
                    // tags and the follow-up ArticleImportEntity step run only for those rows.
                    if (ArticleEntity.ID > 0)
                    {
                        i++;
                        if (!string.IsNullOrEmpty(gxe.Categories))
                        {
                            ieh.ImportCategories(ArticleEntity, gxe.Categories);
                        }

                        if (!string.IsNullOrEmpty(gxe.Tags))
                        {
                            NorteNor_xBlog_Tags.Update(gxe.Tags, this);
                        }

                        ArticleImportEntity aie = new ArticleImportEntity(ArticleEntity, gxe);
                        aie.Execute();


                    }
                }

                // Settings are written after all articles, and only if no article insert threw
                // first. A setting in the file overwrites the module's current value for that
                // name.
                foreach (GallerySettingsEntity set in settings)
                {
                    ieh.UpdateModuleSetting(set.SettingName, set.SettingValue);
                }
            }
            catch (Exception)
            {
                throw;
            }

            ImportRecordCount = i;
            // Succeeds only when at least one article was inserted. For example, a file with 3
            // articles whose inserts all return 0 or less gives a count of 0 and false.
            return i > 0;
        }


        /// <summary>
        /// Hands the whole parse and insert work to BlogReader, with this control as its base
        /// module. The count and result come from the reader, and ErrorMessage stays empty.
        /// </summary>
        public bool ImportFormXml_BlogML(string DataXmlString, out int ImportRecordCount, out string ErrorMessage)
        {
            ErrorMessage = string.Empty;
            ImportRecordCount = 0;

            BlogReader ieh = new BlogReader();
            ieh.BaseModule = this;
            ieh.XmlData = DataXmlString;
            bool result = ieh.Import();
            ImportRecordCount = ieh.ImportRecordCount;
            return result;

        }
        /// <summary>
        /// 得到Wordpress XML 中的文章
        /// </summary>
        /// <param name="DataXmlString">原wordpress XML 数据</param>
        /// <returns>是否导入成功</returns>
        public bool ImportFormXml_Wordpress(string DataXmlString, out int ImportRecordCount, out string ErrorMessage)
        {
            ErrorMessage = string.Empty;
            ImportRecordCount = 0;

            //start process
            XDocument xdoc = XDocument.Parse(Common.ReplaceLowOrderASCIICharacters(DataXmlString));
            XNamespace ns_excerpt = XNamespace.Get("http://wordpress.org/export/1.2/excerpt/");
            XNamespace ns_content = XNamespace.Get("http://purl.org/rss/1.0/modules/content/");
            XNamespace ns_wfw = XNamespace.Get("http://wellformedweb.org/CommentAPI/");
            XNamespace ns_dc = XNamespace.Get("http://purl.org/dc/elements/1.1/");
            XNamespace ns_wp = XNamespace.Get("http://wordpress.org/export/1.2/");


            // 从wordpress.category中读取分类
            var w_categories =
                                (from p in xdoc.Descendants(ns_wp + "category")
                                select
                                new
                                {
                                    term_id = GetElement(p, ns_wp + "term_id", ""),
                                    category_nicename = GetElement(p, ns_wp + "category_nicename", ""),
                                    category_parent = GetElement(p, ns_wp + "category_parent", ""),
                                    cat_name = GetElement(p, ns_wp + "cat_name", "")
                                }).ToList();
            //创建term_id和所生成的分类ID的hash表
            System.Collections.Generic.Dictionary<string, int> nicename_id = new System.Collections.Generic.Dictionary<string, int>();
            // First pass: creates or reuses only the top-level categories, those with an empty
            // category_parent, so that child categories in the second pass can find their parent's
            // ID in nicename_id.
            foreach (var wpcategory in w_categories)
            {
                //只生成一级分类
                if (string.IsNullOrEmpty(wpcategory.category_parent))
                {
                    int count = 0;
                    QueryParam qp = new QueryParam();
                    qp.Where.Add(new SearchParam("ModuleId", ModuleId, SearchType.Equal));
                    qp.Where.Add(new SearchParam("Name", wpcategory.cat_name, SearchType.Equal));
                    // Reuses an existing category of the same name in this module; otherwise the
                    // insert result becomes the mapped ID.
                    NorteNor_xBlog_Categorys category = NorteNor_xBlog_Categorys.FindItem(qp, out count);
                    if (category == null || !(category.ID > 0))
                    {
                        NorteNor_xBlog_Categorys newcategory = new NorteNor_xBlog_Categorys()
                        {
                            Name = wpcategory.cat_name,
                            ContentText = wpcategory.category_nicename,
                            PortalId = PortalId,
                            ModuleId = ModuleId,
                            LastIP = WebHelper.UserHost,
                            LastTime = xUserTime.UtcTime(),
                            LastUser = UserId
                        };
                        // The map is keyed by term_id, and Dictionary.Add throws ArgumentException
                        // if two categories in the file share a term_id.
                        nicename_id.Add(wpcategory.term_id, newcategory.Insert());
                    }
                    else
                    {
                        nicename_id.Add(wpcategory.term_id, category.ID);
                    }
                }
            }
            //start 获取二级分类
            foreach (var wpcategory in w_categories)
            {
                if (!string.IsNullOrEmpty(wpcategory.category_parent))
                {
                    int parentid = 0;
                    // The parent is found by matching the child's category_parent against another
                    // category's nicename. The parent's term_id must already be in nicename_id,
                    // which holds for top-level parents added in the first pass. If no category
                    // has that nicename, parentid stays 0.
                    if (w_categories.Exists(m => m.category_nicename == wpcategory.category_parent))
                    {
                        parentid = nicename_id[w_categories.Find(m => m.category_nicename == wpcategory.category_parent).term_id];
                    }

                    int count = 0;
                    QueryParam qp = new QueryParam();
                    qp.Where.Add(new SearchParam("ModuleId", ModuleId, SearchType.Equal));
                    qp.Where.Add(new SearchParam("Name", wpcategory.cat_name, SearchType.Equal));
                    // The extra ParentID > 0 condition stops a top-level category with the same
                    // name from being reused as a child. Any existing child category of that name
                    // is reused, whatever its parent is.
                    qp.Where.Add(new SearchParam("ParentID", 0, SearchType.Gt));
                    NorteNor_xBlog_Categorys category = NorteNor_xBlog_Categorys.FindItem(qp, out count);
                    if (category == null || !(category.ID > 0))
                    {
                        NorteNor_xBlog_Categorys newcategory = new NorteNor_xBlog_Categorys()
                        {
                            Name = wpcategory.cat_name,
                            ContentText = wpcategory.category_nicename,
                            ParentID = parentid,
                            PortalId = PortalId,
                            ModuleId = ModuleId,
                            LastIP = WebHelper.UserHost,
                            LastTime = xUserTime.UtcTime(),
                            LastUser = UserId
                        };
                        nicename_id.Add(wpcategory.term_id, newcategory.Insert());
                    }
                    else
                    {
                        nicename_id.Add(wpcategory.term_id, category.ID);
                    }
                }
            }
            //end 获取二级分类

            //创建wordpress文章的beans
            var w_articles =
                                (from p in xdoc.Descendants("item")
                                where GetElement(p, ns_wp + "post_type", "") == "post"//对于post文章
                                select
                                new
                                {
                                    title = p.Element("title").Value,
                                    link = p.Element("link").Value,
                                    creator = GetElement(p, ns_dc + "creator", ""),
                                    guid = p.Element("guid").Value,
                                    description = p.Element("description").Value,
                                    content = GetElement(p, ns_content + "encoded", ""),
                                    excerpt = GetElement(p, ns_excerpt + "encoded", ""),
                                    post_id = GetElement(p, ns_wp + "post_id", ""),
                                    post_date = GetElement(p, ns_wp + "post_date", ""),
                                    post_date_gmt = GetElement(p, ns_wp + "post_date_gmt", ""),
                                    comment_status = GetElement(p, ns_wp + "comment_status", ""),
                                    ping_status = GetElement(p, ns_wp + "ping_status", ""),
                                    post_name = GetElement(p, ns_wp + "post_name", ""),
                                    status = GetElement(p, ns_wp + "status", ""),
                                    post_parent = GetElement(p, ns_wp + "post_parent", ""),
                                    menu_order = GetElement(p, ns_wp + "menu_order", ""),
                                    post_type = GetElement(p, ns_wp + "post_type", ""),
                                    post_password = GetElement(p, ns_wp + "post_password", ""),
                                    is_sticky = GetElement(p, ns_wp + "is_sticky", ""),
                                    category = GetElements(p, "category", "category"),
                                    tag = GetElements(p, "category", "post_tag"),
                                    PubDate = DateTime.Parse(GetElement(p, ns_wp + "post_date", ""))
                                }).ToList();

            foreach (var article in w_articles)
            {
                NorteNor_xBlog_Articles NewArticle = new NorteNor_xBlog_Articles()
                {
                    Title = article.title,
                    Source = article.link,
                    Summary = article.excerpt,
                    ContentText = article.content,
                    PublishTime = article.PubDate,
                    Tags = article.tag,
                    Status = (int)EnumArticleStatus.Normal,
                    ModuleId = ModuleId,
                    PortalId = PortalId,
                    CreateUser = this.FindUserIdByName(article.creator),
                    LastIP = WebHelper.UserHost,
                    LastUser = UserId
                };

                QueryParam qp = new QueryParam();
                qp.Where.Add(new SearchParam("ModuleId", ModuleId, SearchType.Equal));
                // The post link is stored as Source and serves as the duplicate key within the
                // module. Re-importing a file with 3 posts, 1 of them already present, inserts 2
                // and returns a count of 2.
                qp.Where.Add(new SearchParam("Source", NewArticle.Source, SearchType.Equal));
                if (NorteNor_xBlog_Articles.FindCount(qp) == 0)
                {
                    NewArticle.ID = NewArticle.Insert();
                    if (NewArticle.ID > 0)
                    {
                        ImportRecordCount++;
                        //生成Article和分类的映射表
                        System.Collections.Generic.List<string> arraylist = WebHelper.GetList(article.category, ",");
                        foreach (string ArticleCategory in arraylist)//对应于单篇文章的categorys
                        {
                            if (!string.IsNullOrEmpty(ArticleCategory))
                            {
                                if (w_categories.Exists(r => r.cat_name == ArticleCategory))//该文章的category，w_category中是否存在
                                {
                                    int cateid = nicename_id[w_categories.Find(r => r.cat_name == ArticleCategory).term_id];
                                    //生成映射表
                                    if (NorteNor_xBlog_Category_Relationships.FindCount(new string[] { "CategoryID", "ArticleID" }, new object[] { cateid, NewArticle.ID }) == 0)
                                    {
                                        NorteNor_xBlog_Category_Relationships NewRelationShip = new NorteNor_xBlog_Category_Relationships()
                                        {
                                            ArticleID = NewArticle.ID,
                                            CategoryID = cateid
                                        };
                                        NewRelationShip.Insert();
                                    }
                                }
                            }
                        }
                    }
                }
            }

            if (ImportRecordCount > 0) return true;
            return false;
        }

        /// <summary>
        /// 到RSS 标准格式,或者最新版的DNN格式 或者是dasBlog XML格式
        /// </summary>
        /// <param name="DataXmlString"></param>
        /// <returns></returns>
        public bool ImportFormXml_RSS20(string DataXmlString, out int ImportRecordCount, out string ErrorMessage)
        {
            ErrorMessage = string.Empty;
            ImportRecordCount = 0;
            XDocument xdoc = XDocument.Parse(Common.ReplaceLowOrderASCIICharacters(DataXmlString));

            if (ImportRecordCount > 0) return true;
            return false;
        }

        /// <summary>
        /// Same behaviour as ImportFormXml_RSS20: it parses the text, returns false and reports a
        /// count of 0.
        /// </summary>
        public bool ImportFormXml_Atom10(string DataXmlString, out int ImportRecordCount, out string ErrorMessage)
        {
            ErrorMessage = string.Empty;
            ImportRecordCount = 0;
            XDocument xdoc = XDocument.Parse(Common.ReplaceLowOrderASCIICharacters(DataXmlString));

            if (ImportRecordCount > 0) return true;
            return false;
        }

        /// <summary>
        /// 从 NewsArticle 导出的数据 （不限DNN皮肤）
        /// </summary>
        /// <param name="DataXmlString"></param>
        /// <returns></returns>
        public bool ImportFormXml_NewsArticle_AllDNNSkins(string DataXmlString, out int ImportRecordCount, out string ErrorMessage)
        {
            ErrorMessage = string.Empty;
            ImportRecordCount = 0;
            XDocument xdoc = XDocument.Parse(Common.ReplaceLowOrderASCIICharacters(DataXmlString));

            ImportExportHelper ieh = new ImportExportHelper();
            ieh.ModuleID = ModuleId;
            ieh.UserId = UserId;

            //创建NewsArticle文章的beans
            var w_articles =
                                (from p in xdoc.Descendants("Article")
                                select
                                new
                                {
                                    Title = p.Element("Title").Value,
                                    Summary = System.Web.HttpUtility.HtmlDecode(p.Element("Summary").Value),
                                    NumberOfViews = Convert.ToInt32(p.Element("NumberOfViews").Value),
                                    StartDate = Convert.ToDateTime(p.Element("StartDate").Value),
                                    EndDate = p.Element("EndDate").Value,
                                    ImageUrl = p.Element("ImageUrl").Value,
                                    IsFeatured = p.Element("IsFeatured").Value,
                                    IsDraft = p.Element("IsDraft").Value,
                                    URL = p.Element("URL").Value,
                                    Author = p.Element("Author").Value,
                                    PageText = System.Web.HttpUtility.HtmlDecode(p.Element("Pages").Element("Page").Element("PageText").Value),
                                    categorys = GetElements(p.Element("Categories"), "Category")
                                }).ToList();

            foreach (var article in w_articles)
            {
                NorteNor_xBlog_Articles NewArticle = new NorteNor_xBlog_Articles()
                {
                    Title = article.Title,
                    Source = article.URL,
                    Summary = article.Summary,
                    ContentText = article.PageText,
                    PublishTime = article.StartDate,
                    ViewCount = article.NumberOfViews,
                    Status = (int)EnumArticleStatus.Normal,
                    ModuleId = ModuleId,
                    PortalId = PortalId,
                    CreateUser = this.FindUserIdByName(article.Author),
                    LastIP = WebHelper.UserHost,
                    LastUser = UserId
                };

                QueryParam qp = new QueryParam();
                qp.Where.Add(new SearchParam("ModuleId", ModuleId, SearchType.Equal));
                // As in the Wordpress import, the article URL is the Source used to skip articles
                // that already exist in this module.
                qp.Where.Add(new SearchParam("Source", NewArticle.Source, SearchType.Equal));
                if (NorteNor_xBlog_Articles.FindCount(qp) == 0)
                {
                    NewArticle.ID = NewArticle.Insert();
                    if (NewArticle.ID > 0)
                    {
                        ImportRecordCount++;
                        // Category import runs only when the joined string is non-empty, that is,
                        // when the article has at least one Category element.
                        if (article.categorys.ToString() != "")
                        {
                            ieh.ImportCategories(NewArticle, article.categorys.ToString());
                        }
                    }
                }
            }

            if (ImportRecordCount > 0) return true;
            return false;
        }

        /// <summary>
        /// Returns the value of the first child element with the given name, or DefaultValue when
        /// there is none. An element that is present but empty returns "" rather than the default.
        /// </summary>
        public string GetElement(XElement xe, XName Name, string DefaultValue)
        {
            return xe.Element(Name) != null ? xe.Element(Name).Value : DefaultValue;
        }



        /// <summary>
        /// 获取属性所对应的值
        /// </summary>
        /// <param name="xe">XElement</param>
        /// <param name="ElementName">要查找的节点</param>
        /// <param name="AttributeName">节点属性</param>
        /// <returns></returns>
        public string GetElements(XElement xe, string ElementName, string AttributeName)
        {
            StringBuilder sb = new StringBuilder();
            System.Collections.Generic.IEnumerable<XElement> queryElement = xe.Elements(ElementName);
            foreach (var q in queryElement)//对应于value
            {
                //当某item存在名为TagName，属性为AttributeName，则读取另out，其他同理
                if (q.Attribute("domain") != null && q.Attribute("domain").Value == AttributeName)
                {
                    //分类和标签用“,”分开
                    sb.AppendFormat("{0},", q.Value);
                }
            }
            // Trim removes the trailing comma left by the loop, and also any comma at the start or
            // end of the joined text. "A,B," becomes "A,B", and no matches give "".
            return sb.ToString().Trim(',');//去掉最后一个逗点
        }


        //读取所有出现的元素，合并为一个字符串返回
        public string GetElements(XElement xe, string ElementName)
        {
            StringBuilder sb = new StringBuilder();
            System.Collections.Generic.IEnumerable<XElement> queryElement = xe.Elements(ElementName);
            foreach (var q in queryElement)//对应于value
            {
                sb.AppendFormat("{0};/", q.Value);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Resolves an imported author name to a portal user ID. It falls back to the importing
        /// user's ID when the name is null or empty, no user is found, or the found user's ID is
        /// not positive.
        /// </summary>
        public int FindUserIdByName(string UserName)
        {
            int userid = UserId;
            if (!string.IsNullOrEmpty(UserName))
            {
                UserInfo user = UserController.GetUserByName(PortalId, UserName);
                if (user != null && user.UserID > 0)
                {
                    userid = user.UserID;
                }
            }
            return userid;
        }

        #endregion
    }
}
