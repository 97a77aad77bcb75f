/*
 * Shows and saves the per-module options of the active skin named in module settings. There is one
 * editor control per entry of Setting_SkinSettingDB, grouped by Setting_SkinGroupDB or, when that
 * is empty, by the settings' own group names. The repeaters are rebuilt on every request,
 * postbacks included, because the editors are added at run time and must exist again before
 * cmdUpdate_Click collects their values. Each value is stored under a key built from the skin name
 * and the setting name. Saving returns to the Skin_Options view; cancelling goes to Skin_Skin.
 */
#region Using
using System;
using System.Collections.Generic;

using System.Web;
using System.Security.Cryptography;
using System.Web.Caching;
using System.Web.Security;
using System.Web.Services;

using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.XPath;
using System.Text.RegularExpressions;

using DataAccessLayer.Context;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using DotNetNuke;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Common;
using DotNetNuke.Common.Lists;

using DotNetNuke.Entities.Users;
using DotNetNuke.Entities.Profile;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Tabs;
using DotNetNuke.Entities.Icons;

using DotNetNuke.Web.UI;
using DotNetNuke.Web;
using DotNetNuke.Web.UI.WebControls;
using DotNetNuke.Web.Client;
using DotNetNuke.Web.Client.ClientResourceManagement;
#endregion

using DotNetNuke.Framework;

using DotNetNuke.Modules.xBlog.Components;
using DotNetNuke.Services.Log.EventLog;

using NorteNor.Modules.xBlog;
using DotNetNuke.Services.Exceptions;
using BlogML;

namespace NorteNor.Modules.xBlog
{
    public class Manager_Skin_Options : basePortalModule
    {
        protected HtmlGenericControl divOptions;
        protected Repeater RepeaterGroup;
        protected Button cmdUpdate;
        protected Button cmdCancel;

        #region Page Load Events

        MessageTips mTips = new MessageTips();
        /// <summary>
        /// One ModuleController shared by every instance of this control, used here only by
        /// SetThemeSettings.
        /// </summary>
        static ModuleController controller = new ModuleController();

        private void BindDataToPage()
        {
          
        }

        public string ViewTitleSpan(string Content, string ClassName, string ControlName)
        {
            return string.Format("<label  {2}><span {1} >{0}</span></label>", Content,
                !string.IsNullOrEmpty(ClassName) ? string.Format("class=\"{0}\"", ClassName) : "",
                !string.IsNullOrEmpty(ControlName) ? string.Format("for=\"{0}\"", ControlName) : "");
        }

        private void SetDataItem()
        {
            SetThemeSettings();
        }

        /// <summary>
        /// Writes nothing when the skin declares no settings. Otherwise each value is taken from
        /// this page by ControlHelper.GetWebFormValue and saved under a key scoped by
        /// Settings_SkinName. RepeaterOptions_ItemDataBound reads that same key back, so both must
        /// keep building it the same way.
        /// </summary>
        private void SetThemeSettings()
        {
            List<SettingEntity> settings = Setting_SkinSettingDB;
            if (settings != null && settings.Count > 0)
            {
                ControlHelper ch = new ControlHelper(ModuleId);
                foreach (SettingEntity itemSetting in settings)
                {
                    controller.UpdateModuleSetting(ModuleId, SettingsFormat(Settings_SkinName, itemSetting.Name), ControlHelper.GetWebFormValue(itemSetting, this));
                }
            }
        }


        #endregion


