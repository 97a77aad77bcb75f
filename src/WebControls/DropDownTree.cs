/*
 * Fills a list control with a category tree, one indented item per category, from the flat list
 * passed in. It walks the tree breadth-first: each pass asks the IDropDownTree source for the
 * children of one parent and inserts them directly after that parent's item. Every child that has
 * children of its own is queued together with the prefix it was given. GetPreFix turns a parent's
 * prefix and the child's position into the box-drawing indent shown before each name. The short
 * overloads start from parent 0 and always dispose the source when done.
 */
namespace NorteNor.Modules.xBlog.WebControls
{
    using System;

    public sealed class DropDownTree
    {
        /// <summary>
        /// Source of child lists, used by every pass and disposed at the end when autoDispose is
        /// true.
        /// </summary>
        private IDropDownTree _DropDownTree;

        /// <summary>
        /// 初始化GoodsType下拉树
        /// </summary>
        /// <param name="dropDownTree"></param>
        public DropDownTree(IDropDownTree dropDownTree)
        {
            _DropDownTree = dropDownTree;
        }

        /// <summary>
        /// 获取数据之前的前缀
        /// </summary>
        /// <param name="isLast">是否是每级分类中的最后一个</param>
        /// <param name="hasChild">是否有子分类</param>
        /// <param name="parentString">父层级的前缀，为字符串连接</param>
        /// <returns></returns>
        private string GetPreFix(bool isLast, bool hasChild, string parentString)
        {
            string str = string.Empty;
            if (!string.IsNullOrEmpty(parentString))
            {
                // Drops the parent's last mark (┬ or ─) and turns its branch mark into │ if
                // siblings follow or a full-width blank if it was last; parent ├┬ with a last,
                // childless child gives │ then └ then ─, that is │└─.
                parentString = parentString.Remove(parentString.Length - 1).Replace("├", "│").Replace("└", "　");
                str += parentString;
            }
            if (isLast)
            {
                str += "└";
            }
            else
            {
                str += "├";
            }
            if (hasChild)//有子集分类
            {
                str += "┬";
            }
            else//没有子集分类
            {
                str += "─";
            }
            return str;
        }

