/*
 * Exception for remote blog-posting clients that carries a fault code next to the message.
 */
using System;

namespace NorteNor.Modules.xBlog
{
    [Serializable]
    public class MetaWeblogException : Exception
    {
        public MetaWeblogException(string code, string message)
            : base(message)
        {
            Code = code;
        }

        public string Code { get; private set; }
    }
}
