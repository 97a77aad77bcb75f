/*
 * Imports a BlogML document into the module: each post, with its tags and categories (missing
 * categories are created), goes through BlogImporter. With RemoveDuplicates a post whose URL is
 * already the Source of an article of the module is skipped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BlogML.Xml;

namespace NorteNor.Modules.xBlog
{
    public class BlogReader : BaseReader
    {
        public basePortalModule BaseModule { get; set; }

        public string XmlData { get; set; }

        public int ImportRecordCount { get; private set; }

        public override bool Import()
        {
            BlogMLBlog blog = BlogMLSerializer.Deserialize(new StringReader(XmlData));
            List<NorteNor_xBlog_Categorys> categories = NorteNor_xBlog_Categorys.FindAllByModuleID(BaseModule.ModuleId);
            BlogImporter importer = new BlogImporter { BaseModule = BaseModule };
            int count = 0;
            foreach (BlogMLPost post in blog.Posts)
            {
                if (RemoveDuplicates && !string.IsNullOrEmpty(post.PostUrl))
                {
                    QueryParam qp = new QueryParam();
                    qp.Where.Add(new SearchParam("ModuleId", BaseModule.ModuleId, SearchType.Equal));
                    qp.Where.Add(new SearchParam("Source", post.PostUrl, SearchType.Equal));
                    if (NorteNor_xBlog_Articles.FindCount(qp) > 0) continue;
                }
                var extPost = new BlogMlExtendedPost { BlogPost = post, PostUrl = post.PostUrl, Tags = new StateList<string>(), Categories = new StateList<NorteNor_xBlog_Categorys>() };
                extPost.Tags.AddRange(post.Tags.Select(t => t.Ref).Where(t => !string.IsNullOrEmpty(t)));
                foreach (BlogMLCategoryReference reference in post.Categories)
                {
                    BlogMLCategory source = blog.Categories.Find(c => c.ID == reference.Ref);
                    string name = source != null ? source.Title : reference.Ref;
                    if (string.IsNullOrEmpty(name)) continue;
                    NorteNor_xBlog_Categorys category = categories.Find(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
                    if (category == null)
                    {
                        category = new NorteNor_xBlog_Categorys { Name = name, ContentText = source != null ? source.Description ?? "" : "", ModuleId = BaseModule.ModuleId, PortalId = BaseModule.PortalId, ParentID = 0, LastTime = xUserTime.UtcTime(), LastUser = BaseModule.UserId, LastIP = WebHelper.UserHost };
                        category.ID = category.Insert();
                        categories.Add(category);
                    }
                    extPost.Categories.Add(category);
                }
                if (int.Parse(importer.AddPost(extPost)) > 0) count++;
            }
            ImportRecordCount = count;
            Message = string.Format("{0} post(s) imported.", count);
            return true;
        }
    }
}
