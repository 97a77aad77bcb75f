// Stand-in for the DotNetNuke host API: exceptions log, files, localization, mail, search documents, the rich-text editor and the journal.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.Linq;
using DotNetNuke.Common;
using DotNetNuke.Data;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Portals;

namespace DotNetNuke.Services.Exceptions
{
    public class Exceptions
    {
        private static readonly object fileLock = new object();

        /// <summary>Writes the exception to App_Data/Logs/Errors.log (or to Trace outside a site).</summary>
        public static void LogException(Exception exc)
        {
            if (exc == null || exc is ThreadAbortException) return;
            string entry = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + HttpContext.Current?.Request.RawUrl + Environment.NewLine + exc + Environment.NewLine;
            try
            {
                string dir = System.Web.Hosting.HostingEnvironment.MapPath("~/App_Data/Logs");
                if (dir == null) { Trace.TraceError(entry); return; }
                lock (fileLock)
                {
                    Directory.CreateDirectory(dir);
                    File.AppendAllText(Path.Combine(dir, "Errors.log"), entry);
                }
            }
            catch (Exception logFailure) { Trace.TraceError(entry + logFailure.Message); }
        }

        public static void ProcessModuleLoadException(PortalModuleBase objPortalModuleBase, Exception exc) { ProcessModuleLoadException((Control)objPortalModuleBase, exc); }

        /// <summary>Logs the exception and puts an error message in place of the control's output; never throws.</summary>
        public static void ProcessModuleLoadException(Control ctrl, Exception exc)
        {
            if (exc is ThreadAbortException) return;
            LogException(exc);
            try
            {
                if (ctrl != null) ctrl.Controls.AddAt(0, new LiteralControl("<div class=\"dnnFormMessage dnnFormValidationSummary\">Error: " + HttpUtility.HtmlEncode(exc?.Message) + "</div>"));
            }
            catch (Exception) { }
        }
    }
}

namespace DotNetNuke.Services.FileSystem
{
    public interface IFileInfo
    {
        int FileId { get; }
        int PortalId { get; }
        string FileName { get; }
        string Folder { get; }
    }

    public interface IFileManager
    {
        IFileInfo GetFile(int fileID);
    }

    internal class PortalFile : IFileInfo
    {
        public int FileId { get; set; }
        public int PortalId { get; set; }
        public string FileName { get; set; }
        public string Folder { get; set; }
    }

    public class FileManager : ComponentModel.ComponentBase<IFileManager, FileManager>, IFileManager
    {
        /// <summary>A file of a portal's home directory; Folder is relative to it, with a trailing "/".</summary>
        public IFileInfo GetFile(int fileID)
        {
            return HostDb.First("SELECT FileId, PortalId, FileName, Folder FROM {o}Files WHERE FileId = @p0",
                r => new PortalFile { FileId = HostDb.Int(r, "FileId"), PortalId = HostDb.Int(r, "PortalId"), FileName = HostDb.Str(r, "FileName"), Folder = HostDb.Str(r, "Folder") }, fileID);
        }

        public string GetContentType(string extension) { return Common.Utilities.FileSystemUtils.GetContentType(extension); }
    }
}

namespace DotNetNuke.Services.Localization
{
    public class Locale
    {
        public string Code { get; set; }
    }

    public interface ILocaleController
    {
        Dictionary<string, Locale> GetLocales(int portalID);
    }

    public class LocaleController : ComponentModel.ComponentBase<ILocaleController, LocaleController>, ILocaleController
    {
        /// <summary>The portal's languages; the portal's default language when none is listed.</summary>
        public Dictionary<string, Locale> GetLocales(int portalID)
        {
            var codes = HostDb.Query("SELECT CultureCode FROM {o}PortalLanguages WHERE PortalID = @p0", r => r.GetString(0), portalID);
            if (codes.Count == 0) codes.Add(new PortalSettings(portalID).DefaultLanguage);
            return codes.Distinct(StringComparer.OrdinalIgnoreCase).ToDictionary(c => c, c => new Locale { Code = c }, StringComparer.OrdinalIgnoreCase);
        }
    }

