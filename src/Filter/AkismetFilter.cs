/*
 * Checks blog comments with the Akismet service and reports moderation decisions back to it. Each
 * module's settings name a service, and that name selects the site URL and API key settings.
 * Initialize builds a client from them and caches it in a static dictionary keyed by ModuleID, so
 * all instances for the same module share it across requests. Check and Report create the client
 * on demand, convert the comment with GetAkismetComment, and then call the service.
 */
namespace NorteNor.Modules.xBlog.Filter
{
    using DotNetNuke.Entities.Modules;
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public class AkismetFilter : ICustomFilter
    {
        private int _ModuleID = 0;
        private Hashtable _Settings = new Hashtable();

        private static readonly object syncRoot = new object();

        /// <summary>
        /// blog引用eg:blog jskit or others
        /// </summary>
        private static Dictionary<int, Akismet> blogsApi = new Dictionary<int, Akismet>();

        public int ModuleID
        {
            get
            {
                return this._ModuleID;
            }
            set
            {
                this._ModuleID = value;
            }
        }

        public AkismetFilter()
        {
            // Settings are loaded with the ModuleID current at construction, which is 0 unless
            // set. Settings reloads only while its table is empty, so a filled table is kept even
            // after ModuleID changes.
            this.InitSettings();
        }

        /// <summary>
        /// The external api.
        /// </summary>
        private Akismet Api
        {
            get
            {
                Akismet api = null;
                // Returns null when no client has been cached for this ModuleID yet.
                lock (syncRoot)
                {
                    blogsApi.TryGetValue(ModuleID, out api);
                }
                return api;
            }
            set
            {
                lock (syncRoot)
                {
                    blogsApi[ModuleID] = value;
                }
            }
        }

        public Hashtable Settings
        {
            get
            {
                // Settings are fetched lazily, and fetched again whenever the table is null or
                // empty.
                if ((this._Settings == null) || (this._Settings.Count <= 0))
                {
                    this._Settings = new ModuleController().GetModuleSettings(this.ModuleID);
                }
                return this._Settings;
            }
            set
            {
                this._Settings = value;
            }
        }

        public string GetSettingValue(string Key)
        {
            // Missing, null and empty values all come back as an empty string, never null.
            if ((this.Settings[Key] == null) || string.IsNullOrEmpty(Convert.ToString(this.Settings[Key])))
            {
                return string.Empty;
            }
            return Convert.ToString(this.Settings[Key]);
        }

        public bool FallThrough
        {
            get;
            private set;
        }

        public bool Check(NorteNor_xBlog_Comments comment)
        {
            // A client is created only when none is cached for this module; after that the cached
            // client is reused.
            if (Api == null)
                this.Initialize();

            if (this.Settings == null)
            {
                this.InitSettings();
            }

            var akismetComment = GetAkismetComment(comment);
            bool valid = Api.CommentCheck(akismetComment);
            // FallThrough always holds the negation of the last check result.
            FallThrough = !valid;

            return valid;
        }

        public bool Initialize()
        {
            if (this.Settings == null)
            {
                this.InitSettings();
            }

            // The chosen service name forms the other keys. For example, the name Akismet reads
            // xBlog_FilterServices_SiteURL_Akismet and xBlog_FilterServices_ApiKey_Akismet, and a
            // blank name gives keys ending in an underscore.
            string akismetName = (this.Settings["xBlog_FilterServices"] != null) && !string.IsNullOrEmpty(this.Settings["xBlog_FilterServices"].ToString()) ? Convert.ToString(this.Settings["xBlog_FilterServices"]) : "";

            string akismetSiteURL = GetSettingValue(string.Format("xBlog_FilterServices_SiteURL_{0}", akismetName));
            string akismetApiKey = GetSettingValue(string.Format("xBlog_FilterServices_ApiKey_{0}", akismetName)); 
            // Replaces any client already cached for this module, so calling Initialize again
            // picks up changed settings.
            Api = new Akismet(akismetApiKey, akismetSiteURL, "NorteNor.NET 01.00.01") { };

            // Returns the key verification result; the new client stays cached either way.
            return Api.VerifyKey();
        }

        public void Report(NorteNor_xBlog_Comments comment)
        {
            // Reporting is skipped when no client is cached and a fresh one fails key
            // verification.
            if ((Api == null) && (!this.Initialize()))
                return;

            if (this.Settings == null)
            {
                this.InitSettings();
            }

            var akismetComment = GetAkismetComment(comment);

            // Only the Approved status is reported as ham; every other status is reported as spam.
            if (comment.Status == (int)EnumComment.Approved)
                Api.SubmitHam(akismetComment);
            else
                Api.SubmitSpam(akismetComment);
        }

        private AkismetComment GetAkismetComment(NorteNor_xBlog_Comments comment)
        {
            string akismetName = (this.Settings["xBlog_FilterServices"] != null) && !string.IsNullOrEmpty(this.Settings["xBlog_FilterServices"].ToString()) ? Convert.ToString(this.Settings["xBlog_FilterServices"]) : "";
            // Blog is set to the configured site URL; Permalink, Referrer and UserAgent are never
            // set here.
            var akismetComment = new AkismetComment()
            {
                Blog = GetSettingValue(string.Format("xBlog_FilterServices_SiteURL_{0}", akismetName)),
                UserIp = comment.UserIP,
                CommentContent = comment.ContentText,
                CommentType = "comment",
                CommentAuthor = comment.UserName,
                CommentAuthorEmail = comment.Email,
            };
            // An empty website leaves CommentAuthorUrl null rather than setting it to an empty
            // string.
            if (!string.IsNullOrEmpty(comment.WebSite))
            {
                akismetComment.CommentAuthorUrl = comment.WebSite;
            }
            return akismetComment;
        }

        private void InitSettings()
        {
            // Reading Settings triggers its lazy load.
            Hashtable hashtable = this.Settings;
        }
    }
}
