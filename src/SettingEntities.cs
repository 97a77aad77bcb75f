/*
 * Records read from the module's XML files through XmlFormat (one public property per child
 * element, the XPath on the class) and small records passed between screens.
 */
using System.Collections.Generic;
using System.Linq;

namespace NorteNor.Modules.xBlog
{
    /// <summary>
    /// 选项定义 (one generated editor control)
    /// </summary>
    [XmlEntityAttributes("NorteNor_xBlog//Settings//Setting")]
    public class SettingEntity
    {
        public string Name { get; set; }
        public string Alias { get; set; }
        public string Description { get; set; }
        public string Group { get; set; }
        public string ControlType { get; set; }
        public string DefaultValue { get; set; }
        public string ListContent { get; set; }
        public string Direction { get; set; }
        public string Verification { get; set; }
        public bool Required { get; set; }
        public string Relation { get; set; }
        public int Width { get; set; }
        public int Rows { get; set; }
    }

    /// <summary>
    /// 主题选项定义 (theme view XML)
    /// </summary>
    [XmlEntityAttributes("NorteNor_xBlog//Settings//Setting")]
    public class ThemeSettingEntity
    {
        public string Name { get; set; }
        public string Alias { get; set; }
        public string Description { get; set; }
        public string ControlType { get; set; }
        public string DefaultValue { get; set; }
        public string ListContent { get; set; }
        public bool Required { get; set; }
        public string Verification { get; set; }
        public int Width { get; set; }
        public int Rows { get; set; }
    }

    [XmlEntityAttributes("NorteNor_xBlog//Groups//Group")]
    public class GroupEntity
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// 皮肤/效果描述 (SkinDB.xml)
    /// </summary>
    [XmlEntityAttributes("NorteNor_xBlog//XmlDB")]
    public class XmlDBEntity
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Version { get; set; }
        public string Thumbnails { get; set; }
        public string DemoUrl { get; set; }
        public string DataListOption { get; set; }
        public bool DisplayEffect { get; set; }
    }

    /// <summary>
    /// 主题视图描述 (view_*.xml beside a theme template)
    /// </summary>
    [XmlEntityAttributes("NorteNor_xBlog//Theme")]
    public class ThemeXmlEntity
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Thumbnails { get; set; }
        public string GlobalScript { get; set; }
        public string EffectScript { get; set; }
    }

    [XmlEntityAttributes("NorteNor_xBlog//GallerySettingsEntityList//GallerySettingsEntityItem")]
    public class GallerySettingsEntity
    {
        public GallerySettingsEntity() { }

        public GallerySettingsEntity(string SettingName, string SettingValue)
        {
            this.SettingName = SettingName;
            this.SettingValue = SettingValue;
        }

        public string SettingName { get; set; }
        public string SettingValue { get; set; }
    }

    /// <summary>
    /// 管理菜单项 (Resource/xml/Tabs*.xml)
    /// </summary>
    [XmlEntityAttributes("NorteNor_xBlog//Tabs//Tab")]
    public class MenuTabItem
    {
        public string Token { get; set; }
        public string Title { get; set; }
        public string Parent { get; set; }
        public string Src { get; set; }
        public string Link { get; set; }
        public string Parameter { get; set; }
        public string Icon { get; set; }
        public bool Visible { get; set; }
        public bool IsAdministrator { get; set; }
    }

    /// <summary>
    /// Menu items in order; tokens are matched without regard to case.
    /// </summary>
    public class MenuTabCollection
    {
        private List<MenuTabItem> _Items = new List<MenuTabItem>();

        public MenuTabItem this[string Token]
        {
            get { return _Items.Find(r => r != null && string.Equals(r.Token, Token, System.StringComparison.OrdinalIgnoreCase)); }
        }

        public bool ContainsKey(string Token)
        {
            return this[Token] != null;
        }

        public int Count { get { return _Items.Count; } }

        public void Add(MenuTabItem Item)
        {
            _Items.Add(Item);
        }

        public List<MenuTabItem> ToList()
        {
            return _Items.Where(r => r != null).ToList();
        }

        public List<MenuTabItem> FindByParent(string Token)
        {
            return _Items.FindAll(r => r != null && r.Visible && string.Equals(r.Parent, Token, System.StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>
    /// 设置菜单项 (Setting_TonkenCenter)
    /// </summary>
    public class TokenItem
    {
        public TokenItem() { ChildList = new List<TokenItem>(); }

        public TokenItem(string Token, string Title, string Src) : this(Token, Title, Src, null) { }

        public TokenItem(string Token, string Title, string Src, List<string> UrlItems) : this()
        {
            this.Token = Token;
            this.Title = Title;
            this.Src = Src;
            this.UrlItems = UrlItems != null ? UrlItems.ToArray() : new string[0];
        }

        public string Token { get; set; }
        public string Title { get; set; }
        public string Src { get; set; }
        public string[] UrlItems { get; set; }
        public TokenItem ThisItem { get; set; }
        public List<TokenItem> ChildList { get; private set; }
    }

    public class KeyValueEntity
    {
        public KeyValueEntity() { }

        public KeyValueEntity(string Key, object Value)
        {
            this.Key = Key;
            this.Value = Value;
        }

        public string Key { get; set; }
        public object Value { get; set; }
    }

    /// <summary>
    /// 列表筛选导航 (the "filtered by …" bar of list templates)
    /// </summary>
    public class NavigationEntity
    {
        public bool IsView { get; set; }
        public string Mode { get; set; }
        public string Title { get; set; }
        public string Content { get; set; }
        public int AuthorID { get; set; }
    }

    /// <summary>
    /// 订阅导出行: the properties are the spreadsheet columns
    /// </summary>
    public class SubscriptionMailExcelOutput
    {
        public int Number { get; set; }
        public string Email { get; set; }
        public string Name { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public string Status { get; set; }
        public string Type { get; set; }
        public string User { get; set; }
        public string Role { get; set; }
    }

    /// <summary>
    /// Tags or categories of an imported post.
    /// </summary>
    public class StateList<T> : List<T>
    {
    }
}

namespace NorteNor.Modules.xBlog.UI.SkinControls
{
    [XmlEntityAttributes("NorteNor_xBlog//Options//Option")]
    public class OptionItem
    {
        public string Text { get; set; }
        public string Value { get; set; }
    }
}

namespace NorteNor.Modules.xBlog.contract
{
    /// <summary>
    /// 分享服务 (Resource/xml/ShareService.xml)
    /// </summary>
    [XmlEntityAttributes("NorteNor_xBlog//Services//Service")]
    public class ServiceDB
    {
        public string Token { get; set; }
        public string Name { get; set; }
        public string assemblyName { get; set; }
        public string typeName { get; set; }
    }
}
