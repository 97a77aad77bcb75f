/*
 * A GridView column that writes a 1-based row number into each data cell. When IsContinuousArrange
 * is on and the grid pages, numbering continues from earlier pages instead of restarting at 1.
 * Header and footer cells are left to the base class.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Veldanex.Web.UI.WebControls
{
    public class NumberField : DataControlField
    {
        /// <summary>
        /// On by default, so a paged grid keeps counting across pages unless this is turned off.
        /// </summary>
        private bool _IsContinuousArrange = true;
        [System.ComponentModel.Category("Behavior")]
        [System.ComponentModel.Description("序号是否连续的排列(分页状态)")]
        public bool IsContinuousArrange
        {
            set { _IsContinuousArrange = value; }
            get { return _IsContinuousArrange; }
        }
        public override void InitializeCell(DataControlFieldCell cell, DataControlCellType cellType, DataControlRowState rowState, int rowIndex)
        {
            base.InitializeCell(cell, cellType, rowState, rowIndex);
            if (cellType == DataControlCellType.DataCell)
            {
                // rowIndex is the row's position on the current page; when IsContinuousArrange is
                // set, numbering continues across pages.
                int number = rowIndex + 1;
                GridView grid = Control as GridView;
                // The offset applies only when the owning control is a GridView with paging
                // enabled.
                if (_IsContinuousArrange && grid != null && grid.AllowPaging)
                {
                    // For example, PageIndex 2, PageSize 10 and rowIndex 0 give 1 + 2 × 10 = 21.
                    number += grid.PageIndex * grid.PageSize;
                }
                cell.Text = Convert.ToString(number);
            }
        }
        protected override DataControlField CreateField()
        {
            // Needed when the framework clones fields; CopyProperties carries IsContinuousArrange
            // over to the clone.
            return new NumberField();
        }
        protected override void CopyProperties(DataControlField newField)
        {
            ((NumberField)newField).IsContinuousArrange = _IsContinuousArrange;
            // The base class then copies the inherited field properties.
            base.CopyProperties(newField);
        }
    }
}
