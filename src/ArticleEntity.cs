#region Using Directives

using System;

#endregion

namespace NorteNor.Modules.xBlog
{
    /// <summary>
    /// 文章 实体类
    /// </summary>
    [Serializable]
    [System.ComponentModel.DataObject]
    [System.ComponentModel.Description("文章")]
    [XmlEntityAttributes(@"NorteNor_xBlog//ArticleList//ArticleItem")]
    public class ArticleEntity
    {
        #region Public Properties

        /// <summary>
        /// 标题
        /// </summary> 
        public string Title { get; set; }

        /// <summary>
        /// 简介
        /// </summary> 
        public string Summary { get; set; }

        /// <summary>
        /// 内容
        /// </summary> 
        public string ContentText { get; set; }

        /// <summary>
        /// 分类
        /// </summary> 
        public string Categories { get; set; }

        /// <summary>
        /// 缩略图
        /// </summary> 
        public string AdditionalPicture { get; set; }
        /// <summary>
        /// 缩略图名称
        /// </summary>
        public string PictureName { get; set; }

        /// <summary>
        /// 状态
        /// </summary> 
        public int Status { get; set; }

        /// <summary>
        /// 是否原创
        /// </summary>
        public int AttributionStatus { get; set; }

        /// <summary>
        /// 是否置顶
        /// </summary>
        public int TopStatus { get; set; }

        /// <summary>
        /// 标签
        /// </summary> 
        public string Tags { get; set; }

        /// <summary>
        /// 评论数
        /// </summary> 
        public int CommentCount { get; set; }

        /// <summary>
        /// 点击数
        /// </summary> 
        public int ViewCount { get; set; }

        /// <summary>
        /// 发布时间
        /// </summary> 
        public DateTime PublishTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary> 
        public DateTime EndTime { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary> 
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 设置是否为精华
        /// </summary>
        public int Feature { get; set; }


        /// <summary>
        /// SEO标题
        /// </summary>
        public string SearchTitle { get; set; }
        /// <summary>
        /// SEO关键字
        /// </summary>
        public string SearchKeywords { get; set; }
        /// <summary>
        /// SEO描述
        /// </summary>
        public string SearchDescription { get; set; }

        /// <summary>
        /// 来源
        /// </summary> 
        public string Source { get; set; }

        /// <summary>
        /// 选项
        /// </summary>
        public string Options { get; set; }


        /// <summary>
        /// 扩展1
        /// </summary>
        public int Extension1 { get; set; }

        /// <summary>
        /// 扩展2
        /// </summary>
        public int Extension2 { get; set; }

        /// <summary>
        /// 扩展3
        /// </summary>
        public string Extension3 { get; set; }

        /// <summary>
        /// 扩展4
        /// </summary>
        public string Extension4 { get; set; }

        /// <summary>
        /// 图片列表
        /// </summary>
        public string Gallerys { get; set; }

        /// <summary>
        /// 附件列表
        /// </summary>
        public string Attachments { get; set; }

        #endregion
    }
}
