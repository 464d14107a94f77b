/*
 * Data class for one entry of AccountInfo.devices; every member is a string except the preferred
 * flag.
 */
using System;

namespace Framework.Models
{
    public class Device
    {
        public String deviceId { get; set; }
        public String userId { get; set; }
        public String name { get; set; }
        public String network { get; set; }
        public String lastLogin { get; set; }
        public String appId { get; set; }
        public String created { get; set; }
        public Boolean preferred { get; set; }
    }
}
