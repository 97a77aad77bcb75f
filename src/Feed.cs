/*
 * RSS 2.0 output of the blog feed: a Feed holds one Channel of Items and writes itself to the
 * response, with xml-stylesheet instructions for a CSS and/or XSL file when given.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;
using System.Xml;

namespace NorteNor.Modules.xBlog
{
    public class Item
    {
        public string title;
        public string link;
        public string description;
        public string pubDate;
        public string category;
    }

    public class Channel
    {
        public string title;
        public string link;
        public string description;
        public List<Item> Items = new List<Item>();
    }

    public class Feed
    {
        public Channel Channel = new Channel();

        public void FlushRSS(string Stylesheet, string Stylexsl)
        {
            HttpResponse Response = HttpContext.Current.Response;
            Response.ContentType = "text/xml";
            Response.ContentEncoding = Encoding.UTF8;
            Response.Write(ToXml(Stylesheet, Stylexsl));
        }

        public string ToXml(string Stylesheet, string Stylexsl)
        {
            var sw = new StringWriterUtf8();
            using (XmlWriter w = XmlWriter.Create(sw, new XmlWriterSettings { Indent = true }))
            {
                w.WriteStartDocument();
                if (!string.IsNullOrEmpty(Stylesheet) && Stylesheet.EndsWith(".css"))
                    w.WriteProcessingInstruction("xml-stylesheet", string.Format("type=\"text/css\" href=\"{0}\"", Stylesheet));
                if (!string.IsNullOrEmpty(Stylexsl) && (Stylexsl.EndsWith(".xsl") || Stylexsl.EndsWith(".xslt")))
                    w.WriteProcessingInstruction("xml-stylesheet", string.Format("type=\"text/xsl\" href=\"{0}\"", Stylexsl));
                w.WriteStartElement("rss");
                w.WriteAttributeString("version", "2.0");
                w.WriteStartElement("channel");
                w.WriteElementString("title", Channel.title ?? "");
                w.WriteElementString("link", Channel.link ?? "");
                w.WriteElementString("description", Channel.description ?? Channel.title ?? "");
                foreach (Item item in Channel.Items)
                {
                    w.WriteStartElement("item");
                    w.WriteElementString("title", item.title ?? "");
                    w.WriteElementString("link", item.link ?? "");
                    w.WriteElementString("guid", item.link ?? "");
                    w.WriteStartElement("description");
                    w.WriteCData(item.description ?? "");
                    w.WriteEndElement();
                    if (!string.IsNullOrEmpty(item.pubDate)) w.WriteElementString("pubDate", item.pubDate);
                    foreach (string c in WebHelper.GetList(item.category)) w.WriteElementString("category", c);
                    w.WriteEndElement();
                }
                w.WriteEndElement();
                w.WriteEndElement();
            }
            return sw.ToString();
        }

        private class StringWriterUtf8 : StringWriter
        {
            public override Encoding Encoding { get { return Encoding.UTF8; } }
        }
    }
}
