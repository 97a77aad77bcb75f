/*
 * Runs every sharing service enabled in the module's Share.ShareEnable setting for one article. A
 * single static instance holds the list of services read from the module's ShareService.xml.
 * Execute points the shared Context at the calling module and reads the list under a lock. It then
 * matches each enabled token case-insensitively, creates the mapped type by assembly and type
 * name, and calls that type's iShare.Execute.
 */
using DotNetNuke.Framework.Providers;
using NorteNor.Modules.xBlog.contract;
using DotNetNuke.Entities.Modules;
using System;
using System.Collections.Generic;

namespace NorteNor.Modules.xBlog
{
    public class ShareProviders
    {
        /// <summary>
        /// Created once by the static constructor. Instance always returns this same object, so
        /// Context and the cached list are shared by all callers.
        /// </summary>
        private static readonly ShareProviders provider;
        private basePortalModule _Context;
        private List<ServiceDB> _ServiceDBs = new List<ServiceDB>();
        private readonly object _syncRoot = new object();

        static ShareProviders()
        {
            provider = new ShareProviders();
        }

        public static ShareProviders Instance()
        {
            return provider;
        }

        public basePortalModule Context
        {
            get { return _Context; }
            set { _Context = value; }
        }

        public List<ServiceDB> ServiceDBs
        {
            get
            {
                // The list is read from XML only while it is empty. After the first non-empty
                // load, later Context values no longer change it, and an XML file with no entries
                // is read again on every access.
                if (_ServiceDBs == null || _ServiceDBs.Count <= 0)
                {
                    string xmlPath = Context.MapPath(string.Format("{0}Resource/xml/ShareService.xml", Context.ModulePath));
                    XmlFormat xmlFormat = new XmlFormat(xmlPath);
                    _ServiceDBs = xmlFormat.ToList<ServiceDB>();
                }
                return _ServiceDBs;
            }
        }

        public virtual bool Execute(basePortalModule baseModule, NorteNor_xBlog_Articles Article)
        {
            bool flag = false;
            string shareItems = baseModule.ViewSettingT<string>("Share.ShareEnable", "");
            if (!string.IsNullOrEmpty(shareItems))
            {
                List<string> shareItemd = WebHelper.GetList(shareItems);
                if (shareItemd != null && shareItemd.Count > 0)
                {
                    List<ServiceDB> ServiceDBs;
                    // Context is kept on the shared instance, so the ServiceDBs getter resolves the
                    // XML path from this module; the lock keeps another request from changing it
                    // in between.
                    lock (_syncRoot)
                    {
                        Context = baseModule;
                        ServiceDBs = this.ServiceDBs;
                    }
                    if (ServiceDBs != null && ServiceDBs.Count > 0)
                    {
                        foreach (string ShareItem in shareItemd)
                        {
                            if (!string.IsNullOrEmpty(ShareItem))
                            {
                                // Tokens are compared after ToLower on both sides, so "Twitter" in
                                // the setting matches a "twitter" token. A token listed twice in
                                // the setting runs its service twice.
                                if (ServiceDBs.Exists(r => r.Token.ToLower() == ShareItem.ToLower()))
                                {
                                    ServiceDB serviceDB = ServiceDBs.Find(r => r.Token.ToLower() == ShareItem.ToLower());
                                    if (serviceDB != null && !string.IsNullOrEmpty(serviceDB.Token))
                                    {
                                        // The type named in the XML must implement iShare, or the
                                        // cast throws.
                                        iShare iSend = (iShare)Activator.CreateInstance(serviceDB.assemblyName, serviceDB.typeName).Unwrap();
                                        if (iSend != null && !string.IsNullOrEmpty(serviceDB.Name))
                                        {
                                            bool result = iSend.Execute(baseModule, Article);
                                            // One successful service is enough to return true, and
                                            // the loop still runs the remaining services.
                                            if (result)
                                            {
                                                flag = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return flag;
        }
    }
}
