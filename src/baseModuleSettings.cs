/*
 * Gives blog screens their module-level and page-level settings, each read once and cached, plus a
 * merged view of both and empty hooks for loading and saving settings.
 */
using System.Collections;
using DotNetNuke.Framework;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Modules.Actions;
using DotNetNuke.Common;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Entities.Icons;
using DotNetNuke.Entities.Users;
using System.ComponentModel;

namespace NorteNor.Modules.xBlog
{
    public class baseModuleSettings
        : basePortalModule
    {
        #region Property

        /// <summary>
        /// ModuleSettings
        /// </summary>
        private Hashtable _moduleSettings;
        public Hashtable ModuleSettings
        {
            get
            {
                // Read on first access and then kept for the life of this control instance, so
                // later changes in the store are not seen through this property.
                if (_moduleSettings == null)
                    _moduleSettings = new ModuleController().GetModuleSettings(base.ModuleId);

                return _moduleSettings;
            }
        }

        /// <summary>
        /// TabModuleSettings
        /// </summary>
        private Hashtable _tabModuleSettings;
        public Hashtable TabModuleSettings
        {
            get
            {
                // Same lazy caching, keyed by the tab module ID of this particular page placement.
                if (_tabModuleSettings == null)
                    _tabModuleSettings = new ModuleController().GetTabModuleSettings(base.TabModuleId);

                return _tabModuleSettings;
            }
        }


        /// <summary>
        /// Settings
        /// </summary>
        private Hashtable _settings;
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Hashtable Settings
        {
            get
            {
                if (_settings == null)
                {
                    // Page-level settings are copied first and module-level settings second, so a
                    // key present in both keeps the module value; for example PageSize 10 on the
                    // page and 20 on the module yields 20.
                    _settings = new Hashtable();
                    foreach (string key in this.TabModuleSettings.Keys)
                    {
                        _settings[key] = this.TabModuleSettings[key];
                    }
                    foreach (string key in this.ModuleSettings.Keys)
                    {
                        _settings[key] = this.ModuleSettings[key];
                    }
                }

                return _settings;
            }
        }

        #endregion

        #region constructor
        /// <summary>
        /// Empty virtual hooks for derived screens to override; this class never calls them itself.
        /// </summary>
        public virtual void LoadSettings()
        {
        }

        public virtual void UpdateSettings()
        {
        }

        #endregion
    }
}
