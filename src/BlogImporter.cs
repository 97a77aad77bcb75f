/*
 * Turns one extended BlogML post into an xBlog article for the module held in BaseModule, keeping
 * its title, dates, content, excerpt, views, approval, source URL, first author, tags and
 * categories. AddPost throws unless the current user is an administrator, and it returns the new
 * article ID as text.
 */
using System;
using DotNetNuke.Common.Utilities;
using System.Collections.Generic;
using System.Web;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Application;
using DotNetNuke.Entities.Users;
namespace NorteNor.Modules.xBlog
{
    public class BlogImporter 
	{
		public basePortalModule BaseModule
		{
			get { return _baseModule; }
			set { _baseModule = value; }
		}
        /// <summary>
        /// Callers set BaseModule before AddPost, because the credential check and the user, module
        /// and portal IDs all come from it.
        /// </summary>
        private basePortalModule _baseModule = new basePortalModule();
        /// <summary>
        /// 获得作者
        /// </summary>
        private Dictionary<string, UserInfo> Authors = new Dictionary<string, UserInfo>();
		/// <summary>
		/// Adds the post.
		/// </summary>
		/// <param name="extPost">The post.</param>
		/// <returns></returns>
		public string AddPost(BlogMlExtendedPost extPost)
		{
            if (!BaseModule.IsAdministrator && !BaseModule.IsAdmin)
            {
                throw new InvalidOperationException("BlogImporter.AddPost: Wrong credentials");
            }
            using (var model = new NorteNor_xBlog_Articles())
            {
                #region 基础数据包含
                model.Title = extPost.BlogPost.Title;
                // The URL slug is built from the imported title.
                model.FriendlyUrl = Common.CreateFriendlySlugTitle(model.Title);
                // Publish time and create time both take the source's creation date, while
                // LastTime takes its modified date.
                model.PublishTime = model.CreateTime = extPost.BlogPost.DateCreated;
                model.LastTime = extPost.BlogPost.DateModified;
                model.ContentText = extPost.BlogPost.Content.UncodedText;
                model.Summary = extPost.BlogPost.Excerpt.UncodedText;
                model.ViewCount = Convert.ToInt32(extPost.BlogPost.Views);
                model.Status = (extPost.BlogPost.Approved) ? 1 : 0;
                model.Source = extPost.PostUrl;
                model.LastIP = WebHelper.UserHost;
                model.LastUser = BaseModule.UserId;
                model.ModuleId = BaseModule.ModuleId;
                model.PortalId = BaseModule.PortalId;
                // The end time is set one hundred years after the current UTC time, which puts it
                // far in the future.
                model.EndTime = xUserTime.UtcTime().AddYears(100);
                model.SendSubscribe = 1;

                #endregion

                #region 作者
                // Only the first listed author counts. CreateUser starts as the importing user and
                // is replaced when that author's Ref is a key in Authors or a user name on the
                // portal; a hit in Authors skips the user lookup.
                if (extPost.BlogPost.Authors != null && extPost.BlogPost.Authors.Count > 0)
                {
                    model.CreateUser = BaseModule.UserId;
                    if (Authors.ContainsKey(extPost.BlogPost.Authors[0].Ref))
                    {
                        var t = Authors[extPost.BlogPost.Authors[0].Ref];
                        if (t != null && t.UserID > 0)
                            model.CreateUser = t.UserID;
                    }
                    else
                    {
                        var t = UserController.GetUserByName(BaseModule.PortalId, extPost.BlogPost.Authors[0].Ref);
                        if (t != null && t.UserID > 0)
                            model.CreateUser = t.UserID;
                    }
                }
                #endregion

                #region xBlog扩展包含

                if (extPost.Tags != null && extPost.Tags.Count > 0)
                {
                    model.Tags = Common.GetStringByList(extPost.Tags);
                }
                #endregion
                model.ID = model.Insert();
                if (model.ID > 0)
                {
                    // Category links need the new article ID, so they are written only after a
                    // successful insert.
                    if (extPost.Categories != null && extPost.Categories.Count > 0)
                    {
                        NorteNor_xBlog_Category_Relationships.Update(model.ID, extPost.Categories);
                    }
                }
                // A failed insert returns the non-positive ID that Insert gave, as text.
                return model.ID.ToString();
            }
		}
	}
}
