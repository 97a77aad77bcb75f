/*
 * Turns setting descriptors (SettingEntity) into form controls and reads their posted values back.
 * ViewControl dispatches on the descriptor's ControlType string to one builder per control kind.
 * Most builders return an HTML string that ViewControl wraps in a Literal; the Urls kind loads a
 * user control instead. ViewControlName and ViewControlID derive the form field name and element
 * id from the descriptor's Name, and GetWebFormValue derives the same name to pick the value out
 * of the current request. Several builders write back into the passed descriptor (DefaultValue,
 * ListContent), so the caller's object holds the changed values after rendering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using DotNetNuke.Services.Localization;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Security;

using NorteNor.Modules.xBlog.UI.SkinControls;

namespace NorteNor.Modules.xBlog
{
    /// <summary>
    /// Holds a module id, an icon folder choice and a portal module; builders read BaseModule for
    /// paths, skin settings and control loading, while ModuleId is only used for the category
    /// lookup.
    /// </summary>
    public class ControlHelper
    {
        /// <summary>
        /// Module whose categories feed the grouped drop-down list; set from either constructor.
        /// </summary>
        private int _ModuleId = 0;
        public int ModuleId
        {
            get { return _ModuleId; }
            set { _ModuleId = value; }
        }

        /// <summary>
        /// Folder segment used by FormatIcon when building image URLs; the values "SkinEffects" and
        /// "Effects" also switch which skin-name setting of BaseModule is used, and any other value
        /// uses Settings_SkinName.
        /// </summary>
        private string _IconPath = "Skins";
        public string IconPath
        {
            get { return _IconPath; }
            set { _IconPath = value; }
        }

        /// <summary>
        /// With the int constructor this stays a freshly created basePortalModule, so members that
        /// read ModulePath, Server, skin settings or LoadControl depend on what that default object
        /// holds.
        /// </summary>
        private basePortalModule _baseModule = new basePortalModule();
        public basePortalModule BaseModule
        {
            get { return _baseModule; }
            set { _baseModule = value; }
        }


        /// <summary>
        /// Sets only the module id; enough for name/id derivation and the grouped drop-down, which
        /// is all GetWebFormValue needs.
        /// </summary>
        public ControlHelper(int __ModuleId)
        {
            this.ModuleId = __ModuleId;
        }

        /// <summary>
        /// Copies the module id out of the given module as well as keeping the module itself, so
        /// both stay consistent.
        /// </summary>
        public ControlHelper(basePortalModule __baseModule)
        {
            this.ModuleId = __baseModule.ModuleId;
            this.BaseModule = __baseModule;
        }

        /// <summary>
        /// 创建控件
        /// </summary>
        /// <param name="FieldItem"></param>
        /// <returns></returns>
        public System.Web.UI.Control ViewControl(SettingEntity FieldItem)
        {
            // Name (e.g. "CtlTitle") goes into the name attribute used on post-back, ID (e.g.
            // "Ctl_Title") into the id attribute used by labels and scripts.
            string ControlName = ViewControlName(FieldItem);
            string ControlID = ViewControlID(FieldItem);

            // Returned unchanged when no ControlType matches, giving an empty placeholder control
            // rather than null.
            System.Web.UI.Control control = new System.Web.UI.Control();
            string html = string.Empty;

            #region 文本框

            // ControlType is compared with the enum member names as exact, case-sensitive strings,
            // so a descriptor must store the enum name verbatim.
            if (FieldItem.ControlType == EnumControlType.CheckBox.ToString())
            {
                html = ViewCreateCheckBox(FieldItem, ControlName, ControlID);
            }
            else if (FieldItem.ControlType == EnumControlType.CheckBoxList.ToString())
            {
                html = ViewCreateCheckBoxList(FieldItem, ControlName, ControlID);
            }
            else if (FieldItem.ControlType == EnumControlType.DatePicker.ToString())
            {
                html = ViewCreateDatePicker(FieldItem, ControlName, ControlID);
            }
            else if (FieldItem.ControlType == EnumControlType.ColorPicker.ToString())
            {
                html = ViewCreateColorPicker(FieldItem, ControlName, ControlID);
            }
            else if (FieldItem.ControlType == EnumControlType.ColorList.ToString())
            {
                html = ViewCreateColorList(FieldItem, ControlName, ControlID);
            }
            else if (FieldItem.ControlType == EnumControlType.IconPicker.ToString())
            {
                html = ViewCreateIconPicker(FieldItem, ControlName, ControlID);
            }
            else if (FieldItem.ControlType == EnumControlType.DropDownList.ToString())
            {
                html = ViewCreateDropDownList(FieldItem, ControlName, ControlID);
            }
            else if (FieldItem.ControlType == EnumControlType.DropDownList_Group.ToString())
            {
                html = ViewCreateDropDownListByGroup(FieldItem, ControlName, ControlID);
            }
            else if (FieldItem.ControlType == EnumControlType.FileUpload.ToString())
            {
                html = ViewCreateFileUpload(FieldItem, ControlName, ControlID);
            }
            else if (FieldItem.ControlType == EnumControlType.Urls.ToString())
            {
                // Only this branch yields a real server control; it leaves html empty so the
                // Literal wrapping below is skipped and the loaded control is returned.
                control = ViewCreateUrls(FieldItem, ControlName, ControlID);
            }
            else if (FieldItem.ControlType == EnumControlType.Label.ToString())
            {
                html = ViewCreateLabel(FieldItem, ControlName, ControlID);
            }
            else if (FieldItem.ControlType == EnumControlType.ListBox.ToString())
            {
                html = ViewCreateListBox(FieldItem, ControlName, ControlID);
            }
            else if (FieldItem.ControlType == EnumControlType.RadioButtonList.ToString())
            {
                html = ViewCreateRadioButtonList(FieldItem, ControlName, ControlID);
            }
            else if (FieldItem.ControlType == EnumControlType.RichTextBox.ToString())
            {
                html = ViewCreateRichTextBox(FieldItem, ControlName, ControlID);
            }
            else if (FieldItem.ControlType == EnumControlType.TextBox.ToString() || FieldItem.ControlType.IndexOf("text") >= 0)
            {
                // Besides TextBox, any ControlType containing lowercase "text" lands here; because
                // this test comes last, every type matched earlier keeps its own builder.
                html = ViewCreateTextBox(FieldItem, ControlName, ControlID);
            }

            #endregion

            // Any builder output that is not empty replaces the placeholder with a Literal
            // carrying the raw markup.
            if (!string.IsNullOrEmpty(html))
            {
                Literal literal = new Literal();
                literal.Text = html;
                control = literal;
            }

            return control;
        }

        /// <summary>
        /// 创建文本框
        /// </summary>
        /// <param name="FieldItem"></param>
        /// <returns></returns>
        /// <param name="ControlName"></param>
        /// <param name="ControlID"></param>
        /// <returns></returns>

        public string ViewCreateTextBox(SettingEntity FieldItem, string ControlName, string ControlID)
        {
            StringBuilder sb = new StringBuilder();
            // Rows above 1 switches to a multi-line textarea; 0 or 1 gives a single-line input.
            if (FieldItem.Rows > 1)
            {
                sb.AppendFormat("<textarea  name=\"{0}\" id=\"{1}\"", ControlName, ControlID);
                sb.AppendFormat(" class=\"form-control input_text {0}\"", ViewVerification(FieldItem));
                // Height is 20px per row, so Rows 4 gives height:80px with rows="4".
                sb.AppendFormat(" style=\"width:{0}px;height:{1}px;\" rows=\"{2}\"", FieldItem.Width, FieldItem.Rows * 20, FieldItem.Rows);
                sb.Append(" >");
                if (!string.IsNullOrEmpty(FieldItem.DefaultValue)) sb.Append(FieldItem.DefaultValue);
                sb.Append("</textarea>");
            }
            else
            {
                sb.AppendFormat("<input type=\"text\" name=\"{0}\" id=\"{1}\"", ControlName, ControlID);
                sb.AppendFormat(" class=\"form-control  input_text {0}\"", ViewVerification(FieldItem));
                sb.AppendFormat(" style=\"width:{0}px;\"", FieldItem.Width);
                // The single-line value is attribute-encoded here, whereas the textarea branch
                // appends DefaultValue as element content.
                if (!string.IsNullOrEmpty(FieldItem.DefaultValue)) sb.AppendFormat(" value=\"{0}\"", HttpUtility.HtmlAttributeEncode(FieldItem.DefaultValue));
                sb.Append(" />");
            }

            return sb.ToString();
        }


        /// <summary>
        /// 创建复选框
        /// </summary>
        /// <param name="FieldItem"></param>
        /// <param name="ControlName"></param>
        /// <param name="ControlID"></param>
        /// <returns></returns>
        public string ViewCreateCheckBox(SettingEntity FieldItem, string ControlName, string ControlID)
        {
            StringBuilder sb = new StringBuilder();
            // The label wraps the input and points at its id, so clicking the label toggles the
            // box.
            sb.AppendFormat("<label class=\"checkbox-inline\" for=\"{0}\">", ControlID);

            sb.AppendFormat("<input type=\"checkbox\" name=\"{0}\" id=\"{1}\"", ControlName, ControlID);
            sb.AppendFormat(" class=\"square-green grey {0}\"", ViewVerification(FieldItem));

            if (!string.IsNullOrEmpty(FieldItem.DefaultValue))
            {
                bool IsChecked = false, _IsChecked = false;

                // "1" or "true" in any case checks the box and "0" or "false" clears it; anything
                // else goes through bool.TryParse and stays unchecked if parsing fails, e.g. "yes"
                // leaves IsChecked false.
                if (FieldItem.DefaultValue == "1" || FieldItem.DefaultValue.Equals(bool.TrueString, StringComparison.CurrentCultureIgnoreCase))
                    IsChecked = true;
                else if (FieldItem.DefaultValue == "0" || FieldItem.DefaultValue.Equals(bool.FalseString, StringComparison.CurrentCultureIgnoreCase))
                    IsChecked = false;
                else if (bool.TryParse(FieldItem.DefaultValue.ToLower(), out _IsChecked))
                    IsChecked = _IsChecked;

                if (IsChecked)
                    sb.Append("checked=\"checked\"");
            }

            sb.Append(" />");

            sb.Append("</label>");
            return sb.ToString();
        }



        /// <summary>
        /// 创建复选框列表
        /// </summary>
        /// <param name="FieldItem"></param>
        /// <param name="ControlName"></param>
        /// <param name="ControlID"></param>
        /// <returns></returns>

        public string ViewCreateCheckBoxList(SettingEntity FieldItem, string ControlName, string ControlID)
        {
            StringBuilder sb = new StringBuilder();
            // The wrapping span carries the id and name; each box inside gets its own id built
            // from ControlID and its position.
            sb.AppendFormat("<span id=\"{1}\" name=\"{0}\" class=\"auto\">", ControlName, ControlID);

            if (!string.IsNullOrEmpty(FieldItem.ListContent))
            {
                // Commas, CRLF and bare CR are all turned into "|" before calling GetList, so
                // "A,B" and "A" and "B" on separate lines yield the same entries.
                List<string> lstList = Common.GetList(FieldItem.ListContent.Replace(",", "|").Replace("\r\n", "|").Replace("\r", "|"), "|");
                List<string> lstDefaultText = Common.GetList(FieldItem.DefaultValue);


                for (int i = 0; i < lstList.Count; i++)
                {
                    if (!string.IsNullOrEmpty(lstList[i]))
                    {
                        string optionText = lstList[i];
                        string optionValue = lstList[i];

                        // An entry "Label:value" is split into display text and submitted value;
                        // the text may carry an icon marker that FormatIcon turns into an img tag.
                        if (lstList[i].IndexOf(":") >= 0)
                        {
                            List<string> tempList = Common.GetList(lstList[i], ":");
                            optionText = tempList[0];
                            optionValue = tempList[1];
                            optionText = FormatIcon(optionText);
                        }

                        sb.AppendFormat("<label  for=\"{0}_{1}\"  class=\"checkbox-inline\" >", ControlID, i);

                        // DefaultValue is passed to GetList with its default separator, and every
                        // option whose value is in the result starts checked, allowing several
                        // pre-checked boxes.
                        string isChecked = lstDefaultText.Count > 0 && lstDefaultText.Contains(optionValue) ? "checked=\"checked\"" : "";
                        sb.AppendFormat("<input id=\"{1}_{2}\" type=\"checkbox\" name=\"{0}\"", ControlName, ControlID, i);
                        // Required lists put validate[minCheckbox[1]] on every box so at least one
                        // must be ticked; ViewVerification is not used here.
                        if (FieldItem.Required)
                            sb.AppendFormat(" class=\"square-green grey {0}\" ", "validate[minCheckbox[1]]");
                        sb.AppendFormat("value=\"{0}\" {1} />", optionValue, isChecked);
                        sb.AppendFormat(" {0}</label>", optionText);
                        // The index i counts every GetList entry, including skipped empty ones, so
                        // ids such as Ctl_X_0 and Ctl_X_2 can appear with a gap.
                        if (FieldItem.Direction == EnumControlDirection.Vertical.ToString()) sb.Append("<br />");
                    }
                }
            }
            sb.Append(" </span>");
            return sb.ToString();
        }


        /// <summary>
        /// 时间的选择框
        /// </summary>
        /// <param name="FieldItem"></param>
        /// <param name="ControlName"></param>
        /// <param name="ControlID"></param>
        /// <returns></returns>
        public string ViewCreateDatePicker(SettingEntity FieldItem, string ControlName, string ControlID)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(ViewCreateTextBox(FieldItem, ControlName, ControlID));

            // The field itself is the plain text box; the script then attaches a jQuery UI
            // datepicker to it by id once the document is ready, so jQuery and jQuery UI must be
            // on the page.
            sb.Append("<script type=\"text/javascript\">");
            sb.Append("jQuery(document).ready(function(){").AppendLine();
            sb.Append("\t    jQuery(function() {").AppendLine();
            // Double braces are format escapes producing a literal options object with a button
            // panel and month/year drop-downs.
            sb.AppendFormat("\t\t    jQuery(\"#{0}\").datepicker({{showButtonPanel: true,changeMonth: true,changeYear: true}});", ControlID).AppendLine();
            sb.Append("\t    });").AppendLine();
            sb.Append("});").AppendLine();
            sb.Append("</script>");
            return sb.ToString();
        }


        /// <summary>
        /// 调色板
        /// </summary>
        /// <param name="FieldItem"></param>
        /// <param name="ControlName"></param>
        /// <param name="ControlID"></param>
        /// <returns></returns>
        public string ViewCreateColorPicker(SettingEntity FieldItem, string ControlName, string ControlID)
        {
            StringBuilder sb = new StringBuilder();

            // An empty default becomes white; this is written back into the descriptor, so it
            // persists for later use of the same object.
            if (string.IsNullOrEmpty(FieldItem.DefaultValue))
            {
                FieldItem.DefaultValue = "#ffffff";
            }
            sb.Append("<div class=\"input-group\">");

            //DefaultValue很重要，其作为Style，所以不用html几遍
            sb.AppendFormat("<label class=\"input-group-addon color-picker-box tooltips\" for=\"{0}\" style=\"background-color: {1};\"> <i class=\"clip-eyedropper-2 \" ></i> </label>", ControlID, FieldItem.DefaultValue);
            sb.AppendFormat("<input type=\"text\" name=\"{0}\" id=\"{1}\"", ControlName, ControlID);
            sb.AppendFormat(" class=\"form-control color-picker-auto input_text {0}\"", ViewVerification(FieldItem));
            // Width is reduced by 40px to leave room for the swatch addon, e.g. Width 240 renders
            // an input of width:200px.
            sb.AppendFormat(" style=\"width:{0}px;\"", FieldItem.Width - 40);
            if (!string.IsNullOrEmpty(FieldItem.DefaultValue)) sb.AppendFormat(" value=\"{0}\"", FieldItem.DefaultValue);
            sb.Append(" />");
            sb.Append("</div>");
            return sb.ToString();
        }


        /// <summary>
        /// 颜色列表
        /// </summary>
        /// <param name="FieldItem"></param>
        /// <param name="ControlName"></param>
        /// <param name="ControlID"></param>
        /// <returns></returns>
        public string ViewCreateColorList(SettingEntity FieldItem, string ControlName, string ControlID)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<span id=\"{0}\"  class=\"{1} control_color_list\" >", ControlID, ViewVerification(FieldItem));

            // Relation names a skin setting whose value supplies extra colour entries through
            // TemplateFormat; an empty result adds nothing.
            if (!string.IsNullOrEmpty(FieldItem.Relation))
            {
                TemplateFormat _templateF = new TemplateFormat(this.BaseModule);
                string _ListContent = _templateF.ViewSkinSettingT<string>(FieldItem.Relation, "");
                if (!string.IsNullOrEmpty(_ListContent))
                {
                    // Extra entries are appended to the existing ListContent after a CRLF, or
                    // stand alone when it was empty, and the merged text is stored back on the
                    // descriptor.
                    FieldItem.ListContent = string.Format("{0}{1}{2}", FieldItem.ListContent,
                            string.IsNullOrEmpty(FieldItem.ListContent) ? "" : "\r\n",
                            _ListContent);
                }

            }

            if (!string.IsNullOrEmpty(FieldItem.ListContent))
            {
                List<string> lstList = Common.GetList(FieldItem.ListContent.Replace(",", "|").Replace("\r\n", "|").Replace("\r", "|"), "|");
                for (int i = 0; i < lstList.Count; i++)
                {
                    if (!string.IsNullOrEmpty(lstList[i]))
                    {
                        string optionText = lstList[i];
                        string optionValue = lstList[i];
                        string color = string.Empty;
                        if (lstList[i].IndexOf(":") >= 0)
                        {
                            List<string> tempList = Common.GetList(lstList[i], ":");
                            optionText = tempList[0];
                            optionValue = tempList[1];
                            optionText = FormatIcon(optionText);
                        }

                        // The option value is used directly as the swatch background colour, while
                        // the text becomes its hover title, e.g. "Red:#ff0000" shows a red square
                        // titled Red.
                        string color_box = string.Format("<div class=\"color_item\" title=\"{0}\" style=\"background-color:{1}\">&nbsp</div>", optionText, optionValue);
                        // Case-insensitive whole-value match: with values "#fff" and "#ffffff" and
                        // a default of "#ffffff" only the second is checked.
                        string isChecked = string.Equals(FieldItem.DefaultValue, optionValue, StringComparison.CurrentCultureIgnoreCase) ? "checked=\"checked\"" : "";

                        sb.AppendFormat("<label  class=\"radio-inline\" for=\"{1}_{2}\" ><input id=\"{1}_{2}\"  type=\"radio\" name=\"{0}\" value=\"{3}\" {4} /> {5}</label>", ControlName, ControlID, i, optionValue, isChecked, color_box);

                        if (FieldItem.Direction == EnumControlDirection.Vertical.ToString()) sb.Append("<br />");
                    }
                }
            }
            sb.Append(" </span>");
            return sb.ToString();
        }


        /// <summary>
        /// Icon图标选取控件
        /// </summary>
        /// <param name="FieldItem"></param>
        /// <param name="ControlName"></param>
        /// <param name="ControlID"></param>
        /// <returns></returns>
        public string ViewCreateIconPicker(SettingEntity FieldItem, string ControlName, string ControlID)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("<select id=\"{0}\" name=\"{1}\" class=\"form-control search-select search-select-auto {2}\" ", ControlID, ControlName, ViewVerification(FieldItem));
            sb.AppendFormat(" style=\"width:{0}px;\" >", FieldItem.Width);

            List<OptionItem> opList = new List<OptionItem>();

            // With no ListContent the options come from Resource/xml/SelectIcons.xml under the
            // module path, mapped to a physical file and read as OptionItem records.
            if (string.IsNullOrEmpty(FieldItem.ListContent))
            {
                string fileX = this.BaseModule.Server.MapPath(string.Format("{0}Resource/xml/SelectIcons.xml", this.BaseModule.ModulePath));
                XmlFormat xmlF = new XmlFormat(fileX);
                opList = xmlF.ToList<OptionItem>();
            }
            else if (!string.IsNullOrEmpty(FieldItem.ListContent))
            {
                // Same "Text:Value" entry format as the other lists, but the text is not passed
                // through FormatIcon here.
                List<string> lstList = Common.GetList(FieldItem.ListContent.Replace(",", "|").Replace("\r\n", "|").Replace("\r", "|"), "|");
                for (int i = 0; i < lstList.Count; i++)
                {
                    if (!string.IsNullOrEmpty(lstList[i]))
                    {
                        OptionItem op = new OptionItem();
                        op.Text = lstList[i];
                        op.Value = lstList[i];
                        if (lstList[i].IndexOf(":") >= 0)
                        {
                            List<string> tempList = Common.GetList(lstList[i], ":");
                            op.Text = tempList[0];
                            op.Value = tempList[1];
                        }
                        opList.Add(op);
                    }
                }


            }


            //图标值和class分离开
            foreach (OptionItem item in opList)
            {
                // Used as the fourth placeholder below; an empty value marks the option as a
                // non-selectable entry.
                string column3 = string.IsNullOrEmpty(item.Value) ? "disabled=\"disabled\"" : "";
                // Same whole-value rule as the other lists, so a short value like "fa" does not
                // match a longer default. Options with an empty value are never selected and are
                // rendered disabled.
                string column2 = !string.IsNullOrEmpty(item.Value) && string.Equals(FieldItem.DefaultValue, item.Value, StringComparison.CurrentCultureIgnoreCase) ? "selected=\"selected\"" : "";

                sb.AppendFormat("<option value=\"{0}\" {2} {3}> {1}</option>", item.Value, item.Text, column2, column3).AppendLine();
            }

            sb.Append("</select>");
            return sb.ToString();
        }


        /// <summary>
        /// 下拉框
        /// </summary>
        /// <param name="FieldItem"></param>
        /// <param name="ControlName"></param>
        /// <param name="ControlID"></param>
        /// <returns></returns>
        public string ViewCreateDropDownList(SettingEntity FieldItem, string ControlName, string ControlID)
        {
            StringBuilder sb = new StringBuilder();
            // Single-select list; width and validation classes follow the same pattern as the text
            // box.
            sb.AppendFormat("<select name=\"{0}\" id=\"{1}\"", ControlName, ControlID);
            sb.AppendFormat(" style=\"width:{0}px;\"", FieldItem.Width);
            sb.AppendFormat(" class=\"form-control  input_text {0}\">", ViewVerification(FieldItem));

            if (!string.IsNullOrEmpty(FieldItem.ListContent))
            {
                // Entries use the shared separator normalization and "Text:Value" split; an entry
                // without a colon uses the same string for both.
                List<string> lstList = Common.GetList(FieldItem.ListContent.Replace(",", "|").Replace("\r\n", "|").Replace("\r", "|"), "|");
                for (int i = 0; i < lstList.Count; i++)
                {
                    if (!string.IsNullOrEmpty(lstList[i]))
                    {
                        string optionText = lstList[i];
                        string optionValue = lstList[i];
                        if (lstList[i].IndexOf(":") >= 0)
                        {
                            List<string> tempList = Common.GetList(lstList[i], ":");
                            optionText = tempList[0];
                            optionValue = tempList[1];
                        }


                        // Selection is by case-insensitive equality with DefaultValue, so only the
                        // option whose value matches it whole carries selected="selected".
                        string isChecked = string.Equals(FieldItem.DefaultValue, optionValue, StringComparison.CurrentCultureIgnoreCase) ? "selected=\"selected\"" : "";


                        sb.AppendFormat("<option {0} value=\"{1}\">{2}</option>", isChecked, optionValue, optionText);

                    }
                }
            }
            sb.Append(" </select>");
            return sb.ToString();
        }

        /// <summary>
        /// 下拉框
        /// </summary>
        /// <param name="FieldItem"></param>
        /// <param name="ControlName"></param>
        /// <param name="ControlID"></param>
        /// <returns></returns>
        public string ViewCreateDropDownListByGroup(SettingEntity FieldItem, string ControlName, string ControlID)
        {
            // Starts from any fixed ListContent entries and appends each named category of this
            // module, found through FindAllByModuleID with -1 as its second argument.
            StringBuilder sb = new StringBuilder(FieldItem.ListContent);
            List<NorteNor_xBlog_Categorys> catList = NorteNor_xBlog_Categorys.FindAllByModuleID(ModuleId, -1);

            if (catList != null && catList.Count > 0)
            {
                foreach (NorteNor_xBlog_Categorys cat in catList)
                {
                    if (cat != null && !string.IsNullOrEmpty(cat.Name))
                    {
                        // Category names go in without a colon, so each name is both option text
                        // and submitted value.
                        sb.AppendFormat("|{0}", cat.Name);
                    }
                }

                // Written back only when categories exist; each call appends the names again, so
                // reusing one descriptor across calls repeats them.
                FieldItem.ListContent = sb.ToString();
            }

            return ViewCreateDropDownList(FieldItem, ControlName, ControlID);
        }

        /// <summary>
        /// 创建文件上传控件
        /// </summary>
        /// <param name="FieldItem"></param>
        /// <param name="ControlName"></param>
        /// <param name="ControlID"></param>
        /// <returns></returns>
        public string ViewCreateFileUpload(SettingEntity FieldItem, string ControlName, string ControlID)
        {
            StringBuilder sb = new StringBuilder();
            // The posted file is later read by GetWebFormValue through Request.Files under this
            // same name.
            sb.AppendFormat("<input type=\"file\" name=\"{0}\" id=\"{1}\"", ControlName, ControlID);
            // Builds validate[required,ajax[ajaxUpload]] when required, or
            // validate[ajax[ajaxUpload]] otherwise; ViewVerification is not used for this control.
            sb.AppendFormat(" class=\"file-input validate[{0}ajax[ajaxUpload]]\"", FieldItem.Required ? "required," : "");
            // Width is raised to at least 250px, so Width 100 renders 250px and Width 300 stays
            // 300px.
            sb.AppendFormat(" style=\"width:{0}px;\"", FieldItem.Width < 250 ? 250 : FieldItem.Width);
            sb.Append(" />");
            return sb.ToString();
        }
        /// <summary>
        /// 多地址输入框
        /// </summary>
        /// <param name="FieldItem"></param>
        /// <param name="ControlName"></param>
        /// <param name="ControlID"></param>
        /// <returns></returns>
        public System.Web.UI.Control ViewCreateUrls(SettingEntity FieldItem, string ControlName, string ControlID)
        {
            // The control file is looked for directly under the module path, resolved to a client
            // URL for LoadControl and mapped to disk for the existence check.
            string filePath = this.BaseModule.ResolveClientUrl(string.Format("{0}Resource_RichUrls.ascx", this.BaseModule.ModulePath));
            // A missing .ascx file returns an empty Literal, so the field renders nothing and no
            // value is posted for it.
            if (File.Exists(this.BaseModule.MapPath(filePath)))
            {
                Resource_RichUrls resControl = new Resource_RichUrls();
                resControl = (Resource_RichUrls)this.BaseModule.LoadControl(filePath);
                resControl.ModuleConfiguration = this.BaseModule.ModuleConfiguration;
                resControl.ID = ControlID;
                // The resource file is looked up for the loaded control itself so its own strings
                // localize independently of the host module.
                resControl.LocalResourceFile = Localization.GetResourceFile(resControl.Control, string.Format("{0}.resx", "Resource_RichUrls.ascx"));
                resControl.FieldItem = FieldItem;
                return resControl;
            }
            else return new Literal();
        }


        /// <summary>
        /// 标签
        /// </summary>
        /// <param name="FieldItem"></param>
        /// <param name="ControlName"></param>
        /// <param name="ControlID"></param>
        /// <returns></returns>
        public string ViewCreateLabel(SettingEntity FieldItem, string ControlName, string ControlID)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<span  name=\"{0}\" id=\"{1}\"", ControlName, ControlID);

            // The placeholder "[ModuleId]" is replaced with the module's id through ReplaceNoCase,
            // and the result is stored back on the descriptor.
            if (!string.IsNullOrEmpty(FieldItem.DefaultValue))
            {
                FieldItem.DefaultValue = Common.ReplaceNoCase(FieldItem.DefaultValue, "[ModuleId]", this.BaseModule.ModuleId.ToString());
            }

            // The default value becomes the span's inner HTML as given, so markup in it is
            // rendered rather than shown as text.
            sb.AppendFormat(">{0}</span>", FieldItem.DefaultValue);

            return sb.ToString();
        }

        /// <summary>
        /// 下拉多选框
        /// </summary>
        /// <param name="FieldItem"></param>
        /// <param name="ControlName"></param>
        /// <param name="ControlID"></param>
        /// <returns></returns>
        public string ViewCreateListBox(SettingEntity FieldItem, string ControlName, string ControlID)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("<select name=\"{0}\" id=\"{1}\"", ControlName, ControlID);
            sb.AppendFormat(" class=\"form-control input_text {0}\"", ViewVerification(FieldItem));
            sb.AppendFormat(" style=\"width:{0}px;\"", FieldItem.Width);
            // Rows doubles as the number of visible lines of the multi-select list.
            sb.AppendFormat(" size=\"{0}\" multiple=\"multiple\">", FieldItem.Rows);
            if (!string.IsNullOrEmpty(FieldItem.ListContent))
            {
                List<string> lstList = Common.GetList(FieldItem.ListContent.Replace(",", "|").Replace("\r\n", "|").Replace("\r", "|"), "|");
                // As in the checkbox list, every option whose value appears in the list GetList
                // returns for DefaultValue is pre-selected.
                List<string> lstDefaultText = Common.GetList(FieldItem.DefaultValue);
                for (int i = 0; i < lstList.Count; i++)
                {
                    if (!string.IsNullOrEmpty(lstList[i]))
                    {
                        string optionText = lstList[i];
                        string optionValue = lstList[i];
                        if (lstList[i].IndexOf(":") >= 0)
                        {
                            List<string> tempList = Common.GetList(lstList[i], ":");
                            optionText = tempList[0];
                            optionValue = tempList[1];
                        }
                        string isChecked = lstDefaultText.Count > 0 && lstDefaultText.Contains(optionValue) ? "selected=\"selected\"" : "";
                        // An option with an empty value, e.g. an entry "Group:", is shown but
                        // cannot be chosen, which lets it act as a heading.
                        string isDisabled = string.IsNullOrEmpty(optionValue) ? "disabled=\"disabled\"" : "";

                        sb.AppendFormat("<option {0} {1} value=\"{2}\">{3}</option>", isChecked, isDisabled, optionValue, optionText);
                    }
                }
            }
            sb.Append(" </select>");
            return sb.ToString();
        }

        /// <summary>
        /// 单选框列表
        /// </summary>
        /// <param name="FieldItem"></param>
        /// <param name="ControlName"></param>
        /// <param name="ControlID"></param>
        /// <returns></returns>
        public string ViewCreateRadioButtonList(SettingEntity FieldItem, string ControlName, string ControlID)
        {
            StringBuilder sb = new StringBuilder();
            // The validation class sits on the wrapping span rather than on the individual radio
            // inputs.
            sb.AppendFormat("<span id=\"{0}\"  class=\"{1} auto\" >", ControlID, ViewVerification(FieldItem));

            if (!string.IsNullOrEmpty(FieldItem.ListContent))
            {
                List<string> lstList = Common.GetList(FieldItem.ListContent.Replace(",", "|").Replace("\r\n", "|").Replace("\r", "|"), "|");
                for (int i = 0; i < lstList.Count; i++)
                {
                    if (!string.IsNullOrEmpty(lstList[i]))
                    {
                        string optionText = lstList[i];
                        string optionValue = lstList[i];
                        string color = string.Empty;
                        if (lstList[i].IndexOf(":") >= 0)
                        {
                            List<string> tempList = Common.GetList(lstList[i], ":");
                            optionText = tempList[0];
                            optionValue = tempList[1];
                            optionText = FormatIcon(optionText);
                        }

                        // Case-insensitive whole-value match against DefaultValue; only the option
                        // equal to it is checked.
                        string isChecked = string.Equals(FieldItem.DefaultValue, optionValue, StringComparison.CurrentCultureIgnoreCase) ? "checked=\"checked\"" : "";

                        // All radios share ControlName so the browser posts only the chosen value;
                        // ids follow ControlID_index like the checkbox list.
                        sb.AppendFormat("<label  class=\"radio-inline\" for=\"{1}_{2}\" ><input id=\"{1}_{2}\"  type=\"radio\" name=\"{0}\" value=\"{3}\" {4} /> {5}</label>", ControlName, ControlID, i, optionValue, isChecked, optionText);

                        if (FieldItem.Direction == EnumControlDirection.Vertical.ToString()) sb.Append("<br />");
                    }
                }
            }
            sb.Append(" </span>");
            return sb.ToString();
        }


        /// <summary>
        /// 创建富文本编辑框
        /// </summary>
        /// <param name="FieldItem"></param>
        /// <param name="ControlName"></param>
        /// <param name="ControlID"></param>
        /// <returns></returns>
        public string ViewCreateRichTextBox(SettingEntity FieldItem, string ControlName, string ControlID)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("<textarea  name=\"{0}\" id=\"{1}\"", ControlName, ControlID);
            sb.AppendFormat(" class=\"form-control  input_text {0}\"", ViewVerification(FieldItem));
            // Height is 30px per row, so Rows 5 gives height:150px; the same figures are passed to
            // the editor script below.
            sb.AppendFormat(" style=\"width:{0}px;height:{1}px;\" rows=\"{2}\"", FieldItem.Width, FieldItem.Rows * 30, FieldItem.Rows);
            sb.Append(" >");
            if (!string.IsNullOrEmpty(FieldItem.DefaultValue)) sb.Append(FieldItem.DefaultValue);
            sb.Append("</textarea>");
            sb.Append("<script type=\"text/javascript\">").AppendLine();
            sb.Append("jQuery(function ($) {").AppendLine();
            // CKEditor replaces the textarea by its id at document ready, so the CKEDITOR script
            // must be loaded on the page before this runs.
            sb.AppendFormat(" CKEDITOR.replace('{0}', {{ height: '{1}px',width:'{2}px' }});", ControlID, FieldItem.Rows * 30, FieldItem.Width).AppendLine();
            sb.Append(" });").AppendLine();
            sb.Append("</script>").AppendLine();

            return sb.ToString();
        }


        /// <summary>
        /// 验证类型
        /// </summary>
        /// <param name="FieldItem"></param>
        /// <returns></returns>
        public string ViewVerification(SettingEntity FieldItem)
        {
            string _Verification = string.Empty;
            // A Verification of "optional" or an empty one adds no custom rule; any other value is
            // treated as a validation rule name.
            if (!string.IsNullOrEmpty(FieldItem.Verification) && FieldItem.Verification != EnumVerification.optional.ToString())//除了非必填字段
            {
                // The control type is searched for inside this comma-joined text, so for the
                // listed list-like types the custom rule is dropped and only a required rule can
                // remain.
                if ("DropDownList,ListBox,RadioButtonList,FileUpload,CheckBox,CheckBoxList,Label".IndexOf(FieldItem.ControlType) < 0)
                {
                    _Verification = string.Format("custom[{0}]", FieldItem.Verification);
                }
            }

            // With a custom rule, Required gives e.g. "validate[required,custom[email]]" and
            // optional gives "validate[custom[email]]".
            if (!string.IsNullOrEmpty(_Verification))
            {
                if (!FieldItem.Required)
                    return string.Format("validate[{0}]", string.IsNullOrEmpty(_Verification) ? "optional" : _Verification);//可选项 任意 可选项
                else
                    return string.Format("validate[required,{0}]", _Verification);//必填项的处理
            }
            else
            {
                // Without a custom rule the class is "validate[required]" when required, otherwise
                // empty, so no validation class is emitted.
                if (FieldItem.Required)
                    return "validate[required]";//必填项的处理
                else
                    return "";//可选项 非必填
            }
        }



        /// <summary>
        /// 获得Asp.Net输入框的值
        /// </summary>
        /// <param name="fieldItem"></param>
        /// <param name="bpm"></param>
        /// <returns></returns>
        public static string GetWebFormValue(SettingEntity fieldItem, basePortalModule bpm)
        {
            string result = string.Empty;

            // Only name derivation is needed, and that depends solely on the descriptor's Name, so
            // the id-only constructor suffices.
            ControlHelper CtlHelper = new ControlHelper(bpm.ModuleId);
            string ControlName = CtlHelper.ViewControlName(fieldItem);
            string ControlID = CtlHelper.ViewControlID(fieldItem);

            if (fieldItem.ControlType == EnumControlType.CheckBox.ToString())
            {
                // Read through DotNetNuke's WebHelper with an empty-string default when the field
                // is missing.
                result = WebHelper.GetStringParam(System.Web.HttpContext.Current.Request, ControlName, "", true);
                // A browser sends "on" for a ticked box without a value attribute and nothing for
                // an unticked one, so the result is always "true" or "false".
                result = !string.IsNullOrEmpty(result) && result == "on" ? "true" : "false";
            }
            else if (fieldItem.ControlType == EnumControlType.FileUpload.ToString())
            {
                HttpPostedFile file = System.Web.HttpContext.Current.Request.Files[ControlName];
                if (file != null && file.ContentLength > 0)
                    result = string.Format("Url://{0}", FileSystemUtils.UploadFile(file, bpm));
            }
            else if (fieldItem.ControlType == EnumControlType.Urls.ToString())
            {
                // Urls values are not read from the form; they must already be stored in
                // HttpContext.Items under this derived key earlier in the request.
                string richURLName = GetRichUrlsName(fieldItem);

                // Without that item the result stays empty rather than throwing.
                if (bpm.HttpContext.Items.Contains(richURLName))
                {
                    result = Convert.ToString(bpm.HttpContext.Items[richURLName]);
                }

            }
            else
            {
                // Every other kind, including list boxes and checkbox lists, is read as one
                // request parameter under the control name.
                result = WebHelper.GetStringParam(System.Web.HttpContext.Current.Request, ControlName, "", true);
            }

            return result;
        }

        /// <summary>
        /// Key shared with whatever stores the Urls value in HttpContext.Items; underscores and
        /// hyphens are stripped, so Name "my_field-x" gives "RichUrlsmyfieldx".
        /// </summary>
        public static string GetRichUrlsName(SettingEntity fieldItem)
        {
            return string.Format("RichUrls{0}", fieldItem.Name).Replace("_", "").Replace("-", "");
        }

        /// <summary>
        /// 显示Lable
        /// </summary>
        /// <param name="FieldItem"></param>
        /// <param name="Suffix"></param>
        /// <returns></returns>
        public string ViewLable(SettingEntity FieldItem, string Suffix)
        {
            // The for attribute uses the same id as the rendered control, e.g. Alias "Title" with
            // Suffix ":" gives <label for="Ctl_Title">Title:</label>.
            string ControlID = ViewControlID(FieldItem);
            return string.Format("<label for=\"{0}\">{1}{2}</label>", ControlID, FieldItem.Alias, Suffix);
        }
        /// <summary>
        /// Same label with no suffix after the alias.
        /// </summary>
        public string ViewLable(SettingEntity FieldItem)
        {
            return ViewLable(FieldItem, "");
        }


        /// <summary>
        /// 属性的控件名称
        /// </summary>
        /// <param name="FieldItem"></param>
        /// <returns></returns>
        public string ViewControlName(SettingEntity FieldItem)
        {
            // Posted field name; GetWebFormValue relies on this exact prefix to find the value, so
            // both must change together.
            return string.Format("Ctl{0}", FieldItem.Name);
        }

        /// <summary>
        /// 属性的控件ID
        /// </summary>
        /// <param name="FieldItem"></param>
        /// <returns></returns>
        public string ViewControlID(SettingEntity FieldItem)
        {
            // Element id differs from the name by an underscore, e.g. Name "Title" gives id
            // "Ctl_Title" but name "CtlTitle".
            return string.Format("Ctl_{0}", FieldItem.Name);
        }
        /// <summary>
        /// 格式化ＩＣＯＮ
        /// </summary>
        /// <returns></returns>
        public string FormatIcon(string OptionText)
        {
            // Text containing "[*]" is split into a caption and an icon, e.g. "Red[*]red.png"
            // becomes an img for red.png titled Red; text without the marker is returned
            // unchanged.
            if (!string.IsNullOrEmpty(OptionText) && OptionText.IndexOf("[*]") >= 0)
            {
                List<string> _tempList = Common.GetList(OptionText, "[*]");
                OptionText = FormatIcon(_tempList[0], _tempList[1]);
            }
            return OptionText;
        }

        /// <summary>
        /// 格式化ＩＣＯＮ
        /// </summary>
        /// <returns></returns>
        public string FormatIcon(string _Text, string _Icon)
        {
            // An icon containing "[ModulePath]" in any case is treated as a full path, with the
            // placeholder replaced by the module path and used as the img src.
            if (_Icon.IndexOf("[ModulePath]", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                _Icon = Common.ReplaceNoCase(_Icon, "[ModulePath]", BaseModule.ModulePath);
                return string.Format("<img src=\"{0}\" class=\"img-responsive tooltips\" title=\"{1}\" data-placement=\"top\" data-rel=\"tooltip\" data-original-title=\"{1}\" />", _Icon, _Text);

            }
            else
            {
                // Otherwise the icon is a file name inside the images folder of the current skin,
                // whose name comes from the setting chosen by IconPath.
                string _SKinName = BaseModule.Settings_SkinName;
                if (IconPath == "SkinEffects")
                {
                    _SKinName = BaseModule.Settings_SkinEffectName;
                }
                else if (IconPath == "Effects")
                {
                    _SKinName = BaseModule.Settings_EffectName;
                }
                // With ModulePath "/m/", IconPath "Skins", skin "Default" and icon "a.png" the src
                // is "/m/Skins/Default/images/a.png"; the caption fills both title attributes for
                // the tooltip.
                return string.Format("<img src=\"{0}{4}/{1}/images/{2}\" class=\"img-responsive tooltips\" title=\"{3}\" data-placement=\"top\" data-rel=\"tooltip\" data-original-title=\"{3}\" />", BaseModule.ModulePath, _SKinName, _Icon, _Text, IconPath);
            }
        }

    }
}
