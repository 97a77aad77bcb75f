using DotNetNuke.Services.Journal;

namespace NorteNor.Modules.xBlog
{
    /// <summary>
    /// Journal share service: posts the article (title, summary, link) to the host's journal as
    /// its author, in the social group and with the security set picked on the article form.
    /// </summary>
    public class ShareJournal : iShare
    {
        public bool Execute(basePortalModule Context, NorteNor_xBlog_Articles Article)
        {
            TemplateFormat format = new TemplateFormat(Context);
            JournalItem item = new JournalItem();
            item.PortalId = Context.PortalId;
            item.ProfileId = item.UserId = Article.CreateUser;
            item.SocialGroupId = Article.SocialGroupId;
            // Everyone, Community, Friends, Private: E, C, F, P
            item.SecuritySet = ((EnumJournalView)Article.SecuritySet).ToString().Substring(0, 1) + ",";
            item.Title = Article.Title;
            item.Summary = format.ViewSummary(Article, 250);
            item.ItemData = new ItemData { Url = format.GoUrl(Article) };
            JournalController.Instance.SaveJournalItem(item, Context.ModuleConfiguration);
            return true;
        }
    }
}
