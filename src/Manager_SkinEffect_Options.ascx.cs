/*
 * Shows and saves the per-module options of the skin effect described by Setting_SkinEffectDB. It
 * offers a drop-down of the theme folders found under that effect's Themes directory, a thumbnail
 * preview, and one editor control per setting, arranged in groups. Page_Load fills the name,
 * description and theme list only on the first request. It rebuilds the group and option repeaters
 * on every request, because the editors are added at run time and must exist again before
 * cmdUpdate_Click reads their values. Saving stores each setting under a key built from the effect
 * name and the setting name, then stores the chosen theme name.
 */
#region Using
using System;
using System.Collections.Generic;

using System.Web;
using System.IO;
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
    public class Manager_SkinEffect_Options : basePortalModule
    {
        /// <summary>
        /// Its text is also the prefix of every setting key read in RepeaterOptions_ItemDataBound
        /// and written in SetThemeSettings. On a postback those keys depend on the label keeping,
        /// through view state, the text set on the first load.
        /// </summary>
        protected Label lblEffectName;
        protected Label lblEffectDescription;
        protected DropDownList ddlThemeName;
        protected Image imgThemeThumbnails;
        protected HiddenField hfThemeThumbnails;
        protected HtmlGenericControl divOptions;
        protected Repeater RepeaterGroup;
        protected Button cmdUpdate;
        protected Button cmdCancel;

        #region Page Load Events

        MessageTips mTips = new MessageTips();
        static ModuleController controller = new ModuleController();

        /// <summary>
        /// The Themes folder is created when absent, so GetDirectories returns an empty array
        /// instead of throwing. In that case the drop-down is left unbound and kvds stays empty.
        /// </summary>
        private void BindDataToPage()
        {
            XmlDBEntity item = Setting_SkinEffectDB;
            if (item != null && !string.IsNullOrEmpty(item.Name))
            {
                lblEffectName.Text = item.Name;
                lblEffectDescription.Text = item.Description;
                string path = string.Format("{0}SkinEffects/{1}/Themes/", Server.MapPath(ModulePath), item.Name);
                DirectoryInfo di = new DirectoryInfo(path);
                if (!di.Exists) di.Create();
                DirectoryInfo[] subDir = di.GetDirectories();
                List<KeyValueEntity> kvds = new List<KeyValueEntity>();
                if (subDir != null && subDir.Length > 0)
                {
                    foreach (DirectoryInfo subFile in subDir)
                    {
                        KeyValueEntity kvd = new KeyValueEntity();
                        kvd.Key = subFile.Name;

                        // A theme's thumbnail is the image.jpg inside its own folder when that
                        // file exists locally. Otherwise the value falls back to the same relative
                        // path under a fixed remote host.
                        FileInfo fi = new FileInfo(MapPath(string.Format("{0}SkinEffects/{1}/Themes/{2}/image.jpg", ModulePath, item.Name, subFile.Name)));
                        if (fi.Exists)
                            kvd.Value = string.Format("{0}SkinEffects/{1}/Themes/{2}/image.jpg", ModulePath, item.Name, subFile.Name);
                        else
                            kvd.Value = string.Format("http://www.skinassets.example/DesktopModules/NorteNor_xBlog/SkinEffects/{0}/Themes/{1}/image.jpg", item.Name, subFile.Name);

                        kvds.Add(kvd);
                    }
                    WebHelper.BindList<KeyValueEntity>(ddlThemeName, kvds, "Key", "Value");
                }
                WebHelper.SelectedListByText(ddlThemeName, Settings_SkinEffectThemeName);

                // The preview appears only once a theme name has been saved. When no folder
                // matches, ImageUrl becomes an empty string, and any URL that fails to load is
                // swapped in the browser for the module's no_image.png.
                if (!string.IsNullOrEmpty(Settings_SkinEffectThemeName))
                {
                    imgThemeThumbnails.Attributes.Add("onError", string.Format("this.src='{0}Resource/images/no_image.png'", ModulePath));
                    imgThemeThumbnails.ToolTip = Settings_SkinEffectThemeName;
                    // Matching is a case-insensitive comparison of the whole folder name, so a
                    // saved name of "Blue" does not match a folder "DarkBlue".
                    KeyValueEntity kvd = kvds.Find(r1 => string.Equals(r1.Key, Settings_SkinEffectThemeName, StringComparison.CurrentCultureIgnoreCase));
                    imgThemeThumbnails.ImageUrl = (kvd != null ? kvd.Value.ToString() : "");
                    imgThemeThumbnails.Visible = true;
                }
            }
        }

        /// <summary>
        /// Adds the class and for attributes only when their arguments are non-empty. For example,
        /// ("Name", "", "txtName") gives a label with for="txtName" around a span with no class
        /// attribute that holds Name.
        /// </summary>
        public string ViewTitleSpan(string Content, string ClassName, string ControlName)
        {
            return string.Format("<label  {2}><span {1} >{0}</span></label>", Content, !string.IsNullOrEmpty(ClassName) ? string.Format("class=\"{0}\"", ClassName) : "", !string.IsNullOrEmpty(ControlName) ? string.Format("for=\"{0}\"", ControlName) : "");
        }

        /// <summary>
        /// Writes the option values first, then the theme name. When the drop-down is empty,
        /// SelectedIndex is -1 and the stored theme name is left as it was.
        /// </summary>
        private void SetDataItem()
        {
            SetThemeSettings();
            if (ddlThemeName.SelectedIndex >= 0)
                UpdateModuleSetting("xBlog_SkinEffectThemeName", ddlThemeName.Items[ddlThemeName.SelectedIndex].Text);
        }

        /// <summary>
        /// Saves nothing when the effect declares no settings. Otherwise each value is taken from
        /// this page by ControlHelper.GetWebFormValue and stored under the same effect-scoped key
        /// that RepeaterOptions_ItemDataBound reads back.
        /// </summary>
        private void SetThemeSettings()
        {
            List<SettingEntity> settings = Setting_SkinEffectSettingDB;
            if (settings != null && settings.Count > 0)
            {
                ControlHelper ch = new ControlHelper(ModuleId);
                foreach (SettingEntity itemSetting in settings)
                {
                    controller.UpdateModuleSetting(ModuleId, SettingsFormat(lblEffectName.Text, itemSetting.Name), ControlHelper.GetWebFormValue(itemSetting, this));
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
                // which the catch block below would otherwise report as an error.
                Response.Redirect(xUrl("Effect_Options"), false);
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

                Response.Redirect(xUrl("Effect_List"), false);
            }
            catch (Exception exc)
            {
                this.ProcessModuleLoadException(exc);
            }
        }
        #endregion

        #region Bind Group and Options Event

        /// <summary>
        /// When the effect declares no groups, they are derived from the distinct Group values of
        /// its settings, in first-seen order. For settings grouped General, Color, General, the
        /// repeater gets General then Color. Names compare case-sensitively, so "color" and "Color"
        /// become two groups. divOptions is made visible only when at least one group results.
        /// </summary>
        private void BindGroupsToPage()
        {
            List<GroupEntity> groups = Setting_SkinEffectGroupDB;
            if (groups == null || !(groups.Count > 0))
            {
                if (groups == null) groups = new List<GroupEntity>();
                foreach (SettingEntity ItemSetting in Setting_SkinEffectSettingDB)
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
        /// inner repeater stays unbound, when the effect has no settings.
        /// </summary>
        private void BindOptionsToPage(Repeater RepeaterOptions, string Group, out int OptionCount)
        {
            OptionCount = 0;
            List<SettingEntity> items = Setting_SkinEffectSettingDB;
            if (items != null && items.Count > 0)
            {
                items = items.FindAll(r1 => r1.Group == Group);
                OptionCount = items.Count;
                RepeaterOptions.DataSource = items;
                RepeaterOptions.DataBind();
            }
        }


        /// <summary>
        /// Replaces the entity's DefaultValue with the stored module setting when one exists, so
        /// the entity handed to ControlHelper.ViewControl carries the saved value instead of the
        /// declared one. The title's for attribute comes from ViewControlID so it matches that
        /// editor. The alias is shown in place of the name when present.
        /// </summary>
        protected void RepeaterOptions_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                SettingEntity item = e.Item.DataItem as SettingEntity;
                string settingKey = SettingsFormat(lblEffectName.Text, item.Name);
                item.DefaultValue = Settings[settingKey] != null ? Convert.ToString(Settings[settingKey]) : item.DefaultValue;

                PlaceHolder ph = e.Item.FindControl("ThemePH") as PlaceHolder;

                ControlHelper ch = new ControlHelper(this);
                ch.IconPath = "SkinEffects";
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
        /// Hides a group row when none of the settings belong to it. This happens when the groups
        /// come from Setting_SkinEffectGroupDB and a listed group has no settings.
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
