using System;

namespace Framework.Models
{
    /// <summary>
    /// JSON typed class to contain information
    /// returned by a media upload method
    /// </summary>
    /// 
    [Serializable]
    public class ImageUploadResult
    {
        /// <summary>
        /// Public fields, not properties. success is a string, not a bool.
        /// </summary>
        public string success;
        public String url;
    }
}
