using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;

using DotNetNuke.Entities.Users;
using DotNetNuke.Services;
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
    /// 用户管理			
    /// </summary>			
    public class Resource_UserList : BasePage
    {
        protected HtmlHead Head1;
        protected HtmlForm form1;
        protected Label lblSearchUser;
        protected TextBox txtTitle;
        protected Button lbSearch;
        protected Button lbCancel;
        protected Literal ctlPagingControl2;
        protected GridView gvArticleList;
        protected Literal ctlPagingControl;

        #region 属性
        /// <summary>
        /// 多语言资源位置
        /// </summary>
        const string ResourceFileRoot = "~/DesktopModules/NorteNor_xBlog/App_LocalResources/Setting_Multimedia.ascx.resx";
        /// <summary>
        /// 站点ID
        /// </summary>
        private int PortalId = WebHelper.GetIntParam(HttpContext.Current.Request, "PortalId", 0);
        /// <summary>
        /// 用户ID
        /// </summary>
        private int UserId = WebHelper.GetIntParam(HttpContext.Current.Request, "UserId", 0);
        /// <summary>
        /// 信息提示
        /// </summary>
        private MessageTips mTips = new MessageTips();
        /// <summary>
        /// 当前页码
        /// </summary>
        public int PageIndex
        {
            get { return WebHelper.GetIntParam(HttpContext.Current.Request, string.Format("PageIndex{0}", ModuleId), 1); }
        }

        /// <summary>
        /// 搜索栏标题
        /// </summary>
        public string Search_Title
        {
            set { Session["Search_Title"] = value; }
            get
            {
                if (Session["Search_Title"] == null)
                    return string.Empty;
                return Convert.ToString(Session["Search_Title"]);
            }
        }

        /// <summary>
        /// 搜索栏开始时间
        /// </summary>
        public DateTime Search_BeginDate
        {
            set { Session["Search_BeginDate"] = value; }
            get
            {
                if (Session["Search_BeginDate"] == null)
                    return DateTime.MinValue;
                return Convert.ToDateTime(Session["Search_BeginDate"]);
            }
        }

        /// <summary>
        /// 搜索栏结束时间
        /// </summary>
        public DateTime Search_EndDate
        {
            set { Session["Search_EndDate"] = value; }
            get
            {
                if (Session["Search_EndDate"] == null)
                    return DateTime.MinValue;
                return Convert.ToDateTime(Session["Search_EndDate"]);
            }
        }

        /// <summary>
        /// 搜索栏分类
        /// </summary>
        public string Search_Categorys
        {
            set { Session["Search_Categorys"] = value; }
            get
            {
                if (Session["Search_Categorys"] == null)
                    return string.Empty;
                return Convert.ToString(Session["Search_Categorys"]);
            }
        }

        /// <summary>
        /// 搜索栏的用户
        /// </summary>
        public string Search_UserName
        {
            set { Session["Search_UserName"] = value; }
            get
            {
                if (Session["Search_UserName"] == null)
                    return string.Empty;
                return Convert.ToString(Session["Search_UserName"]);
            }
        }
        #endregion

        #region DataBind - 数据加载相关
        /// <summary>
        /// 加载数据列表
        /// </summary>
        /// <param name="_PageIndex"></param>
        private void BindDataList(int _PageIndex)
        {
            QueryParam param = new QueryParam();
            int recCount = 0;
            param.PageIndex = _PageIndex;
            param.PageSize = 10;
            ArrayList list = new ArrayList();
            if (!string.IsNullOrEmpty(Search_Title))
            {
                txtTitle.Text = Search_Title;
                list = UserController.GetUsersByUserName(PortalId, string.Format("%{0}%", Search_Title), param.PageIndex - 1, param.PageSize, ref recCount);
            }
            else
                list = UserController.GetUsers(PortalId, param.PageIndex - 1, param.PageSize, ref recCount);
            ctlPagingControl2.Text = ctlPagingControl.Text = new Pager(this.PageIndex, param.PageSize, this.ModuleId, recCount, EnumPageType.NormalURL, true).CreateHtml();
            ctlPagingControl.Visible = recCount > param.PageSize;
            ctlPagingControl2.Visible = recCount > param.PageSize;
            gvArticleList.DataSource = list;
            gvArticleList.DataBind();
        }
        #endregion

        #region 页面加载
        /// <summary>
        /// 绑定页面标签
        /// </summary>
        private void BindPageItem()
        {
            lblSearchUser.Text = Localization.GetString("lblSearchUser.Text", ResourceFileRoot);
            lbSearch.Text = Localization.GetString("lbSearch.Text", ResourceFileRoot);
            lbCancel.Text = Localization.GetString("lbCancel.Text", ResourceFileRoot);
        }

        /// <summary>
        /// 获得搜索条件
        /// </summary>
        /// <returns></returns>
        private List<SearchParam> BindSearch()
        {
            List<SearchParam> list = new List<SearchParam>();
            list.Add(new SearchParam("PortalId", PortalId, SearchType.Equal));
            if (!string.IsNullOrEmpty(Search_Title))
            {
                txtTitle.Text = Search_Title;
                list.Add(new SearchParam("FileName", Search_Title, SearchType.Like));
            }
            list.Add(new SearchParam("FileExtension", "'jpg','gif','png','bpm'", SearchType.In));
            return list;
        }

        /// <summary>
        /// 获取图片
        /// </summary>
        /// <param name="AuthorInfo">用户信息</param>
        /// <returns>图片地址</returns>		
        public string ViewAuthorPic(UserInfo AuthorInfo)
        {
            string userPicUrl = AuthorInfo.Profile.GetPropertyValue("Photo");
            int uid = 0;
            if (!string.IsNullOrEmpty(userPicUrl) && int.TryParse(userPicUrl.Trim(), out uid) && uid > 0)
                userPicUrl = Globals.LinkClick(string.Format("fileid={0}", uid), Null.NullInteger, Null.NullInteger);
            else
            {
                string img = ResolveUrl(string.Format("~/DesktopModules/NorteNor_xBlog/Resource/images/no_user.png"));
                if (img.ToLower().IndexOf("http://") < 0)
                    userPicUrl = string.Format("http://{0}{1}", WebHelper.GetHomeUrl(), img);
            }
            return userPicUrl;
        }
        #endregion

        #region 页面事件
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                VerificationAuthor();
                this.BindDataList(this.PageIndex);
                BindPageItem();
            }
        }

        /// <summary>
        /// 搜索
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void lbSearch_Click(object sender, EventArgs e)
        {
            this.Search_Title = txtTitle.Text.Trim();
            this.BindDataList(1);
            this.BindPageItem();
        }

        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void lbCancel_Click(object sender, EventArgs e)
        {
            try
            {
                ///清空查询条件
                txtTitle.Text = this.Search_Title = string.Empty;
                if (this.PageIndex == 1)
                    BindDataList(1);
                else
                    Response.Redirect(ResolveUrl(string.Format("~/DesktopModules/NorteNor_xBlog/Resource_UserList.aspx?ModuleId={0}&PortalId={1}&UserId={2}", ModuleId, PortalId, UserId)));
            }
            catch (Exception exc) //Module failed to load
            {
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }

        /// <summary>
        /// 操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void gvArticleList_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                UserInfo item = e.Row.DataItem as UserInfo;
                if (item != null && item.UserID > 0)
                {
                    Image imgUserPhoto = e.Row.FindControl("imgUserPhoto") as Image;
                    imgUserPhoto.ImageUrl = ViewAuthorPic(item);
                    Label labUserName = e.Row.FindControl("labUserName") as Label;
                    labUserName.Text = item.Username;
                    Label labDisplayName = e.Row.FindControl("labDisplayName") as Label;
                    labDisplayName.Text = item.DisplayName;
                    HyperLink hlAdditional = e.Row.FindControl("hlAdditional") as HyperLink;
                    hlAdditional.Attributes.Add("onclick", string.Format("ReturnUser('{0}',{1});", HttpUtility.JavaScriptStringEncode(item.DisplayName), item.UserID));
                    hlAdditional.Text = Localization.GetString("hlChoose.Text", ResourceFileRoot);
                }
            }
        }
        #endregion
    }
}
