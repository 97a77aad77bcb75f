/*
 * Carries the fields of one comment sent to the spam-check service. AkismetFilter fills in Blog,
 * author, email, content, type and IP, and sets the author URL only when one was given.
 */
namespace NorteNor.Modules.xBlog.Filter
{
    public class AkismetComment
    {
        public string Blog { get; set; }

        public string CommentAuthor { get; set; }

        public string CommentAuthorEmail { get; set; }

        public string CommentAuthorUrl { get; set; }

        public string CommentContent { get; set; }

        public string CommentType { get; set; }

        public string Permalink { get; set; }

        public string Referrer { get; set; }

        public string UserAgent { get; set; }

        public string UserIp { get; set; }
    }
}
