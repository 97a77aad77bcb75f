/*
 * Pairs a parsed BlogML post with its source URL, tags, categories and comments for the import
 * into xBlog.
 */
using System.Collections.Generic;
using BlogML.Xml;

namespace NorteNor.Modules.xBlog
{
    public class BlogMlExtendedPost
	{
		public BlogMLPost BlogPost
		{
			get;
			set;
		}

		public string PostUrl
		{
			get;
			set;
		}
        public StateList<string> Tags { get; set; }
        public StateList<NorteNor_xBlog_Categorys> Categories { get; set; }
        public List<NorteNor_xBlog_Comments> Comments { get; set; } 
    }
}
