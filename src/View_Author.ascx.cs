using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Text;

using DotNetNuke;
using DotNetNuke.Services.Localization;
using DotNetNuke.Security;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Common;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Entities.Modules.Actions;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Security.Permissions;

namespace NorteNor.Modules.xBlog
{
    /// <summary>			
    /// 文章作者列表			
    /// </summary>			
    public class View_Author : basePortalModule, IActionable
    {
        protected Literal liContent;

        /// <summary>
        /// 显示数量
        /// </summary>
        private int DisplayNumber
        {
            get
            {
                if (Settings["xBlog_Author_DisplayNumber"] == null || string.IsNullOrEmpty(Settings["xBlog_Author_DisplayNumber"].ToString()))
                    return 5;
                return Convert.ToInt32(Settings["xBlog_Author_DisplayNumber"]);
            }
        }

        #region DataBind - 数据加载相关
        /// <summary>
        /// 加载数据列表
        /// </summary>
        private void BindDataItem()
        {
            //判断当前模块和同步模块是否一致，来控制是否显示已配置的内容
            if (ModuleId != Settings_ModuleID && Settings_ModuleID != 0)
            {
                //加载主题模板
                NorteNor_xBlog_Themes item = ThemeItem;
                if (item != null && item.ID > 0)
                {
                    Hashtable attributes = new Hashtable();
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat("select top {0} xx.CreateUser, ", DisplayNumber);
                    sb.AppendFormat("(select Count(1) from  {0}  ", Entity<NorteNor_xBlog_Articles>.Meta.TableName);
                    sb.AppendFormat("where ModuleId = {0}  ", Settings_ModuleID);
                    sb.AppendFormat("and [Status] = {0}  ", (int)EnumStatus.判定有效);
                    sb.AppendFormat("and CreateUser = xx.CreateUser ) as xCount  from   {0} as xx ", Entity<NorteNor_xBlog_Articles>.Meta.TableName);
                    sb.AppendFormat("where ModuleId = {0} ", Settings_ModuleID);
                    sb.AppendFormat("and [Status] = {0} ", (int)EnumStatus.判定有效);
                    sb.AppendFormat("group by CreateUser order by xCount desc ");
                    DAL dal = DAL.Create(Entity<NorteNor_xBlog_Articles>.Meta.ConnName);
                    DataSet list = dal.Select(sb.ToString(), "xx");
                    List<AuthorEntity> author = new List<AuthorEntity>();
                    if (list != null && list.Tables.Count > 0)
                    {
                        AuthorEntity model;
                        foreach (DataRow row in list.Tables[0].Rows)
                        {
                            model = new AuthorEntity();
                            model.ModuleId = Settings_ModuleID;
                            model.PortalId = this.PortalId;
                            model.CreateUser = Convert.ToInt32(row["CreateUser"]);
                            model.Count = Convert.ToInt32(row["xCount"]);
                            author.Add(model);
                        }
                    }
                    attributes.Add("DataList", author);
                    liContent.Text = HttpUtility.HtmlDecode(ViewTemplate(item, EnumThemeList.View_Author, attributes));
                }
                else
                {
                    liContent.Text = ViewNoTemplate();
                }
            }
            else
            {
                liContent.Text = ViewNoSettingBind();
            }
        }
        #endregion

        #region 事件
        /// <summary>
        /// 加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                LoadViewScript();
                this.LoadThemeScript();
                if (!IsPostBack)
                    this.BindDataItem();
            }
            catch (Exception exc) //模块失败处理
            {
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }
        #endregion

        #region Optional Interfaces

        /// <summary>
        /// 设置模块操作菜单
        /// </summary>
        public ModuleActionCollection ModuleActions
        {
            get
            {
                ModuleActionCollection actions = new ModuleActionCollection();
                actions.Add(GetNextActionID(), Localization.GetString("Options.Text", LocalResourceFile), ModuleActionType.AddContent, "", "settings.gif", EditUrl("Options"), false, SecurityAccessLevel.Edit, true, false);
                return actions;
            }
        }
        #endregion
    }
}
