/*
 * Contract for pluggable comment filters bound to a module id: each is initialized, asked to Check
 * a comment, and sent misjudged comments through Report.
 */
namespace NorteNor.Modules.xBlog.Filter
{
    public interface ICustomFilter
    {
        //是否拒绝所有Filter并结束执行  
        bool FallThrough { get; }

        //返回ModuleID
        int ModuleID { get; set; }

        //检查Comment
        bool Check(NorteNor_xBlog_Comments comment);

        //初始化时执行
        bool Initialize();

        //发生误判或漏判时调用
        void Report(NorteNor_xBlog_Comments comment);
    }
}
