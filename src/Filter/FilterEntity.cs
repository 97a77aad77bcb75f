using DotNetNuke;
using DotNetNuke.Entities.Users;

namespace NorteNor.Modules.xBlog.Filter
{
    /// <summary>
    /// 过滤字段实体
    /// </summary>
    public class FilterEntity
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="__FilterName">过滤器名称</param>
        /// <param name="__DllName">过滤器文件</param>
        /// <param name="__ClassName">类名称</param>
        public FilterEntity(string __FilterName, string __DllName, string __ClassName)
        {
            FilterName = __FilterName;
            DllName = __DllName;
            ClassName = __ClassName;
        }

        /// <summary>
        /// 过滤器名称
        /// </summary>
        private string _FilterName = string.Empty;
        public string FilterName
        {
            get { return _FilterName; }
            set { _FilterName = value; }
        }

        /// <summary>
        /// 过滤器文件
        /// </summary>
        private string _DllName = string.Empty;
        public string DllName
        {
            get { return _DllName; }
            set { _DllName = value; }
        }

        /// <summary>
        /// 类名称
        /// </summary>
        private string _ClassName = string.Empty;
        public string ClassName
        {
            get { return _ClassName; }
            set { _ClassName = value; }
        }

        /// <summary>
        /// 过滤总数
        /// </summary>
        private int _CheckCount;
        public int CheckCount
        {
            get { return _CheckCount; }
            set { _CheckCount = value; }
        }

        /// <summary>
        /// 标记为垃圾数
        /// </summary>
        private int _SpamCount;
        public int SpamCount
        {
            get { return _SpamCount; }
            set { _SpamCount = value; }
        }

        /// <summary>
        /// 标记为错误数
        /// </summary>
        private int _ErrorCount;
        public int ErrorCount
        {
            get { return _ErrorCount; }
            set { _ErrorCount = value; }
        }
    }
}
