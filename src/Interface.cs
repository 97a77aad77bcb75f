/*
 * Declares the property contracts for a blog article and a blog category. Both carry module and
 * portal ids, the last editor's user, IP and time, and a string indexer for access by name.
 * Articles add a publishing window, counters, status flags, search metadata and four spare
 * extension fields. Being interfaces, they hold no storage or logic of their own.
 */
using System;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Users;



namespace NorteNor.Modules.xBlog
{
    public interface IDNNGo_xBlog_Articles
    {
        int ID { get; set; }

        string Title { get; set; }

        string Summary { get; set; }

        string ContentText { get; set; }

        int AdditionalPicture { get; set; }

        int Status { get; set; }
        
        int AttributionStatus { get; set; }
        
        int TopStatus { get; set; }
        
        string  Tags{ get; set; }
        
        int CommentCount { get; set; }
       
        int ViewCount { get; set; }

        DateTime PublishTime { get; set; }

        DateTime EndTime { get; set; }

        DateTime CreateTime { get; set; }

        int CreateUser { get; set; }

        DateTime LastTime { get; set; }

        int LastUser { get; set; }

        string LastIP { get; set; }

        int ModuleId { get; set; }

        int PortalId { get; set; }

        /// <summary>
        /// 1允许评论 2置顶 3推荐 4允许浏览
        /// </summary>
        int Feature { get; set; }
        
        string SearchTitle { get; set; }
       
        string SearchKeywords { get; set; }

        string  SearchDescription { get; set; }

        string Options { get; set; }

        /// <summary>
        /// 扩张字段1
        /// </summary>
        int Extension1 { get; set; }

        /// <summary>
        /// 扩张字段2
        /// </summary>
        int Extension2 { get; set; }

        /// <summary>
        /// 扩张字段3
        /// </summary>
        string Extension3 { get; set; }

        /// <summary>
        /// 扩张字段4
        /// </summary>
        string Extension4 { get; set; }
        /// <summary>
        /// 是否发送邮件 false true
        /// </summary>
        int SendSubscribe { get; set; }

        string Source { get; set; }

        /// <summary>
        /// Gives access to the same data by name; which names are accepted is up to the
        /// implementing class.
        /// </summary>
        object this[string name] { get; set; }
       
    }

    /// <summary>
    /// ChildCount and ArticleCount are plain settable integers, and nothing in this contract keeps
    /// them in step with actual child categories or articles.
    /// </summary>
    public interface IDNNGo_xBlog_Categorys
    {
        int ID { get; set; }
        int ParentID { get; set; }
        string Name { get; set; }
        string ContentText { get; set; }
        int AdditionalPicture { get; set; }
        int Sort { get; set; }
        int ChildCount { get; set; }
        int ArticleCount { get; set; }
        DateTime LastTime { get; set; }
        int LastUser { get; set; }
        string LastIP { get; set; }
        int ModuleId { get; set; }
        int PortalId { get; set; }
        object this[string name] { get; set; }
    }
}