    public class Localization
    {
        private static readonly ConcurrentDictionary<string, Tuple<DateTime, Dictionary<string, string>>> files = new ConcurrentDictionary<string, Tuple<DateTime, Dictionary<string, string>>>();

        // Not App_GlobalResources: Mono compiles that folder with warnings as errors, which the bin assemblies' copies of mscorlib types (CS1685) fail.
        public static string SharedResourceFile { get { return "~/GlobalResources/SharedResources.resx"; } }

        internal static string GlobalResourceFile { get { return "~/GlobalResources/GlobalResources.resx"; } }

        public static string GetResourceFile(Control control, string fileName) { return control.TemplateSourceDirectory + "/App_LocalResources/" + fileName; }

        public static string GetString(string key) { return GetString(key, null); }

        /// <summary>The key's text (".Text" added to a key without a dot) from the current culture's .resx, then the neutral one; null when not found.</summary>
        public static string GetString(string key, string resourceFileRoot)
        {
            if (string.IsNullOrEmpty(key)) return null;
            if (key.IndexOf('.') < 0) key += ".Text";
            var roots = string.IsNullOrEmpty(resourceFileRoot) ? new[] { SharedResourceFile, GlobalResourceFile } : new[] { resourceFileRoot };
            foreach (string root in roots)
            {
                string value = Lookup(root, key);
                if (value != null) return value;
            }
            return null;
        }

        private static string Lookup(string resourceFileRoot, string key)
        {
            string root = resourceFileRoot.EndsWith(".resx", StringComparison.OrdinalIgnoreCase) ? resourceFileRoot.Substring(0, resourceFileRoot.Length - 5) : resourceFileRoot;
            var culture = Thread.CurrentThread.CurrentUICulture;
            var candidates = new List<string>();
            if (!string.IsNullOrEmpty(culture.Name)) candidates.Add(root + "." + culture.Name + ".resx");
            if (culture.Parent != null && !string.IsNullOrEmpty(culture.Parent.Name)) candidates.Add(root + "." + culture.Parent.Name + ".resx");
            candidates.Add(root + ".resx");
            foreach (string file in candidates)
            {
                string value;
                var entries = Load(file);
                if (entries != null && entries.TryGetValue(key, out value)) return value;
            }
            return null;
        }

        private static Dictionary<string, string> Load(string virtualFile)
        {
            try
            {
                string path = Globals.MapPath(virtualFile.StartsWith("~") || virtualFile.StartsWith("/") ? virtualFile : "~/" + virtualFile);
                if (!File.Exists(path)) return null;
                DateTime stamp = File.GetLastWriteTimeUtc(path);
                Tuple<DateTime, Dictionary<string, string>> cached;
                if (files.TryGetValue(path, out cached) && cached.Item1 == stamp) return cached.Item2;
                var entries = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var data in XDocument.Load(path).Root.Elements("data"))
                    entries[(string)data.Attribute("name")] = (string)data.Element("value") ?? "";
                files[path] = Tuple.Create(stamp, entries);
                return entries;
            }
            catch (Exception exc)
            {
                Exceptions.Exceptions.LogException(exc);
                return null;
            }
        }
    }
}

namespace DotNetNuke.Services.Mail
{
    public enum MailFormat
    {
        Text = 0,
        Html = 1
    }

    public enum MailPriority
    {
        Normal = 1,
        Low = 2,
        High = 3
    }

    public class Mail
    {
        private static readonly Regex EmailRegex = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        public static bool IsValidEmailAddress(string Email, int portalid) { return !string.IsNullOrEmpty(Email) && EmailRegex.IsMatch(Email.Trim()); }

