/*
 * Streams the current module's blog to the response as a BlogML XML download, building the
 * document in one forward pass over an XmlWriter. Page_Init sets the download headers and calls
 * WriteXml. WriteXml opens the root blog element and then calls the Add writers in a fixed order:
 * title, sub-title, extended properties, categories, posts, authors. AddPosts writes each post
 * through the per-post helpers, and AddPostAuthor collects every distinct author it meets into the
 * shared Authors list. AddAuthors only reads that list, so it gives a complete result only when it
 * is called after AddPosts.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using DotNetNuke.Common.Utilities;
using System.Web;
using DotNetNuke.Entities.Users;

namespace NorteNor.Modules.xBlog
{
    /// <summary>
    /// Blog的页面类
    /// </summary>
    public class Resource_BlogML : BasePage
    {
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void Page_Init(object sender, EventArgs e)
        {
            // The export is produced only on the first request; a postback writes nothing from
            // here.
            if (!IsPostBack)
            {
                // Headers are set before WriteXml starts writing to the output stream, and the
                // attachment disposition makes the browser save the response as BlogML.xml instead
                // of showing it.
                Response.ContentType = "text/xml";
                Response.AppendHeader("Content-Disposition", "attachment; filename=BlogML.xml");
                WriteXml(HttpContext.Current);
            }
        }

        /// <summary>
        /// Holds the authors referenced by exported posts; AddPostAuthor fills it while posts are
        /// written and AddAuthors reads it at the end.
        /// </summary>
        public List<UserInfo> Authors
        {
            get { return _Authors; }
            set { _Authors = value; }
        }

        /// <summary>
        /// Starts empty for each page instance, so it only ever holds users met during this export.
        /// </summary>
        private List<UserInfo> _Authors = new List<UserInfo>();

        private void AddAuthors(XmlWriter writer)
        {
            writer.WriteStartElement("authors");
            // Each user appears once here, because AddPostAuthor checks the list before adding to
            // it.
            foreach (UserInfo user in Authors)
            {
                writer.WriteStartElement("author");
                writer.WriteAttributeString("id", user.UserID.ToString());
                writer.WriteAttributeString("date-created", user.CreatedOnDate.ToString("yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                writer.WriteAttributeString("date-modified", user.LastModifiedOnDate.ToString("yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                writer.WriteAttributeString("approved", user.Membership.Approved ? "true" : "false");
                writer.WriteAttributeString("email", user.Email);
                writer.WriteAttributeString("displayname", user.DisplayName);
                writer.WriteStartElement("title");
                writer.WriteAttributeString("type", "text");
                // The username goes into the title element as CDATA, while the display name and
                // email are attributes.
                writer.WriteCData(user.Username);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        private void AddCategories(XmlWriter writer)
        {
            writer.WriteStartElement("categories");
            // Every category of this module is exported, whether or not a post uses it; the
            // category refs written per post point at these ids.
            List<NorteNor_xBlog_Categorys> categories = NorteNor_xBlog_Categorys.FindAllByModuleID(ModuleId, -1);
            foreach (NorteNor_xBlog_Categorys item in categories)
            {
                writer.WriteStartElement("category");
                writer.WriteAttributeString("id", item.ID.ToString());
                writer.WriteAttributeString("date-created", item.LastTime.ToString("yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                writer.WriteAttributeString("date-modified", item.LastTime.ToString("yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                writer.WriteAttributeString("approved", "true");
                // parentref carries ParentID as a plain number, so the hierarchy is kept as id
                // references between category elements.
                writer.WriteAttributeString("parentref", item.ParentID.ToString());
                // The description attribute is left out entirely when the text is null or empty.
                if (!string.IsNullOrEmpty(item.ContentText))
                {
                    writer.WriteAttributeString("description", item.ContentText);
                }
                writer.WriteStartElement("title");
                writer.WriteAttributeString("type", "text");
                writer.WriteCData(item.Name);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes two fixed properties; nothing here depends on the module's settings.
        /// </summary>
        private void AddExtendedProperties(XmlWriter writer)
        {
            writer.WriteStartElement("extended-properties");
            writer.WriteStartElement("property");
            writer.WriteAttributeString("name", "CommentModeration");
            writer.WriteAttributeString("value", "Anonymous");
            writer.WriteEndElement();
            writer.WriteStartElement("property");
            writer.WriteAttributeString("name", "SendTrackback");
            writer.WriteAttributeString("value", "No");
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        private void AddPostAuthor(XmlWriter writer, NorteNor_xBlog_Articles post)
        {
            // A post whose CreateUser is zero or negative gets no authors element at all.
            if (post.CreateUser > 0)
            {
                // The users already collected are searched first, so each author is fetched from
                // the portal at most once per export.
                UserInfo author = Authors.Find(r => r.UserID == post.CreateUser);
                if (author == null || author.UserID <= 0)
                {
                    // The user is not collected yet, so it is looked up by id in the current
                    // portal and added to Authors so that AddAuthors will list it.
                    author = UserController.GetUserById(PortalId, post.CreateUser);
                    if (author != null && author.UserID > 0)
                    {
                        Authors.Add(author);
                    }
                    else
                    {
                        // An id that resolves to no user yields no author reference, so every ref
                        // written points at an author that AddAuthors will output.
                        return;
                    }
                }
                writer.WriteStartElement("authors");
                writer.WriteStartElement("author");
                // Only the id reference is written here; the full author record appears once,
                // under the blog-level authors element.
                writer.WriteAttributeString("ref", post.CreateUser.ToString());
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }

        private void AddPostCategories(XmlWriter writer, NorteNor_xBlog_Articles post)
        {
            QueryParam par = new QueryParam();
            int totalRecords = 0;
            par.Where.Add(new SearchParam("ArticleID", post.ID, SearchType.Equal));
            // Counting first lets a post with no categories skip the categories element instead of
            // writing an empty one.
            int resultCount = Entity<NorteNor_xBlog_Category_Relationships>.FindCount(par);
            if (resultCount <= 0)
            {
                return;
            }
            List<NorteNor_xBlog_Category_Relationships> modelList = Entity<NorteNor_xBlog_Category_Relationships>.FindAll(par, out totalRecords);
            writer.WriteStartElement("categories");
            foreach (NorteNor_xBlog_Category_Relationships model in modelList)
            {
                writer.WriteStartElement("category");
                // Each ref is a CategoryID and matches an id written by AddCategories.
                writer.WriteAttributeString("ref", model.CategoryID.ToString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        private void AddPostContent(XmlWriter writer, NorteNor_xBlog_Articles post)
        {
            writer.WriteStartElement("content");
            writer.WriteAttributeString("type", "text");
            writer.WriteCData(post.ContentText);
            writer.WriteEndElement();
        }

        private void AddPostExcerpt(XmlWriter writer, NorteNor_xBlog_Articles post)
        {
            // A null or empty summary produces no excerpt element.
            if (string.IsNullOrEmpty(post.Summary))
            {
                return;
            }
            writer.WriteStartElement("excerpt");
            writer.WriteAttributeString("type", "text");
            writer.WriteCData(post.Summary);
            writer.WriteEndElement();
        }

        private void AddPostName(XmlWriter writer, NorteNor_xBlog_Articles post)
        {
            writer.WriteStartElement("post-name");
            writer.WriteAttributeString("type", "text");
            writer.WriteCData(post.Title);
            writer.WriteEndElement();
        }

        private void AddPostTags(XmlWriter writer, NorteNor_xBlog_Articles post)
        {
            if (string.IsNullOrEmpty(post.Tags))
            {
                return;
            }
            writer.WriteStartElement("tags");
            // Tags are stored as one string; each entry of the list Common.GetList makes from it
            // becomes a tag whose ref is the tag text itself.
            List<string> tags = Common.GetList(post.Tags);
            foreach (string tag in tags)
            {
                writer.WriteStartElement("tag");
                writer.WriteAttributeString("ref", tag);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        private void AddPostTitle(XmlWriter writer, NorteNor_xBlog_Articles post)
        {
            writer.WriteStartElement("title");
            writer.WriteAttributeString("type", "text");
            writer.WriteCData(post.Title);
            writer.WriteEndElement();
        }

        private void AddPosts(XmlWriter writer)
        {
            writer.WriteStartElement("posts");
            QueryParam pars = new QueryParam();
            // Posts are read in pages of 200, filtered to this module and ordered by PublishTime
            // with OrderType 1.
            pars.PageSize = 200;
            pars.OrderType = 1;
            pars.Orderfld = "PublishTime";
            pars.Where.Add(new SearchParam("ModuleId", ModuleId, SearchType.Equal));
            int postCount = Entity<NorteNor_xBlog_Articles>.FindCount(pars);
            // The export is capped at 3000 posts; the cap takes effect only through the number of
            // pages fetched.
            if (postCount > 3000)
            {
                postCount = 3000;
            }
            // Rounds up. For 450 posts, 450 / 200 gives 2 full pages, plus 1 page for the
            // remaining 50, so 3 pages. The 3000 cap gives exactly 15 pages.
            int pageCount = postCount / pars.PageSize + ((postCount % pars.PageSize) > 0 ? 1 : 0);
            for (int i = 1; i <= pageCount; i++)
            {
                int count = 0;
                // Pages are requested starting at index 1, following the loop counter.
                pars.PageIndex = i;
                List<NorteNor_xBlog_Articles> posts = Entity<NorteNor_xBlog_Articles>.FindAll(pars, out count);
                foreach (NorteNor_xBlog_Articles post in posts)
                {
                    writer.WriteStartElement("post");
                    writer.WriteAttributeString("id", post.ID.ToString());
                    writer.WriteAttributeString("date-created", post.CreateTime.ToString("yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                    writer.WriteAttributeString("date-modified", post.PublishTime.ToString("yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                    writer.WriteAttributeString("approved", "true");
                    // The post-url is built by CommonFriendlyUrls from the post and this page.
                    writer.WriteAttributeString("post-url", CommonFriendlyUrls.ArticleFriendlyUrl(post, this));
                    writer.WriteAttributeString("type", "normal");
                    writer.WriteAttributeString("hasexcerpt", (!string.IsNullOrEmpty(post.Summary)).ToString().ToLowerInvariant());
                    writer.WriteAttributeString("views", post.ViewCount.ToString());
                    // Only Status 1 exports as published and any other status gives false, while
                    // approved is always true.
                    writer.WriteAttributeString("is-published", post.Status == 1 ? "true" : "false");
                    // Child elements are always written in this order: title, content, post-name,
                    // excerpt, author, categories, tags. The optional ones are skipped when empty.
                    AddPostTitle(writer, post);
                    AddPostContent(writer, post);
                    AddPostName(writer, post);
                    AddPostExcerpt(writer, post);
                    AddPostAuthor(writer, post);
                    AddPostCategories(writer, post);
                    AddPostTags(writer, post);
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }

        private void AddSubTitle(XmlWriter writer)
        {
            writer.WriteStartElement("sub-title");
            writer.WriteAttributeString("type", "text");
            // The sub-title comes from the module's title, while AddTitle uses the ModuleName
            // property instead.
            writer.WriteCData(ModuleConfiguration.ModuleTitle);
            writer.WriteEndElement();
        }

        private void AddTitle(XmlWriter writer)
        {
            writer.WriteStartElement("title");
            writer.WriteAttributeString("type", "text");
            writer.WriteCData(ModuleProperty(ModuleConfiguration, "ModuleName"));
            writer.WriteEndElement();
        }

        private void WriteXml(HttpContext context)
        {
            XmlWriterSettings settings = new XmlWriterSettings
            {
                Encoding = System.Text.Encoding.UTF8,
                Indent = true
            };
            // Disposing the writer at the end of the using block flushes the remaining output to
            // the response stream.
            using (XmlWriter writer = XmlWriter.Create(context.Response.OutputStream, settings))
            {
                // A namespace given without a prefix becomes the default namespace of the root,
                // and every child element inherits it.
                writer.WriteStartElement("blog", "http://www.blogml.com/2006/09/BlogML");
                writer.WriteAttributeString("root-url", DotNetNuke.Common.Globals.NavigateURL(TabId));
                // date-created records the time of this export, taken from xUserTime.UtcTime().
                writer.WriteAttributeString("date-created", xUserTime.UtcTime().ToString("yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                // Declares the xs prefix for the XML Schema namespace on the root element.
                writer.WriteAttributeString("xmlns", "xs", null, "http://www.w3.org/2001/XMLSchema");
                AddTitle(writer);
                AddSubTitle(writer);
                AddExtendedProperties(writer);
                AddCategories(writer);
                // AddPosts must run before AddAuthors, because writing the posts is what fills the
                // Authors list.
                AddPosts(writer);
                AddAuthors(writer);
                writer.WriteEndElement();
            }
        }
    }
}
