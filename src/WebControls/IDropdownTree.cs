namespace NorteNor.Modules.xBlog.WebControls
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// 获取下拉树数据
    /// </summary>
    public interface IDropDownTree : IDisposable
    {
        /// <summary>
        /// 获取指定ParentID的List数据
        /// </summary>
        /// <param name="parentID"></param>
        /// <returns></returns>
        Dictionary<string, string> GetChildCategory(string parentID, List<NorteNor_xBlog_Categorys> dts);
    }
}
