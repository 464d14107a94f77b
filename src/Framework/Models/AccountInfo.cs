using System;
using System.Collections.Generic;

namespace Framework.Models
{
    /// <summary>
    /// JSON typed class to contain account information
    /// returned by some service methods
    /// </summary>
    /// 
    public class AccountInfo
    {
        // field is populated on account add operations
        public string success { get; set; }
        // field is populated on account add/login operations
        public string userId { get; set; }
        /// <summary>
        /// Fields with no comment have no per-operation notes. int fields read 0 and reference
        /// fields read null unless they are set.
        /// </summary>
        public string token { get; set; }
        public string ip { get; set; }
        public string uid { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
        public string email { get; set; }
        public string type { get; set; }
        public string created { get; set; }
        public String[] libraryNames { get; set; }
        public int maxLibraries { get; set; }
        public int maxSongs { get; set; }
        /// <summary>
        /// devices can be null, and its length need not equal deviceCount, because the two are
        /// separate fields.
        /// </summary>
        public List<Device> devices { get; set; }
        public int maxDevices { get; set; }
        public int mediaUploads { get; set; }
        public int maxTranscodes { get; set; }
        public int maxMediaUploads { get; set; }
        public String lastLogin { get; set; }
        public int deviceCount { get; set; }
    }
}
