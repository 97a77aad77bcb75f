/*
 * Supplies DropDownTree with one level of the category tree at a time: GetChildCategory returns
 * the direct children of a parent as ID-to-name pairs in list order. The DropDownTree property
 * wraps this object in a new DropDownTree on each access.
 */
namespace NorteNor.Modules.xBlog.WebControls
{
    using System;
    using System.Collections.Generic;

    public class CategoryDropDownTree : IDropDownTree, IDisposable
    {
        /// <summary>
        /// 获取指定ParentID的List数据
        /// </summary>
        /// <param name="parentID"></param>
        /// <returns></returns>
        public Dictionary<string, string> GetChildCategory(string parentID, List<NorteNor_xBlog_Categorys> dts)
        {
            Dictionary<string, string> childCategory = new Dictionary<string, string>();
            if (dts != null && dts.Count > 0)
            {
                // Matches on the text form of ParentID, so the root parent 0 finds categories
                // whose ParentID prints as 0; Add throws if two children share an ID.
                List<NorteNor_xBlog_Categorys> rows = dts.FindAll(M => M.ParentID.ToString() == parentID);
                if (rows != null && rows.Count > 0)
                {
                    for (int i = 0; i < rows.Count; i++)
                    {
                        childCategory.Add(Convert.ToString(rows[i].ID), rows[i].Name);
                    }
                }
            }
            return childCategory;

        }
        public DropDownTree DropDownTree
        {
            get
            {
                return new DropDownTree(this);
            }
        }

        public void Dispose()
        {
        }
    }
}
