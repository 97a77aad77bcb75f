/*
 * Runs paged user searches for a portal by email, profile property, user name, display name or no
 * filter, and turns the rows into DotNetNuke UserInfo objects. Each short public overload forwards
 * to its longer twin with includeDeleted and superUsersOnly both false. The longer one normalises
 * paging, asks DataProvider.Instance() for a reader against the effective portal, and hands that
 * reader to FillUserCollection. FillUserCollection reads the first result set row by row through
 * FillUserInfo, then takes the total count from the next result set and closes the reader. The
 * portalId the caller gave, not the effective one, becomes the fallback PortalID for users whose
 * row has none.
 */
using System;
using System.Data;
using System.Collections;

using DotNetNuke.Services.Exceptions;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Common;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Users;

namespace NorteNor.Modules.xBlog
{
    /// <summary>
    /// 增加独立发布权限
    /// 主要使用Dotnetnuke提供的UserInfo
    /// 不重新构建任何类
    /// </summary>
    public class DNNController
    {
        #region Public Static(Methods)

        /// <summary>
        /// 通过用户邮件地址搜索用户,继承自GetUsersByEmail
        /// </summary>
        /// <param name="portalId">门户id</param>
        /// <param name="emailToMatch">要匹配的邮件地址</param>
        /// <param name="pageIndex">当前页索引</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="Sort">排序的列</param>
        /// <param name="SortAscending">是否是正排序</param>
        /// <returns>匹配的用户</returns>
        public static ArrayList GetUsersByEmail(int portalId, string emailToMatch, int pageIndex, int pageSize, ref int totalRecords, string Sort, bool SortAscending)
        {
            return GetUsersByEmail(portalId, emailToMatch, pageIndex, pageSize, ref totalRecords, Sort, SortAscending, false, false);
        }

        /// <summary>
        /// 通过用户邮件地址搜索用户,重载
        /// </summary>
        /// <param name="portalId">门户id</param>
        /// <param name="emailToMatch">要匹配的邮件地址</param>
        /// <param name="pageIndex">当前页索引</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="Sort">排序的列</param>
        /// <param name="SortAscending">是否是正排序</param>
        /// <param name="includeDeleted">boolean</param>
        /// <param name="superUsersOnly">是不是超级用户</param>
        /// <returns>匹配的用户</returns>
        public static ArrayList GetUsersByEmail(int portalId, string emailToMatch, int pageIndex, int pageSize, ref int totalRecords, string Sort, bool SortAscending, bool includeDeleted, bool superUsersOnly)
        {
            // A pageIndex of Null.NullInteger (-1 in DotNetNuke) means no paging: the request
            // becomes page 0 with a page size of int.MaxValue, and the caller's pageSize is
            // ignored. For example, pageIndex -1 with pageSize 20 is sent as 0 and 2147483647.
            if (pageIndex == Null.NullInteger)
            {
                pageIndex = 0;
                pageSize = int.MaxValue;
            }
            // GetEffectivePortalId picks the portal whose users are queried. portalId itself goes
            // to FillUserCollection, which uses it only as the fallback PortalID of each user.
            // totalRecords is written through by reference.
            return FillUserCollection(portalId, DataProvider.Instance().GetUsersByEmail(PortalController.GetEffectivePortalId(portalId), emailToMatch, pageIndex, pageSize, Sort, SortAscending, includeDeleted, superUsersOnly), ref totalRecords);
        }

        /// <summary>
        /// 查询用户自顶义属性(继承自GetUsersByProfileProperty)
        /// </summary>
        /// <param name="portalId">门户id</param>
        /// <param name="propertyName">属性名称</param>
        /// <param name="propertyValue">属性值</param>
        /// <param name="pageIndex">当前页索引</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="Sort">排序的列</param>
        /// <param name="SortAscending">是否是正排序</param>
        /// <returns>匹配的用户</returns>
        public static ArrayList GetUsersByProfileProperty(int portalId, string propertyName, string propertyValue, int pageIndex,
            int pageSize, ref int totalRecords, string Sort, bool SortAscending)
        {

            return GetUsersByProfileProperty(portalId, propertyName, propertyValue, pageIndex, pageSize, ref totalRecords, Sort, SortAscending, false, false);
        }

