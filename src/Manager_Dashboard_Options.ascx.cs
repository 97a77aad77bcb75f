/*
 * Renders the theme and option editor for the currently configured effect and saves the editor's
 * values back to module settings. Page_Init fills the theme drop-down and preview from the
 * effect's theme folders. It also builds one repeater block per option group, with an input per
 * setting, and loads a settings sub-control into PhContent that depends on the effect's list type.
 * On update the sub-control saves first. Then each effect option and the chosen theme name are
 * written under keys made by SettingsFormat, which are the same keys RepeaterOptions_ItemDataBound
 * reads to prefill the inputs. Both buttons return to the Effect_Options view.
 */
using DotNetNuke.Services.Exceptions;
using System;
using System.IO;
using System.Collections.Generic;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Services.Localization;
using System.Web.UI.WebControls;
using System.Web.UI;

namespace NorteNor.Modules.xBlog
{
    /// <summary>
    /// The Settings Manager View Control for the module
    /// </summary>
    public partial class Manager_Dashboard_Options : basePortalModule
    {
        MessageTips mTips = new MessageTips();

        /// <summary>
        /// Shared across all instances of this page; SetThemeSettings writes every effect option
        /// through it.
        /// </summary>
        private static ModuleController controller = new ModuleController();

        #region "Private Methods"

        /// <summary>
        /// Fills ddlThemeName with one entry per subfolder of the effect's Themes folder, keyed by
        /// folder name, with a preview image URL as the value. It then selects and previews the
        /// saved theme. Nothing is bound when no effect is configured.
        /// </summary>
        private void BindDataToPage()
        {
            #region "获取主题效果"
            XmlDBEntity db = this.Setting_EffectDB;

            if (db != null && !string.IsNullOrEmpty(db.Name))
            {
                string themePath = string.Format("{0}Effects/{1}/Themes/", Server.MapPath(this.ModulePath), db.Name);

                DirectoryInfo dirInfo = new DirectoryInfo(themePath);

                // Creating a missing Themes folder means GetDirectories returns an empty array
                // instead of throwing.
                if (!dirInfo.Exists)
                {
                    dirInfo.Create();
                }

                DirectoryInfo[] dirArr = dirInfo.GetDirectories();

                List<KeyValueEntity> kList = new List<KeyValueEntity>();

                if (dirArr != null && dirArr.Length > 0)
                {
                    foreach (DirectoryInfo dir in dirArr)
                    {
                        KeyValueEntity item = new KeyValueEntity();
                        item.Key = dir.Name;

                        FileInfo image = new System.IO.FileInfo(MapPath(string.Format("{0}Effects/{1}/Themes/{2}/image.jpg", this.ModulePath, db.Name, dir.Name)));

                        // Uses the theme's local image.jpg when it exists, otherwise a remote copy
                        // at the same effect and theme path.
                        if (image.Exists)
                            item.Value = string.Format("{0}Effects/{1}/Themes/{2}/image.jpg", this.ModulePath, db.Name, dir.Name);
                        else
                            item.Value = string.Format("http://www.vendor.example/DesktopModules/NorteNor_xBlog/Effects/{0}/Themes/{1}/image.jpg", db.Name, dir.Name);

                        kList.Add(item);
                    }

                    // Binding happens only when at least one theme folder exists.
                    WebHelper.BindList(ddlThemeName, kList, "Key", "Value");
                }

                WebHelper.SelectedListByText(this.ddlThemeName, Settings_EffectThemeName);

                if (!string.IsNullOrEmpty(Settings_EffectThemeName))
                {
                    // If the preview URL fails to load in the browser, the onError handler swaps
                    // in the module's no_image.png.
                    imgThemeThumbnails.Attributes.Add("onError", string.Format("this.src='{0}Resource/images/no_image.png'", ModulePath));
                    imgThemeThumbnails.ToolTip = Settings_EffectThemeName;
                    // Picks the theme whose folder name equals the saved name, ignoring case. For
                    // example, a saved name "blue" matches "Blue" but not "DarkBlue". When nothing
                    // matches, ImageUrl stays empty and the onError placeholder shows.
                    var imgItem = kList.Find(r1 => string.Equals(r1.Key, Settings_EffectThemeName, StringComparison.CurrentCultureIgnoreCase));
                    imgThemeThumbnails.ImageUrl = imgItem != null ? imgItem.Value.ToString() : string.Empty;
                    imgThemeThumbnails.Visible = true;
                }
            }
            #endregion
        }

        /// <summary>
        /// Wraps content in a span inside a label and omits empty attributes. For example, ("Name",
        /// "lbl", "txt") gives &lt;label  for="txt"&gt;&lt;span class="lbl"
        /// &gt;Name&lt;/span&gt;&lt;/label&gt;, and two empty names give bare tags.
        /// </summary>
        public string ViewTitleSpan(string Content, string ClassName, string ControlName)
        {
            return string.Format("<label  {2}><span {1} >{0}</span></label>", Content, !string.IsNullOrEmpty(ClassName) ? string.Format("class=\"{0}\"", ClassName) : "", !string.IsNullOrEmpty(ControlName) ? string.Format("for=\"{0}\"", ControlName) : "");
        }

