/*
 * XML-RPC for the MetaWeblog / Blogger API: XMLRPCRequest reads the method call of a request,
 * XMLRPCResponse writes the answer of that method (or a fault); the MWA* structs carry the values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Xml;

namespace NorteNor.Modules.xBlog
{
    public struct MWAPost
    {
        public string postID;
        public DateTime postDate;
        public string title;
        public string description;
        public string link;
        public string excerpt;
        public string commentPolicy;
        public bool publish;
        public List<string> categories;
        public List<string> tags;
        public string author;
    }

    public struct MWAPage { }

    public struct MWAAuthor { }

    public struct MWABlogInfo
    {
        public string blogID;
        public string blogName;
        public string url;
    }

    public struct MWACategory
    {
        public string title;
        public string description;
        public string htmlUrl;
        public string rssUrl;
    }

    public struct MWAMediaObject
    {
        public string name;
        public string type;
        public byte[] bits;
    }

    public struct MWAMediaInfo
    {
        public string url;
    }

    public struct MWAFault
    {
        public string faultCode;
        public string faultString;
    }

    public class XMLRPCRequest
    {
        public XMLRPCRequest(HttpContext context)
        {
            XmlDocument doc = new XmlDocument();
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                doc.LoadXml(reader.ReadToEnd());
            }
            Load(doc);
        }

        public string MethodName { get; private set; }
        public string AppKey { get; private set; }
        public string BlogID { get; private set; }
        public string PostID { get; private set; }
        public string UserName { get; private set; }
        public string Password { get; private set; }
        public MWAPost Post { get; private set; }
        public bool Publish { get; private set; }
        public MWAMediaObject MediaObject { get; private set; }
        public int NumberOfPosts { get; private set; }

        private void Load(XmlDocument doc)
        {
            MethodName = doc.SelectSingleNode("/methodCall/methodName").InnerText.Trim();
            List<object> p = doc.SelectNodes("/methodCall/params/param/value").Cast<XmlNode>().Select(ReadValue).ToList();
            Func<int, string> s = i => i < p.Count ? Convert.ToString(p[i], CultureInfo.InvariantCulture) : string.Empty;
            switch (MethodName)
            {
                case "blogger.getUsersBlogs":
                case "metaWeblog.getUsersBlogs":
                    AppKey = s(0); UserName = s(1); Password = s(2);
                    break;
                case "blogger.deletePost":
                    AppKey = s(0); PostID = s(1); UserName = s(2); Password = s(3);
                    Publish = p.Count > 4 && Convert.ToBoolean(p[4]);
                    break;
                case "metaWeblog.editPost":
                case "metaWeblog.getPost":
                    PostID = s(0); UserName = s(1); Password = s(2);
                    break;
                default:
                    BlogID = s(0); UserName = s(1); Password = s(2);
                    break;
            }
            var st = p.Count > 3 ? p[3] as Dictionary<string, object> : null;
            if (MethodName == "metaWeblog.newPost" || MethodName == "metaWeblog.editPost")
            {
                Post = ToPost(st ?? new Dictionary<string, object>());
                Publish = p.Count > 4 && Convert.ToBoolean(p[4]);
            }
            else if (MethodName == "metaWeblog.newMediaObject" && st != null)
            {
                MediaObject = new MWAMediaObject { name = Get(st, "name") as string, type = Get(st, "type") as string, bits = Get(st, "bits") as byte[] };
            }
            else if (MethodName == "metaWeblog.getRecentPosts")
            {
                NumberOfPosts = p.Count > 3 ? Convert.ToInt32(p[3]) : 0;
            }
        }

        private static object Get(Dictionary<string, object> st, string name)
        {
            object v;
            return st.TryGetValue(name, out v) ? v : null;
        }

        private static MWAPost ToPost(Dictionary<string, object> st)
        {
            var post = new MWAPost
            {
                postID = Convert.ToString(Get(st, "postid")),
                title = Get(st, "title") as string,
                description = Get(st, "description") as string,
                link = Get(st, "link") as string,
                excerpt = Get(st, "mt_excerpt") as string,
                commentPolicy = Convert.ToString(Get(st, "mt_allow_comments")),
                author = (Get(st, "wp_author_display_name") ?? Get(st, "author")) as string,
                categories = (Get(st, "categories") as List<object> ?? new List<object>()).Select(c => Convert.ToString(c)).ToList(),
                tags = WebHelper.GetList(Get(st, "mt_keywords") as string).Select(t => t.Trim()).ToList()
            };
            if (Get(st, "dateCreated") is DateTime) post.postDate = (DateTime)Get(st, "dateCreated");
            return post;
        }

        /// <summary>
        /// string, int, bool, double, DateTime, byte[], List&lt;object&gt; (array) or Dictionary (struct)
        /// </summary>
        private static object ReadValue(XmlNode value)
        {
            XmlElement e = value.ChildNodes.OfType<XmlElement>().FirstOrDefault();
            if (e == null) return value.InnerText;
            string text = e.InnerText;
            switch (e.Name)
            {
                case "i4":
                case "int": return int.Parse(text.Trim(), CultureInfo.InvariantCulture);
                case "boolean": return text.Trim() == "1" || text.Trim().ToLower() == "true";
                case "double": return double.Parse(text.Trim(), CultureInfo.InvariantCulture);
                case "dateTime.iso8601":
                    return DateTime.ParseExact(text.Trim(), new[] { "yyyyMMdd'T'HH':'mm':'ss", "yyyyMMdd'T'HH':'mm':'ss'Z'", "yyyy-MM-dd'T'HH':'mm':'ss", "yyyy-MM-dd'T'HH':'mm':'ssZ" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
                case "base64": return Convert.FromBase64String(text.Trim());
                case "array": return e.SelectNodes("data/value").Cast<XmlNode>().Select(ReadValue).ToList();
                case "struct":
                    var st = new Dictionary<string, object>();
                    foreach (XmlNode m in e.SelectNodes("member"))
                        st[m["name"].InnerText.Trim()] = ReadValue(m["value"]);
                    return st;
                default: return text;
            }
        }
    }

    public class XMLRPCResponse
    {
        private readonly string _MethodName;

        public XMLRPCResponse(string methodName)
        {
            _MethodName = methodName;
        }

        public string PostID { get; set; }
        public bool Completed { get; set; }
        public MWAPost Post { get; set; }
        public List<MWAPost> Posts { get; set; }
        public List<MWACategory> Categories { get; set; }
        public List<MWABlogInfo> Blogs { get; set; }
        public MWAMediaInfo MediaInfo { get; set; }
        public List<string> Keywords { get; set; }
        public MWAFault Fault { get; set; }

        public void Response(HttpContext context)
        {
            context.Response.ContentType = "text/xml";
            context.Response.Write(ToXml());
        }

        private string ToXml()
        {
            var ms = new MemoryStream();
            using (XmlWriter w = XmlWriter.Create(ms, new XmlWriterSettings { OmitXmlDeclaration = false, Encoding = new UTF8Encoding(false) }))
            {
                w.WriteStartElement("methodResponse");
                if (_MethodName == "fault")
                {
                    w.WriteStartElement("fault");
                    int code;
                    WriteValue(w, new Dictionary<string, object> { { "faultCode", int.TryParse(Fault.faultCode, out code) ? (object)code : Fault.faultCode }, { "faultString", Fault.faultString } });
                    w.WriteEndElement();
                }
                else
                {
                    w.WriteStartElement("params");
                    w.WriteStartElement("param");
                    WriteValue(w, Result());
                    w.WriteEndElement();
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            }
            return Encoding.UTF8.GetString(ms.ToArray());
        }

        private object Result()
        {
            switch (_MethodName)
            {
                case "metaWeblog.newPost": return PostID;
                case "metaWeblog.editPost":
                case "blogger.deletePost": return Completed;
                case "metaWeblog.getPost": return ToStruct(Post);
                case "metaWeblog.getRecentPosts": return (Posts ?? new List<MWAPost>()).Select(ToStruct).ToList<object>();
                case "metaWeblog.newMediaObject": return new Dictionary<string, object> { { "url", MediaInfo.url } };
                case "metaWeblog.getCategories":
                    return (Categories ?? new List<MWACategory>()).Select(c => (object)new Dictionary<string, object> {
                        { "description", c.description }, { "htmlUrl", c.htmlUrl }, { "rssUrl", c.rssUrl }, { "title", c.title }, { "categoryid", c.title } }).ToList();
                case "blogger.getUsersBlogs":
                case "metaWeblog.getUsersBlogs":
                    return (Blogs ?? new List<MWABlogInfo>()).Select(b => (object)new Dictionary<string, object> {
                        { "blogid", b.blogID }, { "blogName", b.blogName }, { "url", b.url } }).ToList();
                case "wp.getTags":
                case "blogger.getTags":
                    return (Keywords ?? new List<string>()).Select(k => (object)new Dictionary<string, object> { { "name", k } }).ToList();
                default: return string.Empty;
            }
        }

        private static object ToStruct(MWAPost p)
        {
            return new Dictionary<string, object> {
                { "postid", p.postID }, { "dateCreated", p.postDate }, { "title", p.title }, { "description", p.description },
                { "link", p.link }, { "permaLink", p.link }, { "mt_excerpt", p.excerpt }, { "mt_allow_comments", p.commentPolicy },
                { "publish", p.publish }, { "categories", (p.categories ?? new List<string>()).ToList<object>() },
                { "mt_keywords", string.Join(",", p.tags ?? new List<string>()) }, { "wp_author_display_name", p.author } };
        }

        private static void WriteValue(XmlWriter w, object v)
        {
            w.WriteStartElement("value");
            if (v is int) w.WriteElementString("i4", v.ToString());
            else if (v is bool) w.WriteElementString("boolean", (bool)v ? "1" : "0");
            else if (v is DateTime) w.WriteElementString("dateTime.iso8601", ((DateTime)v).ToString("yyyyMMdd'T'HH':'mm':'ss", CultureInfo.InvariantCulture));
            else if (v is Dictionary<string, object>)
            {
                w.WriteStartElement("struct");
                foreach (var m in (Dictionary<string, object>)v)
                {
                    w.WriteStartElement("member");
                    w.WriteElementString("name", m.Key);
                    WriteValue(w, m.Value);
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            }
            else if (v is List<object>)
            {
                w.WriteStartElement("array");
                w.WriteStartElement("data");
                foreach (object item in (List<object>)v) WriteValue(w, item);
                w.WriteEndElement();
                w.WriteEndElement();
            }
            else w.WriteElementString("string", Convert.ToString(v) ?? "");
            w.WriteEndElement();
        }
    }
}
