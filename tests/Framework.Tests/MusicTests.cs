/*
 * Exercises the version, library backup and media upload calls against the local in-memory server,
 * each test on its own new account and signed-in device.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Framework.Exceptions;
using Framework.Libraries;
using Framework.Models;
using Xunit;

namespace Framework.Tests {
	public class MusicTests : StandInTests {
		[Fact]
		public void ReadsTheApplicationVersion() {
			var version = General.GetApplicationVersion("tests-app");
			Assert.Equal("tests-app", version.appId);
			Assert.False(string.IsNullOrEmpty(version.apiVersion));
			// The media URL is the server's /media/ base on loopback.
			Assert.StartsWith("http://127.0.0.1:", version.mediaUrl);
		}

		[Fact]
		public void BacksUpInspectsRestoresAndDeletesTheMusicLibrary() {
			string deviceId;
			string userId = NewAccount(out deviceId);
			string token = SignIn(userId, deviceId);
			var library = new Library {
				library = new List<LibraryMedia> { new LibraryMedia { id = "1", title = "So What" }, new LibraryMedia { id = "2", title = "Blue in Green" } }
			};
			var uploaded = Music.UploadLibrary(userId, token, deviceId, "music", 3, library);
			// songs counts the entries of the uploaded library array, and version is kept as sent.
			Assert.Equal(2, uploaded.songs);
			Assert.Equal(3, uploaded.version);
			// A bad token is expected to throw here, while the other failing calls in these tests
			// return null.
			Assert.Throws<ServiceException>(() => Music.UploadLibrary(userId, "not-the-token", deviceId, "music", 4, library));

			var details = Music.GetLibraryInfo(userId, token, deviceId, "music");
			// Both carry the MD5 of the JSON as uploaded, so the stored library gives the same
			// checksum.
			Assert.Equal(uploaded.checksum, details.checksum);
			Assert.Equal(3, details.version);
			Assert.Equal(new[] { "So What", "Blue in Green" }, Music.DownloadLibrary(userId, token, deviceId, "music", null, null).library.Select(s => s.title));

			Assert.Equal("music", Music.DeleteLibrary(userId, token, deviceId, "music").name);
			// The library is gone, so the server fails with unknownLibrary.
			Assert.Null(Music.GetLibraryInfo(userId, token, deviceId, "music"));
			Assert.Null(Music.DownloadLibrary(userId, token, deviceId, "music", null, null));
		}

		[Fact]
		public void BacksUpAndRestoresPlaylists() {
			string deviceId;
			string userId = NewAccount(out deviceId);
			string token = SignIn(userId, deviceId);
			var playlists = new PlaylistLibrary {
				library = new List<LibraryMedia> { new LibraryMedia { id = "1", title = "So What" } },
				items = new List<PlaylistItem> { new PlaylistItem { itemId = "evening", songId = "1" } }
			};
			// Only the library array is counted, not the playlist items.
			Assert.Equal(1, Music.UploadPlaylistLibrary(userId, token, deviceId, "playlists", 1, playlists).songs);
			var restored = Music.DownloadPlaylistLibrary(userId, token, deviceId, "playlists", null, null);
			Assert.Equal("1", restored.items.Single(i => i.itemId == "evening").songId);
		}

		[Fact]
		public void UploadsMedia() {
			string deviceId;
			string userId = NewAccount(out deviceId);
			var artwork = new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3 };
			var result = Music.UploadMedia(userId, SignIn(userId, deviceId), deviceId, "cover.jpg", artwork);
			Assert.Equal("true", result.success);
			// The bytes come back unchanged from the returned URL.
			Assert.Equal(artwork, new WebClient().DownloadData(result.url));
			Assert.Null(Music.UploadMedia(userId, "not-the-token", deviceId, "cover.jpg", artwork));
		}
	}
}
