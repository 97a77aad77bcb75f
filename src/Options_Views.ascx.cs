using System;
using System.Data;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using System.Text;

using DotNetNuke;
using DotNetNuke.Services;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Services.Localization;
using DotNetNuke.Security;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Common;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Entities.Modules.Actions;
using DotNetNuke.Security.Permissions;

namespace NorteNor.Modules.xBlog
{
    /// <summary>			
    /// 文章			
    /// </summary>			
    public class Options_Views : basePortalModule
    {
        protected DropDownList ddlThemeFile;
        protected Label lblXmlName;
        protected Label lblXmlDescription;
        protected HtmlGenericControl divThumbnails;
        protected Image imgXmlThumbnails;
        protected Label lblMessage;
        protected Repeater RepeaterTheme;
        protected Button cmdUpdate;
        protected Button cmdCancel;

        /// <summary>
        /// 模块控制器
        /// </summary>
        private static ModuleController controller = new ModuleController();

        /// <summary>
        /// 信息提示
        /// </summary>
        private MessageTips mTips = new MessageTips();

        #region DataBind - 数据加载相关
        /// <summary>
        /// 加载数据列表
        /// </summary>
        private void BindDataItem()
        {
            BindTemplateFiles();
            BindRepeaterTheme();
        }
        #endregion

        #region DataBind - 数据保存相关
        /// <summary>
        /// 保存数据
        /// </summary>
        private void SetDataItem()
        {
            SetThemeSettings();
            controller.UpdateModuleSetting(ModuleId, "xBlog_Views_ThemeFile", ddlThemeFile.Items[ddlThemeFile.SelectedIndex].Value);
            mTips.LoadMessage("UpdateSettingsSuccess", EnumTips.Success, this, new string[] { "" });
            SynchronizeModule();
        }

        /// <summary>
        /// 保存主题设置
        /// </summary>
        private void SetThemeSettings()
        {
            //加载主题模板
            NorteNor_xBlog_Themes item = ThemeItem;
            if (item != null && item.ID > 0)
            {
                HiddenField hfClientID, hfCtlID;
                string value, name;
                foreach (RepeaterItem repeaterItem in RepeaterTheme.Items)
                {
                    hfClientID = repeaterItem.FindControl("hfClientID") as HiddenField;
                    hfCtlID = repeaterItem.FindControl("hfCtlID") as HiddenField;
                    if (hfClientID != null && hfCtlID != null)
                    {
                        value = WebHelper.GetStringParam(Request, hfClientID.Value, "");
                        name = hfCtlID.Value;
                        controller.UpdateModuleSetting(ModuleId, ThemeXmlSettingsFormat(lblXmlName.Text, name, item.ID), value);
                    }
                }
            }
        }
        #endregion

