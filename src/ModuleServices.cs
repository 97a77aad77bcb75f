/*
 * Small services that work for one module instance: start-up work of the blog view, mail
 * templates, the rating widget, the share-service contract, article translations and upload
 * status rows.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Web;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Services.Localization;

namespace NorteNor.Modules.xBlog
{
    /// <summary>
    /// Start-up of the blog view: the first time, the default category; every time, the ping sender.
    /// </summary>
    public class Initialization
    {
        private readonly basePortalModule _Module;

        public Initialization(basePortalModule Module)
        {
            _Module = Module;
        }

        public void Init()
        {
            if (_Module.Settings["xBlog_Initialization"] == null && _Module.Settings_ModuleID == _Module.ModuleId)
            {
                NorteNor_xBlog_Categorys.Initialization(_Module);
                new ModuleController().UpdateModuleSetting(_Module.ModuleId, "xBlog_Initialization", "true");
            }
            PingScheduler.Start();
        }
    }

    /// <summary>
    /// Template "{Name}EmailTemplate_Subject/_Content.Template" of Message.ascx.resx; Body is
    /// HTML-encoded, as stored templates are.
    /// </summary>
    public class EmailTemplate
    {
        public EmailTemplate(string TemplateName, basePortalModule Module)
        {
            string file = Localization.GetResourceFile(Module, "Message.ascx.resx");
            Title = Localization.GetString(TemplateName + "EmailTemplate_Subject.Template", file) ?? "";
            Body = HttpUtility.HtmlEncode(Localization.GetString(TemplateName + "EmailTemplate_Content.Template", file) ?? "");
        }

        public string Title { get; private set; }
        public string Body { get; private set; }
        public bool IsHtml { get { return true; } }
    }

    /// <summary>
    /// Star rating of an article (jQuery Bar Rating plug-in, npm jquery-bar-rating, laid into
    /// Resource/plugins/jquery-bar-rating by start.sh); a vote of 1-5 is posted as idBox and rate to
    /// Resource_Service.aspx?Token=ArticleRating.
    /// </summary>
    public class jRatingHelper
    {
        private readonly basePortalModule _Module;

        public jRatingHelper(basePortalModule Module)
        {
            _Module = Module;
        }

        public void LoadScript()
        {
            _Module.BindStyleFile("jquery.barrating.css", _Module.ModulePath + "Resource/plugins/jquery-bar-rating/css-stars.css");
            _Module.BindJavaScriptFile("jquery.barrating.js", _Module.ModulePath + "Resource/plugins/jquery-bar-rating/jquery.barrating.min.js");
        }

        /// <summary>
        /// The widget with the average of the votes kept in the article's Options (sum of the
        /// votes of 1-5 in RatingScore, their number in RatingRequest) selected.
        /// </summary>
        public string ViewScript(NorteNor_xBlog_Articles Article)
        {
            int score = Utilities.NullToInteger(TemplateFormat.ViewItemSettingByStatic(Article, "RatingScore", 0));
            int votes = Utilities.NullToInteger(TemplateFormat.ViewItemSettingByStatic(Article, "RatingRequest", 0));
            int average = votes > 0 ? score / votes : 0;
            string service = string.Format("{0}Resource_Service.aspx?Token=ArticleRating&ModuleId={1}&TabId={2}&PortalId={3}", _Module.ModulePath, _Module.Settings_ModuleID, _Module.TabId, _Module.PortalId);
            string options = "<option value=\"\"></option>";
            for (int i = 1; i <= 5; i++) options += string.Format("<option value=\"{0}\"{1}>{0}</option>", i, i == average ? " selected=\"selected\"" : "");
            return string.Format("<select class=\"xblog-rating\" id=\"xblog-rating-{0}\">{1}</select>"
                + "<script type=\"text/javascript\">jQuery(function($){{$('#xblog-rating-{0}').barrating({{theme:'css-stars',onSelect:function(value){{if(value)$.post('{2}',{{idBox:{0},rate:value}});}}}});}});</script>",
                Article.ID, options, service);
        }
    }

    /// <summary>
    /// A share service: posts an article to it, true on success.
    /// </summary>
    public interface iShare
    {
        bool Execute(basePortalModule Context, NorteNor_xBlog_Articles Article);
    }

    /// <summary>
    /// One other language of the portal and the article's link row for it (null when none).
    /// </summary>
    public class LocaleEntity
    {
        public LocaleEntity(Locale Locale, NorteNor_xBlog_Articles Article)
        {
            LanguageId = new CultureInfo(Locale.Code).LCID;
            Code = Locale.Code;
            ArticleID = Article != null ? Article.ID : 0;
            if (ArticleID > 0)
            {
                QueryParam qp = new QueryParam();
                qp.Where.Add(new SearchParam("ArticleID", ArticleID, SearchType.Equal));
                qp.Where.Add(new SearchParam("Language", Code, SearchType.Equal));
                int total;
                List<NorteNor_xBlog_Articles_Language> rows = Entity<NorteNor_xBlog_Articles_Language>.FindAll(qp, out total);
                LanguageItem = rows.Count > 0 ? rows[0] : null;
            }
        }

        public int LanguageId { get; private set; }
        public string Code { get; private set; }
        public int ArticleID { get; private set; }
        public NorteNor_xBlog_Articles_Language LanguageItem { get; private set; }
    }

    /// <summary>
    /// A row of the upload widget's JSON answer.
    /// </summary>
    public class Resource_FilesStatus
    {
        public Resource_FilesStatus(NorteNor_xBlog_Multimedia File, PortalSettings Portal, string ModulePath)
        {
            id = File.ID;
            name = File.FileName;
            size = File.FileSize * 1024;
            type = File.FileMate;
            url = Portal.HomeDirectory + File.FilePath;
            thumbnailUrl = string.Format("{0}Resource_Ajax.aspx?ajaxType={1}&PortalId={2}&ModuleId={3}&ID={4}&width=80&height=80&mode=CUT", ModulePath, (int)EnumAjax.Thumbnail, Portal.PortalId, File.ModuleId, File.ID);
            deleteUrl = string.Format("{0}Resource_jQueryFileUploadHandler.ashx?ID={1}&PortalId={2}&ModuleId={3}", ModulePath, File.ID, Portal.PortalId, File.ModuleId);
            deleteType = "DELETE";
        }

        public int id { get; set; }
        public string name { get; set; }
        public int size { get; set; }
        public string type { get; set; }
        public string url { get; set; }
        public string thumbnailUrl { get; set; }
        public string deleteUrl { get; set; }
        public string deleteType { get; set; }
        public string error { get; set; }
    }
}
