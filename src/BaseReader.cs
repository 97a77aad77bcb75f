/*
 * Base class for blog importers: holds the import options and a result message, while Import and
 * Validate return false unless a subclass overrides them.
 */
using System;

namespace NorteNor.Modules.xBlog
{
    public class BaseReader
    {
       public BaseReader()
		{ 
			Author = String.Empty;
			RemoveDuplicates = false;
			ApprovedCommentsOnly = false;
			Message = String.Empty;
		}

		public bool ApprovedCommentsOnly
		{
			get; set; 
		}

		public string Author
		{
			get; set; 
		}
		
		public string Message
		{
			get; set; 
		}

		public bool RemoveDuplicates
		{
			get; set; 
		}

		public virtual bool Import()
		{
			return false; 
		}

		public virtual bool Validate()
		{
			return false; 
		}

    }
}