        /// <summary>
        /// 查询用户自顶义属性(重载)
        /// </summary>
        /// <param name="portalId">门户id</param>
        /// <param name="propertyName">属性名称</param>
        /// <param name="propertyValue">属性值</param>
        /// <param name="pageIndex">当前页索引</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="Sort">排序的列</param>
        /// <param name="SortAscending">是否是正排序</param>
        /// <param name="includeDeleted">Boolean</param>
        /// <param name="superUsersOnly">是否是superUsersOnly</param>
        /// <returns>匹配的用户</returns>
        public static ArrayList GetUsersByProfileProperty(int portalId, string propertyName, string propertyValue, int pageIndex,
            int pageSize, ref int totalRecords, string Sort, bool SortAscending, bool includeDeleted, bool superUsersOnly)
        {
            // This uses the same paging rule as the email search: -1 turns into page 0 with
            // int.MaxValue rows.
            if (pageIndex == Null.NullInteger)
            {
                pageIndex = 0;
                pageSize = int.MaxValue;
            }
            // propertyName and propertyValue are passed on unchanged, and the matching itself
            // happens in the NorteNor_GetUsersByProfileProperty procedure behind DataProvider.
            return FillUserCollection(portalId, DataProvider.Instance().GetUsersByProfileProperty(PortalController.GetEffectivePortalId(portalId), propertyName, propertyValue, pageIndex, pageSize, Sort, SortAscending, includeDeleted, superUsersOnly), ref totalRecords);
        }

        /// <summary>
        /// 通过用户名搜索用户(继承自GetUsersByUserName)
        /// </summary>
        /// <param name="portalId">门户id</param>
        /// <param name="userNameToMatch">要匹配的用户名</param>
        /// <param name="pageIndex">当前页索引</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="Sort">排序的列</param>
        /// <param name="SortAscending">是否是正排序</param>
        /// <returns>匹配的用户</returns>
        public static ArrayList GetUsersByUserName(int portalId, string userNameToMatch, int pageIndex, int pageSize, ref int totalRecords, string Sort, bool SortAscending)
        {

            return GetUsersByUserName(portalId, userNameToMatch, pageIndex, pageSize, ref totalRecords, Sort, SortAscending, false, false);
        }

        /// <summary>
        /// 通过用户名搜索用户(重载)
        /// </summary>
        /// <param name="portalId">门户id</param>
        /// <param name="userNameToMatch">要匹配的用户名</param>
        /// <param name="pageIndex">当前页索引</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="Sort">排序的列</param>
        /// <param name="SortAscending">是否是正排序</param>
        /// <param name="includeDeleted">Boolean</param>
        /// <param name="superUsersOnly">是否是superUsersOnly</param>
        /// <returns>匹配的用户</returns>
        public static ArrayList GetUsersByUserName(int portalId, string userNameToMatch, int pageIndex, int pageSize, ref int totalRecords, string Sort, bool SortAscending, bool includeDeleted, bool superUsersOnly)
        {
            // A pageIndex of -1 asks for every match, as page 0 with int.MaxValue rows.
            if (pageIndex == Null.NullInteger)
            {
                pageIndex = 0;
                pageSize = int.MaxValue;
            }
            // userNameToMatch goes unchanged to NorteNor_GetUsersByUserName, and how it matches is
            // decided there.
            return FillUserCollection(portalId, DataProvider.Instance().GetUsersByUserName(PortalController.GetEffectivePortalId(portalId), userNameToMatch, pageIndex, pageSize, Sort, SortAscending, includeDeleted, superUsersOnly), ref totalRecords);
        }

        /// <summary>
        /// 通过显示名搜索用户(继承自GetUsersByDisplayName)
        /// </summary>
        /// <param name="portalId">门户id</param>
        /// <param name="nameToMatch">要匹配的名称</param>
        /// <param name="pageIndex">当前页索引</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="Sort">排序的列</param>
        /// <param name="SortAscending">是否是正排序</param>
        /// <returns>匹配的用户</returns>
        public static ArrayList GetUsersByDisplayName(int portalId, string nameToMatch, int pageIndex, int pageSize, ref int totalRecords, string Sort, bool SortAscending)
        {
            return GetUsersByDisplayName(portalId, nameToMatch, pageIndex, pageSize, ref totalRecords, Sort, SortAscending, false, false);
        }

