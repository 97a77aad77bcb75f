/*
 * Builds and saves an editor page for extra module options described by an XML file, picked
 * through the ConfigName request value. ConfigPath resolves that name to a file under the module's
 * Resource/xml folder. Two lazily loaded properties read the option list and the config header
 * from that file through XmlFormat. On every request the outer repeater gets one row per distinct
 * group, and each row fills an inner repeater that adds one input control per option, prefilled
 * from the stored module setting. The update button writes each value back as a module setting
 * keyed by config name and option name, then redirects.
 */
namespace NorteNor.Modules.xBlog
{
    using NorteNor.Modules.xBlog.WebControls;
    using System;
    using System.Collections.Generic;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using DotNetNuke.Entities.Modules;

    /// <summary>
    /// 配置管理 Static
    /// </summary>
    public class Manager_Extend_Settings : basePortalModule
    {
        /// <summary>
        /// Controls from the page markup; BindGroupsToPage makes divOptions visible only when the
        /// XML file yields at least one option.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlGenericControl divOptions;
        protected Repeater RepeaterGroup;
        protected Button cmdUpdate;
        protected Button cmdCancel;

        /// <summary>
        /// 提示信息 
        /// </summary>

        private MessageTips mTips = new MessageTips();
        /// <summary>
        /// Static, so one ModuleController instance is shared by every request and every page
        /// instance.
        /// </summary>
        private static ModuleController controller = new ModuleController();

        /// <summary>
        /// 名称
        /// </summary>
        public string ConfigName = WebHelper.GetStringParam(HttpContext.Current.Request, "ConfigName", "", true);

        /// <summary>
        /// 配置文件
        /// </summary>
        public string ConfigPath
        {
            get
            {
                string baseFolder = System.IO.Path.GetFullPath(Server.MapPath(String.Format("{0}Resource/xml/", ModulePath)));
                // Forces exactly one trailing separator; without it a sibling folder whose name
                // starts with the same text, such as xml2, would pass the prefix test below.
                baseFolder = baseFolder.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
                string filePath = System.IO.Path.GetFullPath(System.IO.Path.Combine(baseFolder, String.Format("{0}.xml", ConfigName)));
                // A file outside the xml folder yields an empty path, which File.Exists rejects,
                // so both option properties stay empty.
                if (!filePath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase))
                {
                    return string.Empty;
                }
                return filePath;
            }
        }

        private List<SettingEntity> _Setting_ExtendSettingDB = new List<SettingEntity>();
        /// <summary>
        /// 扩展配置信息
        /// </summary>
        public List<SettingEntity> Setting_ExtendSettingDB
        {
            get
            {
                // Cached per page instance, but an empty list counts as not loaded, so a file with
                // no options is read again on every access.
                if (_Setting_ExtendSettingDB == null || _Setting_ExtendSettingDB.Count <= 0)
                {
                    string xmlFile = ConfigPath;
                    if (System.IO.File.Exists(xmlFile))
                    {
                        XmlFormat xf = new XmlFormat(xmlFile);
                        _Setting_ExtendSettingDB = xf.ToList<SettingEntity>();
                    }
                }
                return _Setting_ExtendSettingDB;
            }
        }

        ExtendConfigDB _ExtendConfig = new ExtendConfigDB();
        /// <summary>
        /// 扩展属性
        /// </summary>
        public ExtendConfigDB ExtendConfig
        {
            get
            {
                // The header counts as loaded only once Name is non-empty; ToItem returns a fresh
                // object with an empty Name when no Config node matches, so such a file is re-read
                // on each access.
                if (_ExtendConfig == null || string.IsNullOrEmpty(_ExtendConfig.Name))
                {
                    string xmlFile = ConfigPath;
                    if (System.IO.File.Exists(xmlFile))
                    {
                        XmlFormat xf = new XmlFormat(xmlFile);
                        _ExtendConfig = xf.ToItem<ExtendConfigDB>();
                    }
                }
                return _ExtendConfig;
            }
        }

        /// <summary>
        /// 数据绑定
        /// </summary>
        private void BindDataToPage()
        {
        }

        /// <summary>
        /// 字段标题解析
        /// </summary>
        /// <param name="Content"></param>
        /// <param name="ClassName"></param>
        /// <param name="ControlName"></param>
        /// <returns></returns>
        public string ViewTitleSpan(String Content, String ClassName, String ControlName)
        {
            // Each attribute is written only when its value is non-empty; for example Title, x and
            // an empty control name give a label with no for attribute around a span with class x.
            return string.Format("<label  {2}><span {1} >{0}</span></label>", Content, (!String.IsNullOrEmpty(ClassName)) ? "class=\"" + ClassName + "\"" : "", (!String.IsNullOrEmpty(ControlName)) ? "for=\"" + ControlName + "\"" : "");
        }

        /// <summary>
        /// 设置数据
        /// </summary>
        private void SetDataItem()
        {
            SetThemeSettings();
        }

        /// <summary>
        /// 设置主题配置 
        /// </summary>
        private void SetThemeSettings()
        {
            // Writes one module setting per option under a key such as Theme.Color for config
            // Theme and option Color; RepeaterOptions_ItemDataBound reads the same key format, so
            // the two must stay in step.
            List<SettingEntity> ExtendSettings = Setting_ExtendSettingDB;
            if (ExtendSettings != null && ExtendSettings.Count > 0)
            {
                ControlHelper ch = new ControlHelper(ModuleId);
                foreach (SettingEntity Item in ExtendSettings)
                {
                    string Key = string.Format("{0}.{1}", ExtendConfig.Name, Item.Name);
                    // GetWebFormValue receives the option and this page to get the submitted
                    // value, which depends on Page_Load having rebuilt the option controls in this
                    // same postback.
                    controller.UpdateModuleSetting(ModuleId, Key, ControlHelper.GetWebFormValue(Item, this));
                }
            }
        }

