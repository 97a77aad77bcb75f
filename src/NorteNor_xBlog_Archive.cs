using System;

namespace NorteNor.Modules.xBlog
{
    /// <summary>
    /// 归档 (year and month with their article count; no table)
    /// </summary>
    [Serializable]
    public class NorteNor_xBlog_Archive
    {
        public int Year { get; set; }
        public int Month { get; set; }
        public int QuoteCount { get; set; }
    }
}
