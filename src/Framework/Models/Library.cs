/*
 * Serializable data classes for the music and playlist libraries that Music uploads to and
 * downloads from the service. Library and PlaylistLibrary each hold a list of LibraryMedia plus a
 * LibraryMetadata. LibraryInfo is the summary the service returns. Songs carry per-device
 * LibraryStatus entries and playlist items carry PlaylistStatus entries, each pairing a current
 * state with a target state.
 */
using System;
using System.Collections.Generic;

namespace Framework.Models
{
    [Serializable]
    public class Library
    {
        /// <summary>
        /// The song list, one LibraryMedia per song.
        /// </summary>
        public List<LibraryMedia> library { get; set; }
        public String customField { get; set; }
        public LibraryMetadata metadata { get; set; }
    }

    [Serializable]
    public class PlaylistLibrary
    {
        public List<LibraryMedia> library { get; set; }
        public long? timestamp { get; set; }
        /// <summary>
        /// Per-device states for the playlist library as a whole, separate from the states each
        /// PlaylistItem carries.
        /// </summary>
        public List<PlaylistStatus> statusInfo { get; set; }
        public List<PlaylistItem> items { get; set; }
        public LibraryMetadata metadata { get; set; }
    }

    [Serializable]
    public class PlaylistItem
    {
        public List<PlaylistStatus> statusInfo { get; set; }
        public String itemId { get; set; }
        public String songId { get; set; }
        public long? statusTimestamp { get; set; }
    }

    [Serializable]
    public class LibraryMetadata
    {
        public String name { get; set; }
        /// <summary>
        /// Nullable, so an absent timestamp or version stays distinguishable from 0.
        /// </summary>
        public long? updated { get; set; }
        public int? version { get; set; }
    }

    [Serializable]
    public class LibraryStatus
    {
        /// <summary>
        /// Ties a state pair to a file path on one device, so a song may have one entry per device.
        /// </summary>
        public String path { get; set; }
        public String deviceId { get; set; }
        public String currentState { get; set; }
        public String targetState { get; set; }
    }

    [Serializable]
    public class PlaylistStatus
    {
        public String deviceId { get; set; }
        public String targetState { get; set; }
        public String currentState { get; set; }
    }


    [Serializable]
    public class LibraryCloud
    {
        public String type { get; set; }
        public String identifier { get; set; }
    }

    [Serializable]
    public class LibraryMedia
    {
        public String album { get; set; }
        public String albumArtist { get; set; }
        public String albumArtwork { get; set; }
        public String albumArtworkSmall { get; set; }
        public String artist { get; set; }
        public String artistArtwork { get; set; }
        public String artistArtworkSmall { get; set; }
        /// <summary>
        /// Numeric tags are nullable, so a missing tag is kept apart from a real 0.
        /// </summary>
        public int? bitrate { get; set; }
        public String bpm { get; set; }
        public List<LibraryCloud> cloudStorageLocations { get; set; }
        public String comments { get; set; }
        public String composer { get; set; }
        public long? dateAdded { get; set; }
        /// <summary>
        /// Disc and track numbers are strings, so values are passed through without numeric
        /// parsing.
        /// </summary>
        public String discNumber { get; set; }
        public int? duration { get; set; }
        /// <summary>
        /// int? caps the size at 2,147,483,647 bytes, about 2 GiB.
        /// </summary>
        public int? filesize { get; set; }
        public String fileType { get; set; }
        public String genre { get; set; }
        public String id { get; set; }
        public long? metaTimestamp { get; set; }
        public int? rating { get; set; }
        public int? resolution { get; set; }
        public int? samplerate { get; set; }
        public long? serverTimestamp { get; set; }
        public List<LibraryStatus> statusInfo { get; set; }
        public long? statusTimestamp { get; set; }
        public String title { get; set; }
        public String totalDiscNumber { get; set; }
        public String totalTrackNumber { get; set; }
        public String trackNumber { get; set; }
        public String year { get; set; }
    }

    [Serializable]
    public class LibraryInfo
    {
        public String name { get; set; }
        public String libraryId { get; set; }
        public String userId { get; set; }
        public String deviceId { get; set; }
        public String type { get; set; }
        public int songs { get; set; }
        public String checksum { get; set; }
        /// <summary>
        /// Unlike the nullable fields in LibraryMetadata, these are plain long and int, so a value
        /// left unset reads as 0.
        /// </summary>
        public long updated { get; set; }
        public int version { get; set; }
    }
}