        /// <summary>
        /// 把GoodsType绑定成树状结构到DDL中
        /// </summary>
        /// <param name="ddlGoodsType"></param>
        /// <param name="removeID">要移除的ID</param>
        /// <param name="parentID">父级ID</param>
        /// <param name="autoDispose">是否自动Dispose</param>
        public void BindToDropDownList(System.Web.UI.WebControls.ListControl ddlGoodsType, string removeID, string parentID, bool autoDispose, System.Collections.Generic.List<NorteNor_xBlog_Categorys> Dt)
        {
            if (ddlGoodsType != null)
            {
                System.Web.UI.WebControls.ListItem li = null;
                // nextParentID is the parent whose children the current pass inserts, and
                // preFixStringParent holds that parent's own prefix.
                string nextParentID = parentID;
                string preFixString = string.Empty;
                string preFixStringParent = string.Empty;
                bool isStop = true;

                // The two queues stay in step: each parent ID is enqueued with its item's prefix
                // and both are dequeued together.
                System.Collections.Generic.Queue<string> qParentID = new System.Collections.Generic.Queue<string>();
                System.Collections.Generic.Queue<string> qParentPreFix = new System.Collections.Generic.Queue<string>();

                // Stays 0 for the first insert into an empty list; for an empty parent ID it
                // advances by one per item, appending in order.
                int insertPoint = 0;
                while (isStop)
                {
                    // 1-based position of the child among its parent's children, used for both the
                    // last-child test and the insert offset.
                    int count = 1;

                    System.Collections.Generic.Dictionary<string, string> dic = _DropDownTree.GetChildCategory(nextParentID, Dt);

                    if (dic != null && dic.Count > 0) //获取子级分类数据成功
                    {
                        // The removal happens before the last-child test, so the last mark falls
                        // on the remaining children; the removed ID is never queued, so its whole
                        // subtree is left out.
                        if (!string.IsNullOrEmpty(removeID) && dic.ContainsKey(removeID)) //如果要编辑的ID存在于dic中，则把本身移除
                        {
                            dic.Remove(removeID);
                        }

                        foreach (System.Collections.Generic.KeyValuePair<string, string> kv in dic)
                        {
                            // One extra lookup per child decides whether it gets the branch-down
                            // mark and joins the queue.
                            System.Collections.Generic.Dictionary<string, string> dic2 = _DropDownTree.GetChildCategory(kv.Key, Dt);
                            if (dic2 != null && dic2.Count > 0) //含有子级
                            {
                                preFixString = GetPreFix(count == dic.Count, true, preFixStringParent);
                                li = new System.Web.UI.WebControls.ListItem(preFixString + kv.Value, kv.Key);

                                qParentID.Enqueue(kv.Key);
                                qParentPreFix.Enqueue(preFixString);
                            }
                            else
                            {
                                preFixString = GetPreFix(count == dic.Count, false, preFixStringParent);
                                li = new System.Web.UI.WebControls.ListItem(preFixString + kv.Value, kv.Key);
                            }
                            if (ddlGoodsType.Items.Count != 0)
                            {
                                // Children go right after their parent: parent at index 4 puts the
                                // first child at 5 and the second at 6. For parent 0 this finds a
                                // blank entry with value 0, as CustDropDownList adds, and puts
                                // roots after it; with no such item IndexOf gives -1, so child n
                                // lands at n-1.
                                insertPoint = string.IsNullOrEmpty(nextParentID) ? insertPoint + 1 : ddlGoodsType.Items.IndexOf(ddlGoodsType.Items.FindByValue(nextParentID)) + count;
                            }
                            ddlGoodsType.Items.Insert(insertPoint, li);
                            count++;
                        }

                        // The oldest queued parent is handled next, so each level is filled before
                        // the next; an empty queue ends the loop.
                        if (qParentID.Count > 0)
                        {
                            nextParentID = qParentID.Dequeue();
                            preFixStringParent = qParentPreFix.Dequeue();
                        }
                        else
                        {
                            isStop = false;
                        }
                    }
                    else //没有下级分类，退出循环
                    {
                        // Reached only when the starting parent has no children, since every
                        // queued parent had at least one.
                        break;
                    }
                }
                if (autoDispose)
                {
                    _DropDownTree.Dispose();
                }
            }
        }

        /// <summary>
        /// 把GoodsType绑定成树状结构到ListControl中
        /// </summary>
        /// <param name="ddlGoodsType"></param>
        public void BindToDropDownList(System.Web.UI.WebControls.ListControl ddlGoodsType, System.Collections.Generic.List<NorteNor_xBlog_Categorys> Dt)
        {
            // Whole tree from root parent 0 with nothing excluded.
            BindToDropDownList(ddlGoodsType, string.Empty, "0", true, Dt);
        }

        /// <summary>
        /// 把GoodsType绑定成树状结构到DDL中
        /// </summary>
        /// <param name="ddlGoodsType"></param>
        /// <param name="removeID">要移除的ID</param>
        public void BindToDropDownList(System.Web.UI.WebControls.DropDownList ddlGoodsType, string removeID, System.Collections.Generic.List<NorteNor_xBlog_Categorys> Dt)
        {
            // Same walk from root parent 0, but removeID and everything below it are left out.
            BindToDropDownList(ddlGoodsType, removeID, "0", true, Dt);
        }

        /// <summary>
        /// 把GoodsType绑定成树状结构到DDL中
        /// </summary>
        /// <param name="ddlGoodsType"></param>
        /// <param name="removeID">要移除的ID</param>
        /// <param name="parentID">父级ID</param>
        public void BindToDropDownList(System.Web.UI.WebControls.ListControl ddlGoodsType, string removeID, string parentID, System.Collections.Generic.List<NorteNor_xBlog_Categorys> Dt)
        {
            BindToDropDownList(ddlGoodsType, removeID, parentID, true, Dt);
        }
    }
}
