/*
 * Defines three small enums for article sort order, editor kind and page URL kind. The first two
 * tag each member with a TextAttribute display string. EnumPageType has no such tags, and its
 * values run 2, 1, 0 in declaration order.
 */
namespace NorteNor.Modules.xBlog
{
    /// <summary>
    /// 排序方式
    /// </summary>
    public enum EnumArticleSequence
    {
        [TextAttribute("Default")]
        Default = 0,
        [TextAttribute("Latest")]
        Latest = 1,
        [TextAttribute("Hottest Comments")]
        Hottest_Comments = 2,
        [TextAttribute("Hottest View")]
        Hottest_View = 3
    }

    /// <summary>
    /// 编辑器类型
    /// </summary>
    public enum EnumEditorType
    {
        [TextAttribute("Default")]
        Default = 0,
        [TextAttribute("Basic")]
        Basic = 1,
        [TextAttribute("Mini")]
        Mini = 2
    }
    /// <summary>
    /// 页面URL类型
    /// </summary>
    public enum EnumPageType
    {
        NormalURL = 2,
        DnnURL = 1,
        Other=0        
    }

}
