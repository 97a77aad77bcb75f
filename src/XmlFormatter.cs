/*
 * Maps XML nodes to plain objects, and objects back into XML text, by reflection. An XmlFormat
 * wraps one XmlDocument, either loaded from a file path or handed in. Each entity type names its
 * nodes with an XmlEntityAttributes XPath, and ToList fills one object per matching node by
 * matching child element names to property names. ToXml goes the other way, writing every public
 * property of each item as a CDATA element into the file at XmlUrl, which is read as a
 * String.Format template.
 */
namespace NorteNor.Modules.xBlog
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using System.Xml;
    using System.Xml.XPath;
    using System.Xml.Linq;

    public static class XmlDocumentExtensions
    {
        // Methods
        public static XDocument ToXDocument(this XmlDocument document)
        {
            return ToXDocument(document, LoadOptions.None);
        }

        public static XDocument ToXDocument(this XmlDocument document, LoadOptions options)
        {
            // Streams the existing nodes through an XmlNodeReader, and XDocument.Load builds a new
            // tree from them before the reader is disposed.
            using (XmlNodeReader reader = new XmlNodeReader(document))
            {
                return XDocument.Load(reader, options);
            }
        }
    }


    /// <summary>
    /// XML格式化操作类
    /// </summary>
    public class XmlFormat
    {
        private Type _ThisType;
        private string _XmlUrl = string.Empty;
        /// <summary>
        /// Starts as an empty document, so queries on a fresh instance just find no nodes.
        /// </summary>
        private XmlDocument _xmlDoc = new XmlDocument();

        #region 构造函数
        public XmlFormat(string __XmlUrl)//参数为XML路径
        {
            _XmlUrl = __XmlUrl;
            // The path must be set before LoadXML, which reads only from _XmlUrl.
            LoadXML();
        }

        public XmlFormat(XmlDocument __xmlDoc)//参数为XML文档
        {
            // XmlUrl stays empty here, so ToXml has no template to read until it is set.
            _xmlDoc = __xmlDoc;
        }

        public XmlFormat()
        {
        }
        #endregion

        #region 属性存储器
        public string XmlUrl
        {
            get
            {
                return _XmlUrl;
            }
            set
            {
                _XmlUrl = value;
            }
        }

        public Type ThisType
        {
            get
            {
                return _ThisType;
            }
            set
            {
                _ThisType = value;
            }
        }

        public XmlDocument XmlDoc
        {
            get { return _xmlDoc; }
            set { _xmlDoc = value; }
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// 将XML文件信息导入到XmlDocument中
        /// </summary>
        private void LoadXML()
        {
            try
            {
                if (!string.IsNullOrEmpty(_XmlUrl) && File.Exists(_XmlUrl))
                {
                    // A null XmlResolver stops the load from fetching external DTDs or entities.
                    _xmlDoc.XmlResolver = null;
                    // A missing path skips loading, and any load exception is discarded by the
                    // empty catch, so the constructor does not throw on a bad file.
                    _xmlDoc.Load(_XmlUrl);
                }
            }
            catch
            {
            }
        }
        #endregion

        #region 公共方法

        /// <summary>
        /// 转换成XML节点集
        /// </summary>
        /// <param name="t"></param>
        /// <returns></returns>
        public XmlNodeList ToNodeList(Type t)
        {
            if (_xmlDoc != null)
            {
                // T must carry XmlEntityAttributes; without it GetCustomAttribute returns null and
                // reading xPath throws a NullReferenceException.
                XmlEntityAttributes xp = XmlEntityAttributes.GetCustomAttribute(t);
                // Evaluated from the document node, so NorteNor_xBlog//Config selects every Config
                // element at any depth under a root NorteNor_xBlog.
                return _xmlDoc.SelectNodes(xp.xPath);
            }
            else return null;
        }

        /// <summary>
        /// if, 要求属性与XML的节点Name名称要一致，且属性节点不能为空或者null，
        /// 否则属性无法赋值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public List<T> ToList<T>() where T : new()
        {
            List<T> t = new List<T>();
            if (_xmlDoc != null)
            {
                System.Xml.XmlNodeList list = ToNodeList(typeof(T));
                if (list != null && list.Count > 0)
                {
                    Type type = typeof(T);
                    // Only public properties take part, matched case-sensitively against the child
                    // element names of each node.
                    PropertyInfo[] infos = type.GetProperties();
                    foreach (System.Xml.XmlNode node in list)
                    {
                        T _iL = new T();

                        bool AllowAdd = false;

                        foreach (PropertyInfo Property in infos)
                        {
                            string PropertyName = Property.Name;
                            // Missing elements and blank text are skipped, keeping the
                            // constructor's value; a node whose only filled child is Name with
                            // text Theme gives an ExtendConfigDB with Name Theme and the other
                            // fields empty.
                            if (node[PropertyName] != null && !string.IsNullOrEmpty(node[PropertyName].InnerText.Trim()))
                            {
                                // Text is trimmed and converted to the property type; text that
                                // does not parse, such as abc for an int property, throws.
                                _iL = SetPropertyValue(_iL, PropertyName, node[PropertyName].InnerText.Trim());
                                AllowAdd = true;
                            }
                        }

                        // A node that sets no property is dropped, so the list can be shorter than
                        // ToCount reports.
                        if (AllowAdd)
                            t.Add(_iL);
                    }
                }
            }
            return t;
        }

        /// <summary>
        /// 如果没有值，则返回一个new实例
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T ToItem<T>() where T : new()
        {
            List<T> t = ToList<T>();
            if (t != null && t.Count > 0)
            {
                // Only the first matching node is used.
                return t[0];
            }
            else return new T();
        }

        /// <summary>
        /// 返回XML节点数量
        /// </summary>
        public int ToCount<T>()
        {
            if (_xmlDoc != null)
            {
                // Counts every matching node, including those ToList drops for having no usable
                // values.
                XmlNodeList list = ToNodeList(typeof(T));
                if (list != null)
                {
                    return list.Count;
                }
            }
            return 0;
        }

        /// <summary>
        /// 转换成XML
        /// </summary>
        public string ToXml<T>(List<T> list)
        {
            StringBuilder result = new StringBuilder();
            // The file at XmlUrl is the template: placeholder {0} receives the ArticleList block,
            // and literal braces in the file must be doubled or String.Format throws.
            using (StreamReader sr = new StreamReader(XmlUrl))
            {
                string value = sr.ReadToEnd();

                if (list != null && list.Count > 0)
                {
                    Type type = typeof(T);
                    PropertyInfo[] infos = type.GetProperties();
                    // Each item becomes an ArticleItem and each public property a same-named child
                    // with its value in CDATA; a null or empty list leaves {0} empty.
                    result.Append("  <ArticleList>").AppendLine();
                    foreach (T item in list)
                    {
                        result.Append("    <ArticleItem>").AppendLine();
                        foreach (PropertyInfo info in infos)
                        {
                            object _value = info.GetValue(item, null);
                            result.AppendFormat("      <{0}><![CDATA[{1}]]></{0}>", info.Name, FormatValueToString(_value, info.PropertyType).Replace("]]>", "]]]]><![CDATA[>")).AppendLine();
                        }
                        result.Append("    </ArticleItem>").AppendLine();
                    }
                    result.Append("  </ArticleList>").AppendLine();
                }
                sr.Close();
                return String.Format(value, result.ToString());
            }
        }

        public string ToXml<T>(List<T> list, List<GallerySettingsEntity> Settings)
        {
            StringBuilder result = new StringBuilder();
            StringBuilder resultGallery = new StringBuilder();
            using (StreamReader sr = new StreamReader(XmlUrl))
            {
                // Same template rule, with {0} for the items and {1} for the settings text.
                string value = sr.ReadToEnd();

                if (list != null && list.Count > 0)
                {
                    Type type = typeof(T);
                    PropertyInfo[] infos = type.GetProperties();
                    result.Append("  <ArticleList>").AppendLine();
                    foreach (T item in list)
                    {
                        result.Append("    <ArticleItem>").AppendLine();
                        foreach (PropertyInfo info in infos)
                        {
                            object _value = info.GetValue(item, null);
                            result.AppendFormat("      <{0}><![CDATA[{1}]]></{0}>", info.Name, FormatValueToString(_value, info.PropertyType).Replace("]]>", "]]]]><![CDATA[>")).AppendLine();
                        }
                        result.Append("    </ArticleItem>").AppendLine();
                    }
                    result.Append("  </ArticleList>").AppendLine();
                }

                if (Settings != null && Settings.Count > 0)
                {
                    Type type = typeof(GallerySettingsEntity);
                    PropertyInfo[] infos = type.GetProperties();
                    resultGallery.AppendFormat("  <{0}List>", type.Name).AppendLine();
                    foreach (GallerySettingsEntity item in Settings)
                    {
                        // Settings items are named after their type, as GallerySettingsEntityItem,
                        // and go into the text that fills {1}.
                        resultGallery.AppendFormat("    <{0}Item>", type.Name).AppendLine();
                        foreach (PropertyInfo info in infos)
                        {
                            object _value = info.GetValue(item, null);
                            resultGallery.AppendFormat("      <{0}><![CDATA[{1}]]></{0}>", info.Name, FormatValueToString(_value, info.PropertyType).Replace("]]>", "]]]]><![CDATA[>")).AppendLine();
                        }
                        resultGallery.AppendFormat("    </{0}Item>", type.Name).AppendLine();
                    }
                    resultGallery.AppendFormat("  </{0}List>", type.Name).AppendLine();
                }


                sr.Close();
                return String.Format(value, result.ToString(), resultGallery.ToString());
            }
        }

        /// <summary>
        /// 格式化字符型类型的值
        /// </summary>
        /// <param name="_value"></param>
        /// <param name="t"></param>
        /// <returns></returns>
        public static string FormatValueToString(object _value, Type t)
        {
            string PropertyValue = string.Empty;
            // Null gives an empty string, written out as an empty CDATA section.
            if (_value != null)
            {
                // Only a property typed exactly DateTime gets the invariant yyyy-MM-ddTHH:mm:ss
                // form; a DateTime? property does not equal typeof(DateTime) and falls to
                // Convert.ToString.
                if (t == typeof(DateTime))
                {
                    PropertyValue = Convert.ToDateTime(_value).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
                }
                else
                {
                    PropertyValue = Convert.ToString(_value);
                }
            }

            return PropertyValue;
        }

        /// <summary>
        /// 根据属性名给指定属性赋值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="t"></param>
        /// <param name="PropertyName"></param>
        /// <param name="PropertyValue">必须和属性类型一致</param>
        public T SetPropertyValue<T>(T t, String PropertyName, Object PropertyValue)
        {
            if (t != null)
            {
                Type type = typeof(T);

                List<PropertyInfo> infos = Common.Split<PropertyInfo>(type.GetProperties(), 0, 999);
                // Lookup is by exact, case-sensitive name; an unknown name leaves t unchanged.
                if (infos.Exists(r => r.Name == PropertyName))
                {
                    PropertyInfo Property = infos.Find(r => r.Name == PropertyName);
                    if (Property != null && Property.Name == PropertyName)
                    {
                        // Convert.ChangeType turns the value into the property type, such as the
                        // text true into a bool; a value it cannot convert throws, and so does a
                        // property with no setter.
                        type.GetProperty(PropertyName).SetValue(t, Convert.ChangeType(PropertyValue, Property.PropertyType), null);
                    }
                }
            }
            return t;
        }
        #endregion
    }

    /// <summary>
    /// 使用 'XmlEntityAttributes' XML格式化类
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class XmlEntityAttributes : Attribute
    {
        /// <summary>
        /// 'xPath' 的XML路径
        /// </summary>
        public string xPath
        {
            get
            {
                return _xPath;
            }
            set
            {
                _xPath = value;
            }
        }

        private string _xPath = string.Empty;

        public XmlEntityAttributes(string __xPath)
        {
            _xPath = __xPath;
        }

        public static XmlEntityAttributes GetCustomAttribute(MemberInfo element)
        {
            // Returns null when the type has no such attribute.
            return Attribute.GetCustomAttribute(element, typeof(XmlEntityAttributes)) as XmlEntityAttributes;
        }
    }

    /// <summary>
    /// 通配Xml实体
    /// </summary>
    [XmlEntityAttributes("NorteNor_xBlog//Config")]
    public class ExtendConfigDB
    {
        /// <summary>
        /// Fields start as empty strings rather than null, so elements that were never read leave
        /// empty strings.
        /// </summary>
        private string _Name = string.Empty;
        private string _Alias = string.Empty;
        private string _Description = string.Empty;
        private string _Version = string.Empty;
        private string _Icon = string.Empty;

        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }

        /// <summary>
        /// 别名
        /// </summary>
        public string Alias
        {
            get
            {
                // Falls back to Name when no alias was read, so Alias is never empty while Name is
                // set.
                return !string.IsNullOrEmpty(_Alias) ? _Alias : Name;
            }
            set { _Alias = value; }
        }

        /// <summary>
        /// 说明
        /// </summary>
        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }

        /// <summary>
        /// 版本
        /// </summary>
        public string Version
        {
            get { return _Version; }
            set { _Version = value; }
        }

        /// <summary>
        /// 图标
        /// </summary>
        public string Icon
        {
            get { return _Icon; }
            set { _Icon = value; }
        }
    }
}
