/*
 * Holds one author's row in an author ranking: a count, plus the module and portal it belongs to.
 * The author's display name is resolved from the portal's user records on first read.
 */
using DotNetNuke.Entities.Users;

namespace NorteNor.Modules.xBlog
{
    /// <summary>
    /// 作者排行榜 实体类
    /// </summary>
    public class AuthorEntity
    {

        #region Public Properties

        private int _CreateUser = 0;
        /// <summary>
        /// 作者ID
        /// </summary>
        public int CreateUser
        {
            get { return _CreateUser; }
            set { _CreateUser = value; }
        }
        private string _CreateUserName = string.Empty;
        /// <summary>
        /// 作者姓名
        /// </summary>
        public string CreateUserName
        {
            get
            {
                // The name is cached only after a user with a positive ID is found. An unknown
                // author is therefore looked up again on every read and yields an empty string.
                // PortalId and CreateUser must be set before the first read.
                if (string.IsNullOrEmpty(_CreateUserName))
                {
                    UserInfo UserItem = new UserController().GetUser(this.PortalId, this.CreateUser);
                    if (UserItem != null && UserItem.UserID > 0)
                    {
                        _CreateUserName = UserItem.DisplayName;
                    }
                }
                return _CreateUserName;

            }
        }

        private int _Count = 0;
        /// <summary>
        /// 总数
        /// </summary>
        public int Count
        {
            get { return _Count; }
            set { _Count = value; }
        }

        private int _ModuleId = 0;
        /// <summary>
        /// 模块ID
        /// </summary>
        public int ModuleId
        {
            get { return _ModuleId; }
            set { _ModuleId = value; }
        }

        private int _PortalId = 0;
        /// <summary> 
        ///  门户ID
        /// </summary>
        public int PortalId
        {
            get { return _PortalId; }
            set { _PortalId = value; }
        }


        #endregion

    }
}