        /// <summary>
        /// 通过显示名搜索用户(重载)
        /// </summary>
        /// <param name="portalId">门户id</param>
        /// <param name="nameToMatch">要匹配的名称</param>
        /// <param name="pageIndex">当前页索引</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="Sort">排序的列</param>
        /// <param name="SortAscending">是否是正排序</param>
        /// <param name="includeDeleted">Boolean</param>
        /// <param name="superUsersOnly">是否是superUsersOnly</param>
        /// <returns>匹配的用户</returns>
        public static ArrayList GetUsersByDisplayName(int portalId, string nameToMatch, int pageIndex, int pageSize, ref int totalRecords, string Sort, bool SortAscending, bool includeDeleted, bool superUsersOnly)
        {
            // A pageIndex of -1 gets the same all-rows conversion as the other searches.
            if (pageIndex == Null.NullInteger)
            {
                pageIndex = 0;
                pageSize = int.MaxValue;
            }
            // Sort and SortAscending are passed straight through to the procedure, which does the
            // ordering and paging.
            return FillUserCollection(portalId, DataProvider.Instance().GetUsersByDisplayName(PortalController.GetEffectivePortalId(portalId), nameToMatch, pageIndex, pageSize, Sort, SortAscending, includeDeleted, superUsersOnly), ref totalRecords);
        }

        /// <summary>
        /// 获取某个站点的所有用户
        /// </summary>
        /// <param name="portalId">门户id</param>
        /// <param name="pageIndex">当前页索引</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="Sort">排序的列</param>
        /// <param name="SortAscending">是否是正排序</param>
        /// <returns>匹配的用户</returns>
        public static ArrayList GetUsers(int portalId, int pageIndex, int pageSize, ref int totalRecords, string Sort, bool SortAscending)
        {
            // The overload takes the effective portal ID; the portalId given here stays the
            // fallback portal for users.
            return GetUsers(portalId, pageIndex, pageSize, ref totalRecords, Sort, SortAscending, false, false);
        }

        /// <summary>
        /// 获取某个站点的所有用户(重载)
        /// </summary>
        /// <param name="portalId">门户id</param>
        /// <param name="pageIndex">当前页索引</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="Sort">排序的列</param>
        /// <param name="SortAscending">是否是正排序</param>
        /// <param name="includeDeleted">Boolean</param>
        /// <param name="superUsersOnly">是否是superUsersOnly</param>
        /// <returns>匹配的用户</returns>      
        public static ArrayList GetUsers(int portalId, int pageIndex, int pageSize, ref int totalRecords, string Sort, bool SortAscending, bool includeDeleted, bool superUsersOnly)
        {
            // A pageIndex of -1 is the way to fetch every user of the portal in one call.
            if (pageIndex == Null.NullInteger)
            {
                pageIndex = 0;
                pageSize = int.MaxValue;
            }
            // Unlike the searches, this call has no filter argument, but the reader must still
            // have the two-result-set shape FillUserCollection expects.
            return FillUserCollection(portalId, DataProvider.Instance().GetUsers(PortalController.GetEffectivePortalId(portalId), pageIndex, pageSize, Sort, SortAscending, includeDeleted, superUsersOnly), ref totalRecords);
        }

        #endregion

        #region Private Static Methods

        /// <summary>
        /// Builds the list from a reader holding two result sets: the user rows first, then the
        /// total match count. Each row goes through FillUserInfo with closeDataReader false, so the
        /// reader stays open and is already positioned by this loop. Any exception is logged and
        /// swallowed. The caller then gets whatever users were read before the failure, and
        /// totalRecords keeps its incoming value if the failure came before the count was read. The
        /// reader is closed in finally in every case.
        /// </summary>
        private static ArrayList FillUserCollection(int portalId, IDataReader dr, ref int totalRecords)
        {
            var arrUsers = new ArrayList();
            try
            {
                while (dr.Read())
                {
                    //fill business object
                    UserInfo user = FillUserInfo(portalId, dr, false);
                    //add to collection
                    arrUsers.Add(user);
                }

                // Moves past the user rows to the result set that holds the total count, which
                // GetTotalRecords then reads.
                dr.NextResult();
                totalRecords = Globals.GetTotalRecords(ref dr);

            }
            catch (Exception exc)
            {
                // Failures are logged rather than rethrown, so a failed query reaches callers as
                // an empty or short list.
                Exceptions.LogException(exc);
            }
            finally
            {
                CBO.CloseDataReader(dr, true);
            }

            return arrUsers;
        }

