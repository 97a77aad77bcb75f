/*
 * Feed aggregation for the scheduler: every active feed is read (RSS 2.0 or Atom) and each entry
 * whose link is not yet the Source of an article of the feed's module becomes an article of the
 * feed's author, in the feed's category: published, or a draft when the module's
 * xBlog_Schedule_Publish setting is off.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Xml.Linq;

namespace NorteNor.Modules.xBlog
{
    public class RssFeeds
    {
        public void ImportRssFeedToDB(RSSFeedSchedule Job)
        {
            foreach (NorteNor_xBlog_RssFeeds feed in Entity<NorteNor_xBlog_RssFeeds>.FindAll("Activation", 1))
            {
                try
                {
                    int count = ImportFeed(feed);
                    feed.ErrorNum = 0;
                    feed.GetLastTime = xUserTime.LocalTime();
                    Job.ScheduleHistoryItem.AddLogNote(string.Format("{0}: {1} new article(s).", feed.Url, count));
                }
                catch (Exception exc)
                {
                    feed.ErrorNum++;
                    Job.ScheduleHistoryItem.AddLogNote(string.Format("{0}: {1}", feed.Url, exc.Message));
                }
                feed.Update();
            }
        }

        private static int ImportFeed(NorteNor_xBlog_RssFeeds Feed)
        {
            XDocument doc = XDocument.Parse(new WebClientX().DownloadString(Feed.Url));
            XNamespace atom = "http://www.w3.org/2005/Atom";
            var entries = doc.Descendants("item").Select(i => new
            {
                Title = (string)i.Element("title"),
                Link = (string)i.Element("link"),
                Content = (string)i.Elements().FirstOrDefault(e => e.Name.LocalName == "encoded") ?? (string)i.Element("description"),
                Summary = (string)i.Element("description"),
                Date = (string)i.Element("pubDate")
            }).Concat(doc.Descendants(atom + "entry").Select(i => new
            {
                Title = (string)i.Element(atom + "title"),
                Link = i.Elements(atom + "link").Select(l => (string)l.Attribute("href")).FirstOrDefault(),
                Content = (string)i.Element(atom + "content") ?? (string)i.Element(atom + "summary"),
                Summary = (string)i.Element(atom + "summary"),
                Date = (string)i.Element(atom + "updated") ?? (string)i.Element(atom + "published")
            }));
            object publish = new DotNetNuke.Entities.Modules.ModuleController().GetModuleSettings(Feed.ModuleId)["xBlog_Schedule_Publish"];
            bool published = publish == null || string.IsNullOrEmpty(publish.ToString()) || Convert.ToBoolean(publish);
            int count = 0;
            foreach (var entry in entries)
            {
                if (string.IsNullOrEmpty(entry.Link) || string.IsNullOrEmpty(entry.Title)) continue;
                QueryParam qp = new QueryParam();
                qp.Where.Add(new SearchParam("ModuleId", Feed.ModuleId, SearchType.Equal));
                qp.Where.Add(new SearchParam("Source", entry.Link, SearchType.Equal));
                if (Entity<NorteNor_xBlog_Articles>.FindCount(qp) > 0) continue;

                DateTime date;
                if (!DateTime.TryParse(entry.Date, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out date)) date = DateTime.UtcNow;
                NorteNor_xBlog_Articles article = new NorteNor_xBlog_Articles();
                article.Title = HttpUtility.HtmlDecode(entry.Title);
                article.ContentText = HttpUtility.HtmlEncode(entry.Content ?? "");
                article.Summary = WebHelper.leftx(Common.LostHTML(entry.Summary), 500, "...");
                article.PublishTime = article.CreateTime = xUserTime.LocalTime(date);
                article.EndTime = xUserTime.LocalTime().AddYears(100);
                article.Status = (int)(published ? EnumArticleStatus.Published : EnumArticleStatus.Drafts);
                article.Source = entry.Link;
                article.FriendlyUrl = Common.CreateFriendlySlugTitle(article.Title);
                article.CreateUser = article.LastUser = Feed.Author;
                article.LastTime = xUserTime.LocalTime();
                article.LastIP = "";
                article.ModuleId = Feed.ModuleId;
                article.PortalId = Feed.PortalId;
                article.SendSubscribe = 1;
                article.ID = article.Insert();
                if (article.ID <= 0) continue;
                if (Feed.categories > 0) NorteNor_xBlog_Category_Relationships.Update(article.ID, Feed.categories.ToString());
                count++;
            }
            return count;
        }
    }
}