        /// <summary>
        /// Saves every effect option, then the theme name as the selected item's text, which
        /// BindDataToPage later matches with SelectedListByText.
        /// </summary>
        private void SetDataItem()
        {
            SetThemeSettings();
            if (this.ddlThemeName.SelectedIndex >= 0)
                UpdateModuleSetting("xBlog_EffectThemeName", this.ddlThemeName.Items[this.ddlThemeName.SelectedIndex].Text);
        }

        /// <summary>
        /// 设置方案设置
        /// </summary>
        private void SetThemeSettings()
        {
            // Each value is read from this page's posted form by ControlHelper.GetWebFormValue, so
            // it depends on the inputs that RepeaterOptions_ItemDataBound created during this
            // request.
            List<SettingEntity> sList = this.Setting_EffectSettingDB;

            if (sList != null && sList.Count > 0)
            {
                ControlHelper ch = new ControlHelper(this.ModuleId);

                foreach (SettingEntity item in sList)
                {
                    // The key must match the one built in RepeaterOptions_ItemDataBound, or saved
                    // values will not be shown again.
                    Manager_Dashboard_Options.controller.UpdateModuleSetting(this.ModuleId, SettingsFormat(this.Settings_EffectName, item.Name), ControlHelper.GetWebFormValue(item, this));
                }
            }
        }

        /// <summary>
        /// Chooses the settings sub-control from the effect's DataListOption, compared
        /// case-insensitively. Effect, effectcategory and rankinglist share the Effect control,
        /// archive and author share the DisplaySize control, and category and tags each have their
        /// own. Any other value loads nothing.
        /// </summary>
        private void BindContainer()
        {
            #region "获取主题容器"
            XmlDBEntity db = Setting_EffectDB;

            if (db != null && !string.IsNullOrEmpty(db.Name))
            {
                baseModuleSettings baseControl = new baseModuleSettings();
                string containerResx = string.Empty;
                baseControl.ID = "DashBoardOption";

                if (db.DataListOption.ToLower() == "effect")
                {
                    containerResx = "Manager_DashBoardOptionEffect.ascx";
                }
                else if (db.DataListOption.ToLower() == "effectcategory")
                {
                    containerResx = "Manager_DashBoardOptionEffect.ascx";
                }
                else if (db.DataListOption.ToLower() == "category")
                {
                    containerResx = "Manager_DashBoardOptionCategories.ascx";
                }
                else if (db.DataListOption.ToLower() == "archive")
                {
                    containerResx = "Manager_DashBoardOptionDisplaySize.ascx";
                }
                else if (db.DataListOption.ToLower() == "tags")
                {
                    containerResx = "Manager_DashBoardOptionTag.ascx";
                }
                else if (db.DataListOption.ToLower() == "author")
                {
                    containerResx = "Manager_DashBoardOptionDisplaySize.ascx";
                }
                else if (db.DataListOption.ToLower() == "rankinglist")
                {
                    containerResx = "Manager_DashBoardOptionEffect.ascx";
                }

                if (!string.IsNullOrEmpty(containerResx))
                {
                    // The control path is relative to this control's folder, and its resource file
                    // is the control file name plus ".resx".
                    String theControl = ResolveClientUrl(string.Format("{0}/{1}", TemplateSourceDirectory, containerResx));
                    baseControl = (baseModuleSettings)LoadControl(theControl);
                    baseControl.ModuleConfiguration = this.ModuleConfiguration;
                    baseControl.LocalResourceFile = Localization.GetResourceFile(this, string.Format("{0}.resx", containerResx));
                    // The control is added to PhContent, where cmdUpdate_Click later finds it as
                    // the first child, and only then asked to load its settings.
                    PhContent.Controls.Add(baseControl);
                    baseControl.LoadSettings();
                }
            }
            #endregion
        }

        #endregion

        #region "Event Handlers"

        /// <summary>
        /// Page_Load runs when the control is loaded
        /// </summary>
        protected void Page_Load(System.Object sender, EventArgs e)
        {
            try
            {

            }
            catch (Exception exc) //Module failed to load
            {
                ProcessModuleLoadException(exc);
            }
        }

