using System;

namespace Framework.Models
{
    /// <summary>
    /// JSON typed class to contain information
    /// returned by simple operations - like method completion
    /// </summary>
    /// 
    public class ServerResponse
    {
        /// <summary>
        /// success is a string, not a bool, so callers must compare its text.
        /// </summary>
        public string success { get; set; }
        public String message { get; set; }
    }

    /// <summary>
    /// server base info class
    /// </summary>
    public class ServerInfo
    {
        /// <summary>
        /// Public fields. RemoteDevice reads userId to check ownership and syncVersion to check the
        /// sync version.
        /// </summary>
        public String userId;
        public String uid;
        public String deviceId;
        public String syncVersion;
    }
}
