/*
 * Implements DotNetNuke module export and import of module settings as XML. ExportModule collects
 * the module's settings as name–value entities and passes them to XmlFormat, together with the
 * ArticleEntity.xml mapping file under the module path. ImportModule parses such XML back into
 * entities and writes each setting to the module.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DotNetNuke.Common;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Security;
using DotNetNuke.Services.FileSystem;
using DotNetNuke.Entities.Users;
using DotNetNuke.Instrumentation;
using DotNetNuke.Security.Roles;

using NorteNor.Modules.xBlog;
using System.Web;

using MiniExcelLibs;

namespace NorteNor.Modules.xBlog
{
    /// <summary>
    /// portable interface
    /// </summary>
    public class baseControllerDashBoard : DotNetNuke.Entities.Modules.IPortable
    {
        public string ExportModule(int ModuleID)
        {
            string myOut = string.Empty;
            ImportExportHelper obj = new ImportExportHelper();
            obj.ModuleID = ModuleID;

            List<ArticleEntity> Artlist = new List<ArticleEntity>();
            List<GallerySettingsEntity> Settinglist = new List<GallerySettingsEntity>();
            

            foreach (string s in obj.DNNGallery_Settings.Keys)
            {
                // Each setting name is added only once, and the first value seen for a name is
                // kept.
                if (!(Settinglist.Exists(r1 => r1.SettingName == s)))
                    Settinglist.Add(new GallerySettingsEntity(s, Convert.ToString(obj.DNNGallery_Settings[s])));
            }

            XmlFormat xml = new XmlFormat(HttpContext.Current.Server.MapPath(string.Format("{0}Resource/xml/ArticleEntity.xml", obj.ModulePath)));
            myOut += xml.ToXml(Artlist, Settinglist);
            return myOut;


        }

        public void ImportModule(int ModuleID, string Content, string Version, int UserId)
        {
            ImportExportHelper obj = new ImportExportHelper();
            obj.ModuleID = ModuleID;
            obj.UserId = UserId;

            // Empty or null content imports nothing. Otherwise each setting in the XML is written
            // in turn through UpdateModuleSetting.
            if (!string.IsNullOrEmpty(Content))
            {
                XmlFormat format = new XmlFormat();
                format.XmlDoc.LoadXml(Content);
                List<GallerySettingsEntity> Settinglist = format.ToList<GallerySettingsEntity>();

                foreach (GallerySettingsEntity item in Settinglist)
                {
                    obj.UpdateModuleSetting(item.SettingName, item.SettingValue);
                }

            }


        }
    }
}
