// Stand-in for the BlogML library: an object model of the BlogML 2.x XML format
// (http://www.blogml.com/2006/09/BlogML) that reads and writes it through XmlSerializer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Serialization;

namespace BlogML
{
    public enum ContentTypes
    {
        [XmlEnum("text")] Text,
        [XmlEnum("html")] Html,
        [XmlEnum("xhtml")] Xhtml,
        [XmlEnum("base64")] Base64
    }

    public enum BlogPostTypes
    {
        [XmlEnum("normal")] Normal,
        [XmlEnum("article")] Article
    }
}

namespace BlogML.Xml
{
    [XmlRoot("blog", Namespace = BlogMLSerializer.Namespace)]
    public class BlogMLBlog
    {
        [XmlAttribute("root-url")] public string RootUrl { get; set; }
        [XmlAttribute("date-created")] public DateTime DateCreated { get; set; }
        [XmlElement("title")] public string Title { get; set; }
        [XmlElement("sub-title")] public string SubTitle { get; set; }
        [XmlArray("extended-properties"), XmlArrayItem("property")] public List<BlogMLProperty> ExtendedProperties { get; set; } = new List<BlogMLProperty>();
        [XmlArray("categories"), XmlArrayItem("category")] public List<BlogMLCategory> Categories { get; set; } = new List<BlogMLCategory>();
        [XmlArray("posts"), XmlArrayItem("post")] public List<BlogMLPost> Posts { get; set; } = new List<BlogMLPost>();
        [XmlArray("authors"), XmlArrayItem("author")] public List<BlogMLAuthor> Authors { get; set; } = new List<BlogMLAuthor>();
    }

    public class BlogMLProperty
    {
        [XmlAttribute("name")] public string Name { get; set; }
        [XmlAttribute("value")] public string Value { get; set; }
    }

    public abstract class BlogMLNode
    {
        [XmlAttribute("id")] public string ID { get; set; }
        [XmlAttribute("date-created")] public DateTime DateCreated { get; set; }
        [XmlAttribute("date-modified")] public DateTime DateModified { get; set; }
        [XmlAttribute("approved")] public bool Approved { get; set; }
        [XmlElement("title")] public string Title { get; set; }
    }

    public class BlogMLCategory : BlogMLNode
    {
        [XmlAttribute("parentref")] public string ParentRef { get; set; }
        [XmlAttribute("description")] public string Description { get; set; }
    }

    public class BlogMLAuthor : BlogMLNode
    {
        [XmlAttribute("email")] public string Email { get; set; }
        [XmlAttribute("displayname")] public string DisplayName { get; set; }
    }

    public class BlogMLPost : BlogMLNode
    {
        [XmlAttribute("post-url")] public string PostUrl { get; set; }
        [XmlAttribute("type")] public BlogPostTypes PostType { get; set; }
        [XmlAttribute("hasexcerpt")] public bool HasExcerpt { get; set; }
        [XmlAttribute("views")] public uint Views { get; set; }
        [XmlAttribute("is-published")] public bool IsPublished { get; set; }
        [XmlElement("content")] public BlogMLContent Content { get; set; } = new BlogMLContent();
        [XmlElement("post-name")] public string PostName { get; set; }
        [XmlElement("excerpt")] public BlogMLContent Excerpt { get; set; } = new BlogMLContent();
        [XmlArray("authors"), XmlArrayItem("author")] public List<BlogMLAuthorReference> Authors { get; set; } = new List<BlogMLAuthorReference>();
        [XmlArray("categories"), XmlArrayItem("category")] public List<BlogMLCategoryReference> Categories { get; set; } = new List<BlogMLCategoryReference>();
        [XmlArray("tags"), XmlArrayItem("tag")] public List<BlogMLTagReference> Tags { get; set; } = new List<BlogMLTagReference>();
        [XmlArray("comments"), XmlArrayItem("comment")] public List<BlogMLComment> Comments { get; set; } = new List<BlogMLComment>();
    }

    public class BlogMLComment : BlogMLNode
    {
        [XmlAttribute("user-name")] public string UserName { get; set; }
        [XmlAttribute("user-email")] public string UserEMail { get; set; }
        [XmlAttribute("user-url")] public string UserUrl { get; set; }
        [XmlAttribute("user-ip")] public string UserIp { get; set; }
        [XmlElement("content")] public BlogMLContent Content { get; set; } = new BlogMLContent();
    }

    public class BlogMLContent
    {
        [XmlAttribute("type")] public BlogML.ContentTypes ContentType { get; set; }
        [XmlText] public string Text { get; set; } = string.Empty;

        /// <summary>
        /// The text as it reads: base64 decoded (UTF-8), html/xhtml HTML-decoded, plain text as is.
        /// </summary>
        [XmlIgnore]
        public string UncodedText
        {
            get
            {
                switch (ContentType)
                {
                    case BlogML.ContentTypes.Base64: return Encoding.UTF8.GetString(Convert.FromBase64String(Text));
                    case BlogML.ContentTypes.Text: return Text;
                    default: return WebUtility.HtmlDecode(Text);
                }
            }
        }
    }

    public class BlogMLAuthorReference
    {
        [XmlAttribute("ref")] public string Ref { get; set; }
    }

    public class BlogMLCategoryReference
    {
        [XmlAttribute("ref")] public string Ref { get; set; }
    }

    public class BlogMLTagReference
    {
        [XmlAttribute("ref")] public string Ref { get; set; }
    }

    public static class BlogMLSerializer
    {
        public const string Namespace = "http://www.blogml.com/2006/09/BlogML";
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(BlogMLBlog), Namespace);

        public static BlogMLBlog Deserialize(TextReader reader) { return (BlogMLBlog)Serializer.Deserialize(reader); }
        public static void Serialize(TextWriter writer, BlogMLBlog blog) { Serializer.Serialize(writer, blog); }
    }
}
