/*
 * Holds application-wide static state in Globals, plus two small record types stored in its lists.
 * SongStatusChange.findSongStatusChange searches the shared SongstatusChanges list by song and
 * device id.
 */
using System;
using System.Collections.Generic;

namespace Framework.Config
{
    public class Globals
    {
        /// <summary>
        /// A plain static field; every other member starts at its type default, so the lists are
        /// null until something assigns them.
        /// </summary>
        public static Boolean DebugMode = false;
        public static String DatabaseName { get; set; }
        public static Boolean currentlyDownloading { get; set; }
        public static List<SongStatusChange> SongstatusChanges { get; set; }
        public static Boolean inManageMode { get; set; }
        public static object DeviceManagerColumn { get; set; }
        public static List<ColumnWidth> ListColumnWidth { get; set; }
        public static List<string> DevicesOnline { get; set; }
        public static String CurrentListView { get; set; }
        public static System.Windows.Controls.GridView CurrentListViewObject { get; set; }
        public static String CurrentLibraryDirectory { get; set; }
        public static System.Windows.Controls.ListView currentView { get; set; }
        public static int currentSongType { get; set; }
     
    }


    public class SongStatusChange
    {
        public String songId { get; set; }
        public String deviceId { get; set; }
        public String currentStatus { get; set; }
        public String targetStatus { get; set; }

        public SongStatusChange()
        {

        }

        /// <summary>
        /// Returns the first entry whose songId and deviceId both match by case-sensitive ordinal
        /// equality, so later duplicates are never reached, and returns null when none match.
        /// SongstatusChanges must be assigned first, because foreach over a null list throws
        /// NullReferenceException.
        /// </summary>
        public static SongStatusChange findSongStatusChange(String songid, String deviceid)
        {

            foreach (var item in Globals.SongstatusChanges)
            {
                if (item.songId == songid && item.deviceId == deviceid)
                {
                    return item;
                }
            }
            return null;
        }
    }

    public class ColumnWidth
    {
        public String id { get; set; }
        public double width { get; set; }
    }

}
