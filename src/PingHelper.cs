/*
 * Builds and sends weblogUpdates.extendedPing XML-RPC calls that announce a blog article to ping
 * services. PingArticleInfo gathers the blog name, home and article URLs and tags from the
 * article, module and portal settings, and PingHelper holds one of these. For each service
 * address, PingHelper posts a methodCall whose five string params come from that info in a fixed
 * order. It then returns the service's reply text, decompressing it first when the reply is
 * gzip-encoded.
 */
using DotNetNuke.Common; 
using DotNetNuke.Entities.Content; 
using DotNetNuke.Entities.Modules; 
using DotNetNuke.Entities.Portals; 

using System;
using System.Security;
using System.Security.Permissions;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Xml;
using System.Collections.Generic;

namespace NorteNor.Modules.xBlog
{

	/// <summary>
	/// Holds the five ping parameter values plus the service addresses; every string starts empty,
	/// so unset values are sent as empty params.
	/// </summary>
	public class PingArticleInfo
	{
		#region Properties

		string _BlogName = string.Empty;

		/// <summary>
		/// Name of the weblog.
		/// </summary>
		public string BlogName
		{
			get { return _BlogName; }
			set { _BlogName = value; }
		}

		string _BlogUrl = string.Empty;

		/// <summary>
		/// URL for the weblog's home page.
		/// </summary>
		public string BlogUrl
		{
			get { return _BlogUrl; }
			set { _BlogUrl = value; }
		}

		string _PageUrl = string.Empty;

		/// <summary>
		/// URL for the posting.
		/// </summary>
		public string PageUrl
		{
			get { return _PageUrl; }
			set { _PageUrl = value; }
		}

		string _FeedUrl = string.Empty;

		/// <summary>
		/// URL for the weblog's RSS feed.
		/// </summary>
		public string FeedUrl
		{
			get { return _FeedUrl; }
			set { _FeedUrl = value; }
		}

		string _Tags = string.Empty;

		/// <summary>
		/// Comma-separated list of categories (tags); pass an empty string if post has no categories.
		/// </summary>
		public string Tags
		{
			get { return _Tags; }
			set { _Tags = value; }
		}

		private List<string> _Urls;

		/// <summary>
		/// Addresses of the ping services.
		/// </summary>
		public List<string> Urls
		{
			get { return _Urls; }
			set { _Urls = value; }
		}
		#endregion

       /// <summary>
       /// Both shorter constructors pull the module, portal, URL parameter name and SSL flag from
       /// their host object and hand them to the full constructor.
       /// </summary>
       public PingArticleInfo(NorteNor_xBlog_Articles Article, List<string> __Urls, basePortalModule __Pmb)
           : this(Article, __Urls, __Pmb.ModuleConfiguration, __Pmb.PortalSettings,  __Pmb.Settings_Seo_UrlParameterName, __Pmb.IsSSL)
        {
        }

       public PingArticleInfo(NorteNor_xBlog_Articles Article, List<string> __Urls, BasePage __bPage)
           : this(Article, __Urls, __bPage.ModuleConfiguration, __bPage.PortalSettings,  __bPage.Settings_Seo_UrlParameterName, __bPage.IsSSL)
        {
        }

       public PingArticleInfo(NorteNor_xBlog_Articles Article, List<string> __Urls, ModuleInfo ModuleConfiguration, PortalSettings PortalSettings, string UrlParameterName, bool IsSSL)
        {
            Urls = __Urls;
            // With a null article or an ID of zero or less, only Urls is set and the other values
            // stay empty.
            if (Article != null && Article.ID > 0)
            {
                // For example, title "Hello", module "Blog" and portal "Site" give "Hello Blog
                // Site".
                this.BlogName = string.Format("{0} {1} {2}", Article.Title, ModuleConfiguration.ModuleTitle , PortalSettings.PortalName);
                this.BlogUrl = Globals.NavigateURL(PortalSettings.HomeTabId);
               // A relative result such as "/Home" becomes scheme + "://" + the
               // WebHelper.GetHomeUrl() value + "/Home", with https when IsSSL is true.
               if (this.BlogUrl.IndexOf("http://") <0  && this.BlogUrl.IndexOf("https://") <0 )
               {
                   this.BlogUrl = string.Format("{2}://{0}{1}", WebHelper.GetHomeUrl(), this.BlogUrl, IsSSL ? "https" : "http");
               }

                // Points at the current tab with one query parameter, e.g. UrlParameterName
                // "ArticleID" and ID 42 give "ArticleID=42".
                this.PageUrl = Globals.NavigateURL(PortalSettings.ActiveTab.TabID, "", new String[] { string.Format("{0}={1}", UrlParameterName, Article.ID.ToString()) });
                if (this.PageUrl.IndexOf("http://") < 0 && this.PageUrl.IndexOf("https://") < 0)
                { 
                this.PageUrl = string.Format("{2}://{0}{1}", WebHelper.GetHomeUrl(), this.PageUrl, IsSSL ? "https" : "http");
                }

                this.Tags = Article.Tags; 
            }

        }

	}