        #region 页面加载
        /// <summary>			
        /// 初始化页面内容			
        /// </summary>			
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!IsPostBack)
                    this.BindDataItem();
                this.LoadManagerScript();
            }
            catch (Exception exc) //模块失败处理
            {
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }
        /// <summary>
        /// 页面预订义任务处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_PreRender(object sender, EventArgs e)
        {
            MessageTips mTips = new MessageTips();
            lblMessage.Text = mTips.Post(this);
            if (!string.IsNullOrEmpty(lblMessage.Text))
                lblMessage.Visible = true;
            else
                lblMessage.Visible = false;
        }
        #endregion

        #region 事件
        /// <summary>
        /// 更新文章显示数量
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void cmdUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                this.SetDataItem();
                Response.Redirect(EditUrl("Options"), true);
            }
            catch (Exception exc) //Module failed to load
            {
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }

        /// <summary>
        /// 取消更改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void cmdCancel_Click(object sender, EventArgs e)
        {
            try
            {
                Response.Redirect(Globals.NavigateURL(), true);
            }
            catch (Exception exc) //Module failed to load
            {
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }

        /// <summary>
        /// 模板文件改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void ddlThemeFile_SelectedIndexChanged(object sender, EventArgs e)
        {
            BindRepeaterTheme();
        }

        /// <summary>
        /// 绑定主题数据
        /// </summary>
        private void BindRepeaterTheme()
        {
            //加载主题模板
            NorteNor_xBlog_Themes item = ThemeItem;
            if (item != null && item.ID > 0 && ddlThemeFile.Items.Count > 0 && ddlThemeFile.SelectedIndex >= 0)
            {
                string path = Server.MapPath(string.Format("{0}Resource/Themes/{1}/", ModulePath, item.Name));
                string filename = ddlThemeFile.Items[ddlThemeFile.SelectedIndex].Value.Replace(".html", ".xml");
                XmlFormat xml = new XmlFormat(string.Format("{0}{1}", path, filename));
                ThemeXmlEntity item1 = xml.ToItem<ThemeXmlEntity>();
                lblXmlName.Text = item1.Name;
                lblXmlDescription.Text = item1.Description;
                if (!string.IsNullOrEmpty(item1.Thumbnails))
                {
                    divThumbnails.Visible = true;
                    imgXmlThumbnails.ImageUrl = item1.Thumbnails;
                }
                RepeaterTheme.DataSource = xml.ToList<ThemeSettingEntity>();
                RepeaterTheme.DataBind();
            }
        }

        /// <summary>
        /// 绑定模板文件
        /// </summary>		
        private void BindTemplateFiles()
        {
            //加载主题模板
            NorteNor_xBlog_Themes item = ThemeItem;
            if (item != null && item.ID > 0)
            {
                string path = Server.MapPath(string.Format("{0}Resource/Themes/{1}/", ModulePath, item.Name));
                DirectoryInfo di = new DirectoryInfo(path);
                if (di.Exists)
                {
                    FileInfo[] fileList = di.GetFiles("view_*.xml");
                    string name, text;
                    foreach (FileInfo file in fileList)
                    {
                        name = file.Name.Replace(".xml", ".html");
                        text = Localization.GetString(string.Format("file_{0}", name), Localization.GetResourceFile(this, "Setting_ThemeFile.ascx.resx"));
                        if (string.IsNullOrEmpty(text))
                            text = name;
                        else
                            text = string.Format("{0} ({1})", text, name);
                        ddlThemeFile.Items.Add(new ListItem(text, name));
                    }
                    WebHelper.SelectedListByValue(ddlThemeFile, Settings["xBlog_Views_ThemeFile"] != null && !string.IsNullOrEmpty(Settings["xBlog_Views_ThemeFile"].ToString()) ? Convert.ToString(Settings["xBlog_Views_ThemeFile"]) : EnumHelper.GetEnumTextVal((int)EnumThemeList.View_Setting, typeof(EnumThemeList)));
                }
            }
        }

        /// <summary>
        /// 加载设置控件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void RepeaterTheme_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                ThemeSettingEntity model = e.Item.DataItem as ThemeSettingEntity;
                //加载主题模板
                NorteNor_xBlog_Themes item = ThemeItem;
                if (item != null && item.ID > 0)
                {
                    string key = ThemeXmlSettingsFormat(lblXmlName.Text, model.Name, item.ID);
                    string value = Settings[key] != null ? Convert.ToString(Settings[key]) : model.DefaultValue;
                    HiddenField hfClientID = e.Item.FindControl("hfClientID") as HiddenField;
                    HiddenField hfCtlID = e.Item.FindControl("hfCtlID") as HiddenField;
                    hfCtlID.Value = model.Name;
                    string clientId = string.Empty;
                    PlaceHolder themePH = e.Item.FindControl("ThemePH") as PlaceHolder;
                    if ("CheckBox,ListBox,RadioButton,DropDownList".IndexOf(model.ControlType, StringComparison.CurrentCultureIgnoreCase) > -1)
                    {
                        ListControl ctl = null;
                        if (model.ControlType.Equals("CheckBox", StringComparison.CurrentCultureIgnoreCase))
                        {
                            ctl = new CheckBoxList();
                            ((CheckBoxList)ctl).RepeatDirection = RepeatDirection.Horizontal;
                        }
                        else if (model.ControlType.Equals("ListBox", StringComparison.CurrentCultureIgnoreCase))
                        {
                            ctl = new ListBox();
                        }
                        else if (model.ControlType.Equals("RadioButton", StringComparison.CurrentCultureIgnoreCase))
                        {
                            ctl = new RadioButtonList();
                            ((RadioButtonList)ctl).RepeatDirection = RepeatDirection.Horizontal;
                        }
                        else
                        {
                            ctl = new DropDownList();
                            ctl.CssClass = "input_text";
                        }
                        List<string> list = new List<string>();
                        list = WebHelper.GetList(model.ListContent.Replace("\r\n", ",").Replace("\n", ","));
                        foreach (string li in list)
                        {
                            ctl.Items.Add(li.Trim());
                        }
                        if (!string.IsNullOrEmpty(value))
                            WebHelper.SelectedListByValue(ctl, value);
                        ctl.Attributes.Add("style", string.Format("width:{0}px;", model.Width < 100 ? 100 : model.Width));
                        ctl.ID = string.Format("ctl{0}", model.Name);
                        themePH.Controls.Add(ctl);
                        clientId = ctl.ClientID;
                        hfClientID.Value = ctl.UniqueID;
                    }
                    else
                    {
                        TextBox ctl = new TextBox();
                        ctl.ID = string.Format("ctl{0}", model.Name);
                        ctl.Text = value;
                        ctl.CssClass = "input_text";
                        ctl.CssClass += model.Required ? " :required" : "";
                        ctl.CssClass += string.IsNullOrEmpty(model.Verification) ? "" : string.Format(" :{0}", model.Verification);
                        if (model.Rows > 1)
                        {
                            ctl.Attributes.Add("style", string.Format("width:{0}px; height:{1}px;", model.Width < 100 ? 100 : model.Width, model.Rows * 15));
                            ctl.TextMode = TextBoxMode.MultiLine;
                            ctl.Rows = model.Rows;
                        }
                        else
                        {
                            ctl.Attributes.Add("style", string.Format("width:{0}px;", model.Width < 100 ? 100 : model.Width));
                        }
                        themePH.Controls.Add(ctl);
                        clientId = ctl.ClientID;
                        hfClientID.Value = ctl.UniqueID;
                        if (model.ControlType.Equals("time", StringComparison.CurrentCultureIgnoreCase))
                        {
                            Literal litTimeJavaScript = new Literal();
                            StringBuilder sbTimeControl = new StringBuilder();
                            sbTimeControl.Append("<script type=\"text/javascript\">");
                            sbTimeControl.Append("jQuery(document).ready(function(){").AppendLine();
                            sbTimeControl.Append("\t    jQuery(function() {").AppendLine();
                            sbTimeControl.AppendFormat("\t\t    jQuery(\"#{0}\").datepicker({{changeMonth: true,changeYear: true}});", clientId).AppendLine();
                            sbTimeControl.Append("\t    });").AppendLine();
                            sbTimeControl.Append("});").AppendLine();
                            sbTimeControl.Append("</script>").AppendLine();
                            litTimeJavaScript.Text = sbTimeControl.ToString();
                            themePH.Controls.Add(litTimeJavaScript);
                        }
                    }
                    {
                        Literal liTitle = e.Item.FindControl("liTitle") as Literal;
                        liTitle.Text = ViewTitleSpan(!string.IsNullOrEmpty(model.Alias) ? model.Alias : model.Name, "", clientId);
                        Literal liHelp = e.Item.FindControl("liHelp") as Literal;
                        liHelp.Text = ViewHelp(string.Format("lbh{0}", model.Name), model.Description.Trim());
                    }
                }
            }
        }

        /// <summary>
        /// 显示label span标签
        /// </summary>
        /// <param name="Content">内容</param>
        /// <param name="ClassName">span Class样式</param>
        /// <param name="ControlName">for关联表单名称</param>
        /// <returns>label span标签</returns>
        public string ViewTitleSpan(string Content, string ClassName, string ControlName)
        {
            return string.Format("<label  {2}><span {1} >{0}</span></label>", Content, !string.IsNullOrEmpty(ClassName) ? string.Format("class=\"{0}\"", ClassName) : "", !string.IsNullOrEmpty(ControlName) ? string.Format("for=\"{0}\"", ControlName) : "");
        }
        #endregion
    }
}