        #region 重写基类 Base

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!IsPostBack)
                {
                    BindDataToPage();
                }
                // Runs on postbacks too: the option inputs are added dynamically during data
                // binding, so they must be rebuilt on every request to exist when the update
                // handler runs.
                BindGroupsToPage();
            }
            catch (Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }

        #endregion

        #region 事件 Event

        protected void cmdUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                // Saving comes first; if it throws, the catch skips the message, the sync and the
                // redirect.
                SetDataItem();
                mTips.LoadMessage("UpdateSettingsSuccess", MessageTips.EnumTips.succeed, this, "");

                //可在编辑扩展配置后自动清空核心配置的缓存
                SynchronizeModule();

                // Passing false for endResponse lets the request finish instead of aborting the
                // thread; ConfigName in the URL reopens the same file.
                Response.Redirect(xUrl("ConfigName", ConfigName, Token), false);
            }
            catch (Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }

        protected void cmdCancel_Click(object sender, EventArgs e)
        {
            try
            {
                Response.Redirect(xUrl("Setting"), false);
            }
            catch (Exception exc) //Module failed to load
            {
                ProcessModuleLoadException(exc);
            }
        }

        #endregion

        #region 分类绑定 Category

        /// <summary>
        /// 绑定项组
        /// </summary>
        private void BindGroupsToPage()
        {
            // Collects distinct group names in first-seen order; groups A, B, A give two rows, A
            // then B.
            List<SettingEntity> ExtendSettings = Setting_ExtendSettingDB;

            if (ExtendSettings != null && ExtendSettings.Count > 0)
            {
                List<KeyValueEntity> dt = new List<KeyValueEntity>();
                foreach (SettingEntity ItemSetting in ExtendSettings)
                {
                    if (!dt.Exists(r1 => r1.Key == ItemSetting.Group))
                    {
                        dt.Add(new KeyValueEntity(ItemSetting.Group, ""));
                    }
                }
                if (dt != null && dt.Count > 0)
                {
                    RepeaterGroup.DataSource = dt;
                    RepeaterGroup.DataBind();
                }
                divOptions.Visible = true;
            }
        }


        /// <summary>
        /// 绑定项组
        /// </summary>
        private void BindOptionsToPage(Repeater RepeaterOptions, string Group, out int OptionCount)
        {
            OptionCount = 0;

            List<SettingEntity> ExtendSettings = Setting_ExtendSettingDB;

            if (ExtendSettings != null && ExtendSettings.Count > 0)
            {
                // Exact, case-sensitive match on Group; because groups come from this same list,
                // each bound group normally has at least one option.
                ExtendSettings = ExtendSettings.FindAll(r1 => r1.Group == Group);

                OptionCount = ExtendSettings.Count;

                RepeaterOptions.DataSource = ExtendSettings;
                RepeaterOptions.DataBind();
            }
        }

        #endregion

        protected void RepeaterOptions_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                SettingEntity item = (SettingEntity)e.Item.DataItem;
                string Key = string.Format("{0}.{1}", ExtendConfig.Name, item.Name);
                // Replaces the XML default with the stored value when one exists; this changes the
                // cached SettingEntity itself, so later reads in this request see the stored
                // value.
                item.DefaultValue = Settings[Key] != null ? Convert.ToString(Settings[Key]) : item.DefaultValue;

                PlaceHolder ThemePH = (PlaceHolder)e.Item.FindControl("ThemePH") as PlaceHolder;
                ControlHelper ch = new ControlHelper(this);

                ch.IconPath = "Extends";
                ThemePH.Controls.Add(ch.ViewControl(item));
                Literal liTitle = (Literal)e.Item.FindControl("liTitle") as Literal;
                // Falls back to the option's Name when no Alias is set; the for attribute uses the
                // id from ViewControlID so the label points at the generated input.
                liTitle.Text = string.Format("<label class=\"col-sm-3 control-label\" for=\"{1}\">{0}:</label>", !string.IsNullOrEmpty(item.Alias) ? item.Alias : item.Name, ch.ViewControlID(item));
                if (!string.IsNullOrEmpty(item.Description))
                {
                    Literal liHelp = (Literal)e.Item.FindControl("liHelp") as Literal;
                    liHelp.Text = string.Format("<span class=\"help-block\"><i class=\"fa fa-info-circle\"></i> {0}</span>", item.Description);
                }
            }
        }

        protected void RepeaterGroup_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            // Header, footer and separator rows carry no data item and are skipped.
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                Repeater RepeaterOptions = (Repeater)e.Item.FindControl("RepeaterOptions") as Repeater;
                KeyValueEntity value = (KeyValueEntity)e.Item.DataItem;
                int OptionCount = 0;
                BindOptionsToPage(RepeaterOptions, value.Key, out OptionCount);
                // A group whose filter finds no options is hidden instead of showing an empty
                // block.
                if (OptionCount == 0)
                {
                    e.Item.Visible = false;
                }
            }
        }

    }
}