        /// <summary>
        /// Maps the current reader row onto a new UserInfo. With closeDataReader false, as
        /// FillUserCollection passes it, the caller has already called Read, so the row is used as
        /// is and the reader is left open. With true, the method reads one row itself and accepts
        /// it only if the first column is named UserID, ignoring case. In that mode it returns null
        /// on a mismatch or an empty reader, and closes the reader in finally.
        /// </summary>
        private static UserInfo FillUserInfo(int portalId, IDataReader dr, bool closeDataReader)
        {

            UserInfo user = null;
            try
            {
                bool canContinue = true;
                if (closeDataReader)
                {
                    canContinue = false;
                    if (dr.Read())
                    {
                        if (string.Equals(dr.GetName(0), "UserID", StringComparison.InvariantCultureIgnoreCase))
                        {
                            canContinue = true;
                        }
                    }
                }
                if (canContinue)
                {
                    //fill UserInfo object with data
                    user = new UserInfo { PortalID = Null.SetNullInteger(dr["PortalID"]), IsSuperUser = Null.SetNullBoolean(dr["IsSuperUser"]), UserID = Null.SetNullInteger(dr["UserID"]), FirstName = Null.SetNullString(dr["FirstName"]), LastName = Null.SetNullString(dr["LastName"]), DisplayName = Null.SetNullString(dr["DisplayName"]) };
                    // The schema table is used to detect optional columns, so a result lacking
                    // IsDeleted, VanityUrl, PasswordResetExpiration or PasswordResetToken still
                    // maps. In that case those properties keep their defaults.
                    DataTable schemaTable = dr.GetSchemaTable();
                    if (schemaTable != null)
                    {
                        if (schemaTable.Select("ColumnName = 'IsDeleted'").Length != 0)
                        {
                            user.IsDeleted = Null.SetNullBoolean(dr["IsDeleted"]);
                        }
                        if (schemaTable.Select("ColumnName = 'VanityUrl'").Length != 0)
                        {
                            Common.SetPropertyValue(user, "VanityUrl", Null.SetNullString(dr["VanityUrl"]));
                        }
                    }
                    // Null.SetNull turns a DBNull into the null value of the property's current
                    // type before SetNullInteger converts it, so a missing affiliate ends up as
                    // Null.NullInteger.
                    user.AffiliateID = Null.SetNullInteger(Null.SetNull(dr["AffiliateID"], user.AffiliateID));
                    user.Username = Null.SetNullString(dr["Username"]);
                    // Loads the membership details into user.Membership. It runs after Username is
                    // set and before the Membership fields below, so the row's UpdatePassword and
                    // Authorised values are written over what this call loaded.
                    UserController.GetUserMembership(user);
                    user.Email = Null.SetNullString(dr["Email"]);
                    user.Membership.UpdatePassword = Null.SetNullBoolean(dr["UpdatePassword"]);
                    if (schemaTable != null)
                    {
                        if (schemaTable.Select("ColumnName = 'PasswordResetExpiration'").Length != 0)
                        {
                            Common.SetPropertyValue(user, "PasswordResetExpiration", Null.SetNullString(dr["PasswordResetExpiration"]));
                        }
                        if (schemaTable.Select("ColumnName = 'PasswordResetToken'").Length != 0)
                        {
                            Common.SetPropertyValue(user, "PasswordResetToken", Null.SetNullGuid(dr["PasswordResetToken"]));
                        }
                    }
                    // Superusers keep the Approved value from the membership load; only other
                    // users take it from the Authorised column.
                    if (!user.IsSuperUser)
                    {
                        user.Membership.Approved = Null.SetNullBoolean(dr["Authorised"]);
                    }
                    // A row whose PortalID is null gets the caller's portalId, not the effective
                    // portal used for the query.
                    if (user.PortalID == Null.NullInteger)
                    {
                        user.PortalID = portalId;
                    }
                }
            }
            finally
            {
                CBO.CloseDataReader(dr, closeDataReader);
            }
            return user;

        }

        #endregion
    }
}
