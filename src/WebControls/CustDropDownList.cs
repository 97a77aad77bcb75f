/*
 * A DropDownList that puts a bracketed blank entry with value 0 at the top, such as [Select] when
 * editing or [all] when searching, chosen by IsAddEmpty and IsAddAll. The entry is inserted at
 * Init and again after every DataBind, because binding with a data source clears the items. When
 * the control is disabled it renders only the selected item's text as a plain label instead of a
 * select box.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace NorteNor.Modules.xBlog.WebControls
{
    [ToolboxData("<{0}:CustDropDownList runat=\"server\"> </{0}:CustDropDownList>")]
    public class CustDropDownList : DropDownList
    {

        #region 私有变量

        /// <summary>
        /// Defaults: a blank entry is added and it uses EditText; AllText is used only when
        /// IsAddAll is true.
        /// </summary>
        private bool blAddEmpty = true;   //下拉框是否添加空行
        private bool blAddAll = false;    //添加空行的方式 true为全部 false为请选择
        private string strAllText = "all"; //设置空行的内容
        private string strEditText = "Select"; //设置空行的内容 

        #endregion 

        #region 属性

        /// <summary>
        /// 设置是否添加空选择项
        /// </summary>
        [Category("CustProperty")]
        [Description("是否添加空选择项")]
        public bool IsAddEmpty
        {
            get
            {
                return blAddEmpty;
            }
            set
            {
                blAddEmpty = value;
            }
        }

        /// <summary>
        /// 判断空选择项为[请选择]还是为[全部]
        /// </summary>
        [Category("CustProperty")]
        [Description("空选择项为[全部]设为true,空选择项为[请选择]设为false")]
        public bool IsAddAll
        {
            get
            {
                return blAddAll;
            }
            set
            {
                blAddAll = value;
            }
        }

        /// <summary>
        /// 查询时，空选择的文本，例如：全部
        /// </summary>
        [Category("CustProperty")]
        [Description("查询时，空选择的文本，例如：全部")]
        public string AllText
        {
            get
            {
                return strAllText;
            }
            set
            {
                strAllText = value;
            }
        }

        /// <summary>
        /// 编辑时，空选择的文本，例如：请选择
        /// </summary>
        [Category("CustProperty")]
        [Description("编辑时，空选择的文本，例如：请选择")]
        public string EditText
        {
            get
            {
                return strEditText;
            }
            set
            {
                strEditText = value;
            }
        }

        /// <summary>
        /// 枚举类型
        /// </summary>
        [Category("CustProperty")]
        [Description("下拉框绑定的枚举类型")]
        public Type EnumType
        {
            // Write-only: assigning an enum type binds the list at once to the Text and Value
            // columns of the table EnumHelper builds, and the overridden DataBind then restores
            // the blank entry.
            set
            {
                this.DataSource = EnumHelper.GetEnumTable(value).DefaultView;
                this.DataTextField = "Text";
                this.DataValueField = "Value";
                DataBind();
            }
        }

        #endregion 

        #region 默认项

        /// <summary>
        /// 初始化时默认加载可添加的空行
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            // Inserted before base.OnInit so the entry exists even if the list is never
            // data-bound.
            AddDefaultItem();
            base.OnInit(e);
        }

        /// <summary>
        /// 绑定数据前清空下来列表，解决向下拉列表多次插入空行的问题
        /// </summary>
        public override void DataBind()
        {
            // Binding first and inserting afterwards puts the blank entry at index 0 above the
            // bound items; in the other order, binding would clear it.
            base.DataBind();
            if (this.DataSource != null || !String.IsNullOrEmpty(this.DataSourceID))
            {
                AddDefaultItem();
            }
        }

        /// <summary>
        /// 判断添加编辑空选择项还是查询空选择项
        /// </summary>
        private void AddDefaultItem()
        {
            if (blAddEmpty)
            {
                if (blAddAll)
                {
                    InsertItem(strAllText.Trim(), "0");
                }
                else
                {
                    InsertItem(strEditText.Trim(), "0");
                }
            }
        }

        /// <summary>
        /// 添加可选空行，作为初始默认选中项
        /// </summary>
        protected void InsertItem(string Text, string Value)
        {
            // Always goes to index 0 with brackets added, so EditText Select shows as [Select].
            this.Items.Insert(0, new System.Web.UI.WebControls.ListItem("[" + Text + "]", Value));
        }


        #endregion   

        #region 渲染方法

        /// <summary>
        /// 重写Render方法
        /// </summary>
        /// <param name="writer">HtmlTextWriter writer</param>
        protected override void Render(System.Web.UI.HtmlTextWriter writer)
        {
            if (this.Enabled)
            {

                string Msg = this.SelectedIndex.ToString();
                base.Render(writer);
            }
            else
            {
                // With nothing selected the label text is empty.
                string Msg = this.SelectedItem == null ? "" : this.SelectedItem.Text;

                System.Web.UI.WebControls.Label lblContrl = new System.Web.UI.WebControls.Label();
                lblContrl.Text = Msg;
               // The temporary Label never joins the page's control tree; it only writes its
               // markup into this control's output.
               lblContrl.RenderControl(writer);

            }
        }

        /// <summary>
        /// 创建控件集合
        /// </summary>
        /// <returns>返回一个新的ControlCollection对象控件集合</returns>
        protected override System.Web.UI.ControlCollection CreateControlCollection()
        {
            // Returns an ordinary ControlCollection, which accepts child controls.
            return new System.Web.UI.ControlCollection(this);
        }

        #endregion
    }
}
