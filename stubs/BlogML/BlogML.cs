// Stand-in for the BlogML library: an object model of the BlogML 2.x XML format
// (http://www.blogml.com/2006/09/BlogML) that reads it through XmlSerializer.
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
}

namespace BlogML.Xml
{
    [XmlRoot("blog", Namespace = BlogMLSerializer.Namespace)]
    public class BlogMLBlog
    {
        [XmlArray("categories"), XmlArrayItem("category")] public List<BlogMLCategory> Categories { get; set; } = new List<BlogMLCategory>();
        [XmlArray("posts"), XmlArrayItem("post")] public List<BlogMLPost> Posts { get; set; } = new List<BlogMLPost>();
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
        [XmlAttribute("description")] public string Description { get; set; }
    }

    public class BlogMLPost : BlogMLNode
    {
        [XmlAttribute("post-url")] public string PostUrl { get; set; }
        [XmlAttribute("views")] public uint Views { get; set; }
        [XmlElement("content")] public BlogMLContent Content { get; set; } = new BlogMLContent();
        [XmlElement("excerpt")] public BlogMLContent Excerpt { get; set; } = new BlogMLContent();
        [XmlArray("authors"), XmlArrayItem("author")] public List<BlogMLAuthorReference> Authors { get; set; } = new List<BlogMLAuthorReference>();
        [XmlArray("categories"), XmlArrayItem("category")] public List<BlogMLCategoryReference> Categories { get; set; } = new List<BlogMLCategoryReference>();
        [XmlArray("tags"), XmlArrayItem("tag")] public List<BlogMLTagReference> Tags { get; set; } = new List<BlogMLTagReference>();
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
    }
}