        #region Event Bind

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!IsPostBack)
                {
                    this.BindDataToPage();
                }
                this.BindGroupsToPage();
            }
            catch (Exception exc) 
            {
                this.ProcessModuleLoadException(exc);
            }
        }

        protected void cmdUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                this.SetDataItem();

                this.mTips.LoadMessage("UpdateSettingsSuccess", EnumTips.Success, this, new String[] { "" });

                this.SynchronizeModule();

                // Passing false keeps the response from being ended by a ThreadAbortException,
                // which the catch block would otherwise report as an error.
                Response.Redirect(xUrl("Skin_Options"), false);
            }
            catch (Exception exc)
            {
                this.ProcessModuleLoadException(exc);
            }
        }

        protected void cmdCancel_Click(object sender, EventArgs e)
        {
            try
            {

                Response.Redirect(xUrl("Skin_Skin"), false);
            }
            catch (Exception exc)
            {
                this.ProcessModuleLoadException(exc);
            }
        }
        #endregion

        #region Bind Group and Options Event

        /// <summary>
        /// When the skin declares no groups, they are derived from the distinct Group values of its
        /// settings, in first-seen order. For settings grouped Layout, Color, Layout, the repeater
        /// gets Layout then Color. Names compare case-sensitively, so "color" and "Color" become
        /// separate groups. divOptions is made visible only when at least one group results.
        /// </summary>
        private void BindGroupsToPage()
        {
            List<GroupEntity> groups = Setting_SkinGroupDB;
            if (groups == null || !(groups.Count > 0))
            {
                if (groups == null) groups = new List<GroupEntity>();
                foreach (SettingEntity ItemSetting in Setting_SkinSettingDB)
                {
                    if (!groups.Exists(r1 => r1.Name == ItemSetting.Group))
                    {
                        groups.Add(new GroupEntity() { Name = ItemSetting.Group });
                    }
                }
            }
            if (groups != null && groups.Count > 0)
            {
                RepeaterGroup.DataSource = groups;
                RepeaterGroup.DataBind();
                divOptions.Visible = true;
            }

        }

        /// <summary>
        /// OptionCount reports how many settings carry exactly this group name. It stays 0, and the
        /// inner repeater stays unbound, when the skin has no settings.
        /// </summary>
        private void BindOptionsToPage(Repeater RepeaterOptions, string Group, out int OptionCount)
        {
            OptionCount = 0;
            List<SettingEntity> items = Setting_SkinSettingDB;
            if (items != null && items.Count > 0)
            {
                items = items.FindAll(r1 => r1.Group == Group);
                OptionCount = items.Count;
                RepeaterOptions.DataSource = items;
                RepeaterOptions.DataBind();

            }
        }


        /// <summary>
        /// Replaces DefaultValue with the stored module setting when one exists, so the entity
        /// passed to ControlHelper.ViewControl carries the saved value. The label's for attribute
        /// comes from ViewControlID so it matches that editor. IconPath is "Skins" here, as against
        /// "SkinEffects" for effects.
        /// </summary>
        protected void RepeaterOptions_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                SettingEntity item = e.Item.DataItem as SettingEntity;
                string settingKey = SettingsFormat(Settings_SkinName, item.Name);
                item.DefaultValue = Settings[settingKey] != null ? Convert.ToString(Settings[settingKey]) : item.DefaultValue;

                PlaceHolder ph = e.Item.FindControl("ThemePH") as PlaceHolder;

                ControlHelper ch = new ControlHelper(this);
                ch.IconPath = "Skins";
                ph.Controls.Add(ch.ViewControl(item));


                Literal liTitle = e.Item.FindControl("liTitle") as Literal;
                liTitle.Text = string.Format("<label class=\"col-sm-3 control-label\" for=\"{1}\">{0}:</label>", !string.IsNullOrEmpty(item.Alias) ? item.Alias : item.Name, ch.ViewControlID(item));

                //HelpTips
                if (!string.IsNullOrEmpty(item.Description))
                {
                    Literal liHelp = e.Item.FindControl("liHelp") as Literal;
                    liHelp.Text = string.Format("<span class=\"help-block\"><i class=\"fa fa-info-circle\"></i> {0}</span>", item.Description);
                }
            }
        }

        /// <summary>
        /// Hides a group row when none of the skin's settings belong to it, as when a group listed
        /// in Setting_SkinGroupDB has no settings.
        /// </summary>
        protected void RepeaterGroup_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                Repeater RepeaterOptions = e.Item.FindControl("RepeaterOptions") as Repeater;
                GroupEntity item = e.Item.DataItem as GroupEntity;
                int OptionCount = 0;
                this.BindOptionsToPage(RepeaterOptions, item.Name, out OptionCount);

                if (OptionCount == 0)
                {
                    e.Item.Visible = false;
                }
            }
        }
        #endregion
    }
}
