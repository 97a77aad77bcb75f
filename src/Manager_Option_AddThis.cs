/*
 * Edits four module settings for the page sharing tool: an on/off flag, which tool is used, custom
 * tool text and a profile ID. On first load the radio list is filled from the EnumSharingTool
 * values, and then the stored settings are shown, with defaults for any missing or empty value.
 * Update writes all four through ModuleController, queues a success message, synchronizes the
 * module and returns to the "AddThis" page. Cancel goes back to the "Setting" page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Framework;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Modules.Actions;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Security;
using System.Collections.Generic;
namespace NorteNor.Modules.xBlog
{
    public class Manager_Option_AddThis : basePortalModule
    {
        protected CheckBox cbSharingToolEnable;
        protected RadioButtonList rblSharingTool;
        protected TextBox txtCustomSharingTool;
        protected TextBox txtAddThisProfileID;
        protected Button cmdUpdate;
        protected Button cmdCancel;

        MessageTips mTips = new MessageTips();
        /// <summary>
        /// Static, so one controller instance serves every request to this control.
        /// </summary>
        private static ModuleController controller = new ModuleController();
        protected void Page_Load(object sender, EventArgs e)
        {

            if (!IsPostBack)
            {
                try
                {
                    // The items must be bound first, because selecting the stored value needs the
                    // list to be filled.
                    BindPageItem();
                    BindDataItem();
                }
                catch (Exception exc)
                {
                    ProcessModuleLoadException(exc);
                }
            }
        }
        protected void cmdUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                SetDataItem();
                Response.Redirect(xUrl("AddThis"), false);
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
            catch (Exception exc)
            {
                ProcessModuleLoadException(exc);
            }
        }

        private void BindDataItem()
        {
            // Null and empty settings both fall back to a default: empty text, a fixed profile ID,
            // the tool enabled, and the EnumSharingTool.AddThis value.
            txtCustomSharingTool.Text = Settings["xBlog_CustomSharingTool"] != null&&!string.IsNullOrEmpty(Settings["xBlog_CustomSharingTool"].ToString()) ? Convert.ToString(Settings["xBlog_CustomSharingTool"]) : "";
            txtAddThisProfileID.Text = Settings["xBlog_AddThisProfileID"] != null&&!string.IsNullOrEmpty(Settings["xBlog_AddThisProfileID"].ToString()) ? Convert.ToString(Settings["xBlog_AddThisProfileID"]) : "ra-4fe035a622be51f0";
            // Reads back the "True"/"False" text that SetDataItem writes from bool.ToString.
            cbSharingToolEnable.Checked = Settings["xBlog_SharingToolEnable"] != null&&!string.IsNullOrEmpty(Settings["xBlog_SharingToolEnable"].ToString()) ? Convert.ToBoolean(Settings["xBlog_SharingToolEnable"]) : true;
            WebHelper.SelectedListByValue(rblSharingTool, (Settings["xBlog_SharingTool"] != null&&!string.IsNullOrEmpty(Settings["xBlog_SharingTool"].ToString()) ? Convert.ToInt32(Settings["xBlog_SharingTool"]) : (int)EnumSharingTool.AddThis));
        }

        private void SetDataItem()
        {
            controller.UpdateModuleSetting(this.ModuleId, "xBlog_CustomSharingTool", txtCustomSharingTool.Text.Trim());
            controller.UpdateModuleSetting(this.ModuleId, "xBlog_AddThisProfileID", txtAddThisProfileID.Text.Trim());
            // Stores the item's value, which is the enum's integer as text. With no selection,
            // SelectedIndex is -1 and the indexer throws, which the catch in cmdUpdate_Click
            // handles.
            controller.UpdateModuleSetting(this.ModuleId, "xBlog_SharingTool", rblSharingTool.Items[rblSharingTool.SelectedIndex].Value);
            controller.UpdateModuleSetting(this.ModuleId, "xBlog_SharingToolEnable", cbSharingToolEnable.Checked.ToString());
            mTips.LoadMessage("UpdateSettingsSuccess", EnumTips.Success, this, new string[] { "" });
            SynchronizeModule();
        }
        public void BindPageItem()
        {
            List<EnumEntity> items = EnumHelper.GetEnumList(typeof(EnumSharingTool));
            for (int i = 0; i < items.Count; i++)
            {
                EnumSharingTool tmpVal = (EnumSharingTool)items[i].Value;
                if (tmpVal != EnumSharingTool.Custom)
                {
                    // Every entry except Custom is shown as an image named after its enum text;
                    // for example, text "X" gives {ModulePath}Resource/images/addthis/X.png with
                    // alt 'X'. The Value stays the enum integer, so stored settings still match.
                    items[i].Text = String.Format("<img src=\"{0}Resource/images/addthis/{1}.png\" alt='{1}' />",this.ModulePath, items[i].Text);
                }
            }
            WebHelper.BindList(rblSharingTool, items, "Text", "Value");
        }
    }
}
