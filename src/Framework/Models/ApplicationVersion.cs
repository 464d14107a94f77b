using System;

namespace Framework.Models
{
    /// <summary>
    /// JSON typed class to contain information
    /// returned by a server version
    /// </summary>
    /// 
    public class ApplicationVersion
    {
        public String success { get; set; }
        public String apiVersion { get; set; }
        public String apiBuildDate { get; set; }
        public String mediaUrl { get; set; }
        public string appId { get; set; }
        /// <summary>
        /// appMinVersion is an int while apiVersion is a string, so only the minimum version can be
        /// compared numerically.
        /// </summary>
        public int appMinVersion { get; set; }
    }
}