	public class PingHelper
	{
		#region Properties

		private PingArticleInfo _ArticleInfo;

        public PingArticleInfo ArticleInfo
		{
			get { return _ArticleInfo; }
			set { _ArticleInfo = value; }
		}

		#endregion


        public PingHelper(PingArticleInfo __ArticleInfo)
		{
            ArticleInfo = __ArticleInfo;
		}

		/// <summary>
		/// Null or empty entries are skipped; reply text is discarded, and an exception from any
		/// address ends the loop.
		/// </summary>
		public void SendPing(List<string> Urls)
		{
			foreach (var item in Urls  )
			{
				if (!string.IsNullOrEmpty(item))
				{
                    SendPing(new Uri(item));
				}
			}
		}

		public string SendPing(Uri api)
		{
			// Method, content type and credentials must be set here, before AddXmlToRequest opens
			// the request stream.
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(api);
			request.Method = "POST";
			request.ContentType = "text/xml";
			// Timeout is in milliseconds, so 20 seconds.
			request.Timeout = 20000;
			request.Credentials = CredentialCache.DefaultNetworkCredentials;

			AddXmlToRequest(request);

			// GetResponse only runs after AddXmlToRequest has closed the request stream, which
			// completes the body.
			using(HttpWebResponse response = (HttpWebResponse) request.GetResponse())
			{
				string characterSet = response.CharacterSet;
				System.IO.Stream responseStream = response.GetResponseStream();
				// Services may answer gzip-compressed, so the raw stream is wrapped before text is
				// read.
				if(response.Headers["Content-Encoding"] != null && response.Headers["Content-Encoding"].ToLower().Contains("gzip"))
				{
					responseStream = new GZipStream(responseStream, CompressionMode.Decompress);
				}

				// Decodes with the character set the response reports.
				StreamReader reader = new StreamReader(responseStream, System.Text.Encoding.GetEncoding(characterSet));

				string result = reader.ReadToEnd();

				reader.Close();
				responseStream.Close();
				return result;
			}
		}

		private void AddXmlToRequest(HttpWebRequest request)
		{
			System.IO.Stream stream = request.GetRequestStream();
			// Disposing the writer also closes the request stream, which ends the request body.
			using(XmlTextWriter xmlWriter = new XmlTextWriter(stream, Encoding.ASCII))
			{
				// opens document
				xmlWriter.WriteStartDocument();

				xmlWriter.WriteStartElement("methodCall");
				xmlWriter.WriteElementString("methodName", "weblogUpdates.extendedPing");

				// Each param holds a bare value element, which XML-RPC reads as a string; the
				// service matches them by position, so this order must not change.
				xmlWriter.WriteStartElement("params");
                    // open Name of the weblog.
                    xmlWriter.WriteStartElement("param");
                    xmlWriter.WriteElementString("value", ArticleInfo.BlogName);
                    xmlWriter.WriteEndElement();
						
                    // open URL for the weblog's home page.
                    xmlWriter.WriteStartElement("param");
                    xmlWriter.WriteElementString("value", ArticleInfo.BlogUrl);
                    xmlWriter.WriteEndElement();
						
                    // open URL for the posting.
                    xmlWriter.WriteStartElement("param");
                    xmlWriter.WriteElementString("value", ArticleInfo.PageUrl);
                    xmlWriter.WriteEndElement();
						
                    // open URL for the weblog's RSS feed.
                    xmlWriter.WriteStartElement("param");
                    xmlWriter.WriteElementString("value", ArticleInfo.FeedUrl);
                    xmlWriter.WriteEndElement();
						
                    // open Comma-separated list of categories (tags); pass an empty string if post has no categories.
                    xmlWriter.WriteStartElement("param");
                    xmlWriter.WriteElementString("value", ArticleInfo.Tags);
                    xmlWriter.WriteEndElement();
                // Closes params; the next WriteEndElement closes methodCall.
                xmlWriter.WriteEndElement();

				xmlWriter.WriteEndElement();
			}
		}
	}
}