        public static string SendMail(string mailFrom, string mailTo, string bcc, string subject, string body, string attachment, string bodyType, string smtpServer, string smtpAuthentication, string smtpUsername, string smtpPassword)
        {
            return SendMail(mailFrom, mailTo, "", bcc, MailPriority.Normal, subject, string.Equals(bodyType, "html", StringComparison.OrdinalIgnoreCase) ? MailFormat.Html : MailFormat.Text,
                Encoding.UTF8, body, attachment, smtpServer, smtpAuthentication, smtpUsername, smtpPassword, Entities.Host.Host.EnableSMTPSSL);
        }

        public static string SendMail(string mailFrom, string mailTo, string cc, string bcc, MailPriority priority, string subject, MailFormat bodyFormat, Encoding bodyEncoding, string body, string attachment, string smtpServer, string smtpAuthentication, string smtpUsername, string smtpPassword, bool smtpEnableSSL)
        {
            var attachments = new List<Attachment>();
            foreach (string file in (attachment ?? "").Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries)) attachments.Add(new Attachment(file));
            return SendMail(mailFrom, mailTo, cc, bcc, "", priority, subject, bodyFormat, bodyEncoding, body, attachments, smtpServer, smtpAuthentication, smtpUsername, smtpPassword, smtpEnableSSL);
        }

        /// <summary>Sends through System.Net.Mail (web.config's mailSettings unless an SMTP server is given, else the host's); "" on success, else the error text.</summary>
        public static string SendMail(string mailFrom, string mailTo, string cc, string bcc, string replyTo, MailPriority priority, string subject, MailFormat bodyFormat, Encoding bodyEncoding, string body, List<Attachment> attachments, string smtpServer, string smtpAuthentication, string smtpUsername, string smtpPassword, bool smtpEnableSSL)
        {
            try
            {
                using (var message = new MailMessage())
                using (var client = new SmtpClient())
                {
                    message.From = new MailAddress(mailFrom);
                    AddAddresses(message.To, mailTo);
                    AddAddresses(message.CC, cc);
                    AddAddresses(message.Bcc, bcc);
                    AddAddresses(message.ReplyToList, replyTo);
                    message.Priority = priority == MailPriority.High ? System.Net.Mail.MailPriority.High : priority == MailPriority.Low ? System.Net.Mail.MailPriority.Low : System.Net.Mail.MailPriority.Normal;
                    message.Subject = subject;
                    message.SubjectEncoding = message.BodyEncoding = bodyEncoding ?? Encoding.UTF8;
                    message.Body = body;
                    message.IsBodyHtml = bodyFormat == MailFormat.Html;
                    foreach (var a in attachments ?? new List<Attachment>()) message.Attachments.Add(a);
                    // Mono's SmtpClient does not take the delivery method from web.config itself.
                    var section = System.Configuration.ConfigurationManager.GetSection("system.net/mailSettings/smtp") as System.Net.Configuration.SmtpSection;
                    if (section != null && section.DeliveryMethod == SmtpDeliveryMethod.SpecifiedPickupDirectory)
                    {
                        string dir = section.SpecifiedPickupDirectory.PickupDirectoryLocation;
                        client.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                        client.PickupDirectoryLocation = dir.StartsWith("~") ? Globals.MapPath(dir) : dir;
                        Directory.CreateDirectory(client.PickupDirectoryLocation);
                    }
                    if (string.IsNullOrEmpty(smtpServer)) smtpServer = Entities.Host.HostSettings.GetHostSetting("SMTPServer");
                    if (client.DeliveryMethod == SmtpDeliveryMethod.Network && !string.IsNullOrEmpty(smtpServer))
                    {
                        string[] hostPort = smtpServer.Split(':');
                        client.Host = hostPort[0];
                        if (hostPort.Length > 1) client.Port = int.Parse(hostPort[1]);
                        client.EnableSsl = smtpEnableSSL;
                        if (smtpAuthentication == "1" || string.Equals(smtpAuthentication, "basic", StringComparison.OrdinalIgnoreCase))
                            client.Credentials = new System.Net.NetworkCredential(smtpUsername, smtpPassword);
                    }
                    client.Send(message);
                }
                return "";
            }
            catch (Exception exc)
            {
                Exceptions.Exceptions.LogException(exc);
                return exc.InnerException != null ? exc.Message + " " + exc.InnerException.Message : exc.Message;
            }
        }

