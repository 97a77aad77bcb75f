/*
 * Wraps the platform's data provider with one reader-returning method per user search, each
 * running a NorteNor_ stored procedure. A single instance is built in the static constructor and
 * returned by Instance(), which DNNController calls for every query. Each method passes its
 * arguments to ExecuteReader by position. That order, not the method signature, must match the
 * procedure's parameters: portal, page index, page size, the filter values, then sort column,
 * direction and the two flags. The caller owns the returned reader and must close it.
 */
using System.Data;

using DotNetNuke.Data;

namespace NorteNor.Modules.xBlog
{
    /// <summary>
    /// 参考DotNetNuke的DataProvider
    /// </summary>
    public class DataProvider
    {

        /// <summary>
        /// The instance is created once by the static constructor, and Instance always returns it.
        /// Overriding the virtual methods therefore takes effect only on subclass instances a
        /// caller creates itself.
        /// </summary>
        private static readonly DataProvider provider;

        static DataProvider()
        {

            provider = new DataProvider();
        }

        /// <summary>
        /// Returns the shared instance; no locking is needed because the static constructor runs
        /// once per application domain.
        /// </summary>
        public static DataProvider Instance()
        {

            return provider;
        }

        /// <summary>
        /// 通过用户邮件地址搜索用户
        /// </summary>
        /// <param name="portalId">门户id</param>
        /// <param name="emailToMatch">要匹配的邮件地址</param>
        /// <param name="pageIndex">当前页索引</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="Sort">排序的列</param>
        /// <param name="SortAscending">是否是正排序？</param>
        /// <returns>IDataReader-匹配的用户</returns>
        public virtual IDataReader GetUsersByEmail(int portalId, string emailToMatch, int pageIndex, int pageSize, string Sort, bool SortAscending, bool includeDeleted, bool superUsersOnly)
        {
            // The filter moves from second to fourth position: portalId, pageIndex, pageSize,
            // emailToMatch, then Sort, SortAscending, includeDeleted and superUsersOnly.
            return DotNetNuke.Data.DataProvider.Instance().ExecuteReader("NorteNor_GetUsersByEmail", portalId, pageIndex, pageSize, emailToMatch, Sort, SortAscending, includeDeleted, superUsersOnly);
        }

        /// <summary>
        /// 通过用户自定义模块查询用户
        /// </summary>
        /// <param name="portalId">门户id</param>
        /// <param name="propertyName">属性名</param>
        /// <param name="propertyValue">属性值</param>
        /// <param name="pageIndex">当前页索引</param>
        /// <param name="pageSize">页大小</param>
        /// <returns>IDataReader-匹配的用户集</returns>
        public virtual IDataReader GetUsersByProfileProperty(int portalId, string propertyName, string propertyValue, int pageIndex, int pageSize, string Sort, bool SortAscending, bool includeDeleted, bool superUsersOnly)
        {
            // There are two filter values here, so Sort and the later arguments sit one position
            // further back than in the other searches.
            return DotNetNuke.Data.DataProvider.Instance().ExecuteReader("NorteNor_GetUsersByProfileProperty", portalId, pageIndex, pageSize, propertyName, propertyValue, Sort, SortAscending, includeDeleted, superUsersOnly);
        }

        /// <summary>
        /// 通过用户名搜索用户
        /// </summary>
        /// <param name="portalId">门户id</param>
        /// <param name="userNameToMatch">要匹配的用户名</param>
        /// <param name="pageIndex">当前页索引</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="Sort">排序的列</param>
        /// <param name="SortAscending">是否是正排序？</param>
        /// <returns>IDataReader-匹配的用户</returns>
        public virtual IDataReader GetUsersByUserName(int portalId, string userNameToMatch, int pageIndex, int pageSize, string Sort, bool SortAscending, bool includeDeleted, bool superUsersOnly)
        {
            return DotNetNuke.Data.DataProvider.Instance().ExecuteReader("NorteNor_GetUsersByUserName", portalId, pageIndex, pageSize, userNameToMatch, Sort, SortAscending, includeDeleted, superUsersOnly);
        }

        /// <summary>
        /// 通过显示名搜索用户
        /// </summary>
        /// <param name="portalId">门户id</param>
        /// <param name="nameToMatch">要匹配的显示名称</param>
        /// <param name="pageIndex">当前页索引</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="Sort">排序的列</param>
        /// <param name="SortAscending">是否是正排序？</param>
        /// <returns>IDataReader-匹配的用户</returns>
        public virtual IDataReader GetUsersByDisplayName(int portalId, string nameToMatch, int pageIndex, int pageSize, string Sort, bool SortAscending, bool includeDeleted, bool superUsersOnly)
        {
            return DotNetNuke.Data.DataProvider.Instance().ExecuteReader("NorteNor_GetUsersByDisplayName", portalId, pageIndex, pageSize, nameToMatch, Sort, SortAscending, includeDeleted, superUsersOnly);
        }

        /// <summary>
        /// 获取某个站点的所有用户
        /// </summary>
        /// <param name="portalId">门户id</param>
        /// <param name="pageIndex">当前页索引</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="Sort">排序的列</param>
        /// <param name="SortAscending">是否是正排序？</param>
        /// <returns>IDataReader-匹配的用户集</returns>
        public virtual IDataReader GetUsers(int portalId, int pageIndex, int pageSize, string Sort, bool SortAscending, bool includeDeleted, bool superUsersOnly)
        {
            // There is no filter argument, so Sort directly follows pageSize in the
            // NorteNor_GetAllUsers call.
            return DotNetNuke.Data.DataProvider.Instance().ExecuteReader("NorteNor_GetAllUsers", portalId, pageIndex, pageSize, Sort, SortAscending, includeDeleted, superUsersOnly);
        }

    }
}