        /// <summary>
        /// Rebuilds the theme list, the option inputs and the sub-control on every request,
        /// including postbacks, so they exist when cmdUpdate_Click reads posted values. Any
        /// exception from these steps goes to the platform's module-load handling.
        /// </summary>
        protected void Page_Init(object sender, EventArgs e)
        {
            try
            {
                BindDataToPage();
                BindGroupsToPage();
                BindContainer();
            }
            catch (Exception exc)
            {
                //Module failed to load
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }

        /// <summary>
        /// cmdUpdate_Click runs when the cmdUpdate Button control is clicked
        /// </summary>
        protected void cmdUpdate_Click(System.Object sender, EventArgs e)
        {
            try
            {
                // The sub-control saves its own settings first; when BindContainer loaded none,
                // this step is skipped.
                if (PhContent.Controls != null && PhContent.Controls.Count > 0)
                {
                    baseModuleSettings baseControl = PhContent.Controls[0] as baseModuleSettings;

                    if (baseControl != null)
                    {
                        baseControl.UpdateSettings();
                    }
                }

                SetDataItem();
                mTips.LoadMessage("UpdateSettingsSuccess", EnumTips.Success, this, "");

                this.SynchronizeModule();
                // Passing false to Redirect lets the current response finish instead of ending the
                // thread.
                Response.Redirect(xUrl("Effect_Options"), false);
            }
            catch (Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }

        /// <summary>
        /// cmdCancel_Click runs when the cmdCancel Button control is clicked
        /// </summary>
        protected void cmdCancel_Click(System.Object sender, EventArgs e)
        {
            try
            {
                Response.Redirect(xUrl("Effect_Options"), false);
            }
            catch (Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }

        #endregion

        #region "Private Methods"

        /// <summary>
        /// Binds one repeater row per option group. When the stored group list is empty, groups are
        /// derived from the settings' Group values, each name added once in first-seen order. For
        /// example, settings in groups A, B, A give groups A, B.
        /// </summary>
        private void BindGroupsToPage()
        {
            List<GroupEntity> gDB = this.Setting_EffectGroupDB;

            if (gDB == null || gDB.Count <= 0)
            {
                if (gDB == null) gDB = new List<GroupEntity>();
                foreach (SettingEntity ItemSetting in this.Setting_EffectSettingDB)
                {
                    if (!gDB.Exists(r1 => r1.Name == ItemSetting.Group))
                    {
                        gDB.Add(new GroupEntity() { Name = ItemSetting.Group });
                    }
                }
            }

            if (gDB != null && gDB.Count > 0)
            {
                this.RepeaterGroup.DataSource = gDB;
                this.RepeaterGroup.DataBind();
                // divOptions is shown only when at least one group exists.
                this.divOptions.Visible = true;
            }
        }

        /// <summary>
        /// Binds only the settings whose Group equals the given name exactly, and reports how many
        /// there were so the caller can hide empty groups.
        /// </summary>
        private void BindOptionsToPage(Repeater RepeaterOptions, string Group, out int OptionCount)
        {
            OptionCount = 0;

            List<SettingEntity> sDB = this.Setting_EffectSettingDB;

            if (sDB != null && sDB.Count > 0)
            {
                sDB = sDB.FindAll(r1 => r1.Group == Group);

                OptionCount = sDB.Count;

                RepeaterOptions.DataSource = sDB;
                RepeaterOptions.DataBind();
            }
        }

        #endregion

        #region "Event Handlers"

        protected void RepeaterOptions_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                SettingEntity item = e.Item.DataItem as SettingEntity;

                string skey = SettingsFormat(Settings_EffectName, item.Name);

                // A saved value, when present, replaces DefaultValue on the definition so the
                // generated input shows it; a setting never saved keeps its default.
                item.DefaultValue = this.Settings[skey] != null ? Convert.ToString(this.Settings[skey]) : item.DefaultValue;

                PlaceHolder ph = e.Item.FindControl("ThemePH") as PlaceHolder;

                ControlHelper ch = new ControlHelper(this);
                ch.IconPath = "Effects";
                // ControlHelper builds the input, and ViewControlID below gives the same input's
                // ID, so the label's for attribute points at it.
                ph.Controls.Add(ch.ViewControl(item));

                Literal li = e.Item.FindControl("liTitle") as Literal;

                // The label prefers Alias and falls back to Name.
                li.Text = string.Format(@"<label class=""col-sm-3 control-label"" for=""{1}"">{0}:</label>"
                                          , !string.IsNullOrEmpty(item.Alias) ? item.Alias : item.Name
                                          , ch.ViewControlID(item));

                // Help text is rendered only when the setting has a non-empty description.
                if (!string.IsNullOrEmpty(item.Description))
                {
                    Literal liHelp = e.Item.FindControl("liHelp") as Literal;
                    liHelp.Text = string.Format(@"<span class=""help-block""><i class=""fa fa-info-circle""></i> {0}</span>", item.Description);
                }
            }
        }

        #endregion

        protected void RepeaterGroup_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                Repeater RepeaterOptions = e.Item.FindControl("RepeaterOptions") as Repeater;

                GroupEntity item = e.Item.DataItem as GroupEntity;

                int OptionCount = 0;

                BindOptionsToPage(RepeaterOptions, item.Name, out OptionCount);

                // Hides groups that have no matching settings, such as a stored group that no
                // setting references.
                if (OptionCount == 0)
                {
                    e.Item.Visible = false;
                }
            }
        }
    }
}
