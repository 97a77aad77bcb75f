/*
 * Front-end view of the blog module. During Page_Init it loads the base view and theme scripts. If
 * Settings_ModuleID is non-zero and differs from this module's id, it reads the theme's XML
 * companion file, registers the global and theme-specific scripts that file lists, and on the
 * first request renders the selected template into the liContent literal. Otherwise it shows the
 * no-setting message.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Modules.Actions;
using DotNetNuke.Services.Localization;
using DotNetNuke.Common;
using NorteNor.Modules.xBlog.Filter;
using System.Collections.Generic;

namespace NorteNor.Modules.xBlog
{
    public partial class View_Views : basePortalModule, IActionable
    {
        /// <summary>
        /// Name of the template file to render. It falls back to the text value of
        /// EnumThemeList.Index when the setting is absent or blank.
        /// </summary>
        private string xBlog_Views_ThemeFile
        {
            get
            {
                if (Settings["xBlog_Views_ThemeFile"] == null || string.IsNullOrEmpty(Settings["xBlog_Views_ThemeFile"].ToString()))
                {
                    return EnumHelper.GetEnumTextVal((int)EnumThemeList.Index, typeof(EnumThemeList));
                }
                else
                {
                    return Convert.ToString(Settings["xBlog_Views_ThemeFile"]);
                }
            }
        }

        #region Private Methods

        /// <summary>
        /// An absent theme, or one whose id is 0 or less, renders the no-template view. Otherwise
        /// the Hashtable is passed in empty, and the theme XML name, when present, is handed to the
        /// formatter before rendering. The result is HTML-decoded before it goes into the literal.
        /// </summary>
        private void BindDataItem(NorteNor_xBlog_Themes Theme, ThemeXmlEntity ThemeXml)
        {
    
            if (Theme != null && Theme.ID > 0)
            {
                //模板参数传递
                Hashtable HashTable = new Hashtable();              
                //初始化模板
                TemplateFormat TemplateFormat = new TemplateFormat(this);
                if (!string.IsNullOrEmpty(ThemeXml.Name))
                {
                    TemplateFormat.ThemeXmlName = ThemeXml.Name;
                }

                liContent.Text = HttpUtility.HtmlDecode(ViewTemplate(Theme, xBlog_Views_ThemeFile, HashTable, TemplateFormat));
            }
            else
            {
                liContent.Text = ViewNoTemplate();
            }
        }

        #endregion

        #region Event Handlers

        protected void Page_Init(System.Object sender, System.EventArgs e)
        {
            try
            {
                LoadViewScript();
                LoadThemeScript();
                if (ModuleId != Settings_ModuleID && Settings_ModuleID != 0)
                {
                    NorteNor_xBlog_Themes ThemeItem = this.ThemeItem;
                    string realTheme = Server.MapPath(string.Format("{0}Resource/Themes/{1}/", ModulePath, ThemeItem.Name));



                    // The XML companion shares the template's name; for example, Index.html
                    // becomes Index.xml in the same theme folder.
                    string Path2 = xBlog_Views_ThemeFile.Replace(".html", ".xml");
                    XmlFormat xmlFormat = new XmlFormat(string.Format("{0}{1}", realTheme, Path2));
                    ThemeXmlEntity ThemeXml = xmlFormat.ToItem<ThemeXmlEntity>();

                    // Global script names resolve under the module's Resource/js folder, and
                    // effect scripts resolve under the theme folder. Each is registered under its
                    // name minus .js; for example, slider.js gets the key slider.
                    if (!string.IsNullOrEmpty(ThemeXml.GlobalScript))
                    {
                        List<string> StrList = WebHelper.GetList(ThemeXml.GlobalScript);
                        foreach (string xStr in StrList)
                        {
                            if (!string.IsNullOrEmpty(xStr))
                            {
                                string FileStr = string.Format("{0}Resource/js/{1}", ModulePath, xStr);
                                BindJavaScriptFile(xStr.Replace(".js", ""), FileStr);
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(ThemeXml.EffectScript))
                    {
                        List<string> StrList = WebHelper.GetList(ThemeXml.EffectScript);
                        foreach (string xStr in StrList)
                        {
                            if (!string.IsNullOrEmpty(xStr))
                            {                               
                                string FileStr = string.Format("{0}Resource/Themes/{1}/{2}", ModulePath, ThemeItem.Name,xStr);
                                BindJavaScriptFile(xStr.Replace(".js", ""), FileStr);
                            }
                        }
                    }

                    // Template output is built only on the first request, not on postbacks.
                    if (!Page.IsPostBack)
                    {
                        BindDataItem(ThemeItem, ThemeXml);
                    }
                }
                else
                {
                    liContent.Text = ViewNoSettingBind();
                }
            }
            catch (Exception exc)
            {
                DotNetNuke.Services.Exceptions.Exceptions.ProcessModuleLoadException(this, exc);
            }
        }
        #endregion

        #region Optional Interfaces

        /// <summary>
        /// Adds a single Options entry that opens the Options edit control, shown only to users
        /// with edit access.
        /// </summary>
        public ModuleActionCollection ModuleActions
        {
            get
            {
                ModuleActionCollection Actions = new ModuleActionCollection();
                Actions.Add(GetNextActionID(), Localization.GetString("Options.Text", LocalResourceFile), ModuleActionType.AddContent, "", "settings.gif", EditUrl("Options"), false, DotNetNuke.Security.SecurityAccessLevel.Edit, true, false);
                
                return Actions;
            }
        }

        #endregion
    }
}