        private static void AddAddresses(MailAddressCollection collection, string addresses)
        {
            foreach (string a in (addresses ?? "").Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
                if (a.Trim().Length > 0) collection.Add(a.Trim());
        }
    }
}

namespace DotNetNuke.Services.Search.Entities
{
    public class SearchDocument
    {
        public string UniqueKey { get; set; }
        public int PortalId { get; set; }
        public int TabId { get; set; }
        public int ModuleId { get; set; }
        public int ModuleDefId { get; set; }
        public int AuthorUserId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Body { get; set; }
        public string Url { get; set; }
        public string CultureCode { get; set; }
        public DateTime ModifiedTimeUtc { get; set; }
        public IEnumerable<string> Tags { get; set; }
    }
}

namespace DotNetNuke.UI.UserControls
{
    /// <summary>Rich-text editor: a multi-line text box holding the HTML.</summary>
    public class TextEditor : UserControl
    {
        private readonly TextBox box = new TextBox { ID = "txtContent", TextMode = TextBoxMode.MultiLine, Rows = 12, Columns = 80 };

        protected override void CreateChildControls() { Controls.Add(box); }

        public string Text
        {
            get { EnsureChildControls(); return box.Text; }
            set { EnsureChildControls(); box.Text = value; }
        }
    }
}

namespace DotNetNuke.Services.UserProfile
{
    /// <summary>profilepic.ashx?userId=N: redirects to the user's "Photo" file (a file id) in the portal home directory; 404 when there is none.</summary>
    public class UserProfilePicHandler : IHttpHandler
    {
        public bool IsReusable { get { return true; } }

        public void ProcessRequest(HttpContext context)
        {
            int userId, fileId;
            var settings = PortalSettings.Current;
            var user = int.TryParse(context.Request.QueryString["userId"], out userId) ? Entities.Users.UserController.GetUserById(settings.PortalId, userId) : null;
            var file = user != null && int.TryParse(user.Profile.GetPropertyValue("Photo"), out fileId) ? FileSystem.FileManager.Instance.GetFile(fileId) : null;
            if (file == null) context.Response.StatusCode = 404;
            else context.Response.Redirect(settings.HomeDirectory + file.Folder + HttpUtility.UrlPathEncode(file.FileName), false);
        }
    }
}

namespace DotNetNuke.Services.Journal
{
    public class ItemData
    {
        public string Url { get; set; }
    }

    public class JournalItem
    {
        public int JournalId { get; set; }
        public int PortalId { get; set; }
        public int ProfileId { get; set; }
        public int UserId { get; set; }
        public int SocialGroupId { get; set; }
        public string Title { get; set; }
        public string Summary { get; set; }
        public string SecuritySet { get; set; }
        public ItemData ItemData { get; set; }
    }

    public interface IJournalController
    {
        void SaveJournalItem(JournalItem journalItem, ModuleInfo module);
    }

    /// <summary>The host's journal: each item is a row of the Journal table, listed on HostTools.aspx.</summary>
    public class JournalController : Framework.ServiceLocator<IJournalController, JournalController>, IJournalController
    {
        protected override Func<IJournalController> GetFactory() { return () => new JournalController(); }

        public void SaveJournalItem(JournalItem journalItem, ModuleInfo module)
        {
            journalItem.JournalId = HostDb.Insert("INSERT INTO {o}Journal (PortalId, ModuleId, ProfileId, UserId, SocialGroupId, Title, Summary, Url, SecuritySet, DateCreated) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9)",
                journalItem.PortalId, module.ModuleID, journalItem.ProfileId, journalItem.UserId, journalItem.SocialGroupId, journalItem.Title, journalItem.Summary, journalItem.ItemData?.Url, journalItem.SecuritySet, DateTime.Now);
        }
    }
}
