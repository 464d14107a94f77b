// The library's example: with the MediaCenter service (or its stand-in in stubs/) at MEDIACENTER_API_URL,
// registers an account, signs in, backs up a small music library, reads its details, restores it and signs out.
using System;
using System.Collections.Generic;
using Framework.Exceptions;
using Framework.Libraries;
using Framework.Models;

namespace Example {
	static class Program {
		static int Main() {
			// The "N" format gives 32 hex digits without hyphens, and the first eight make the
			// address differ on each run, so every run registers a new account.
			string userId = "example-" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
			string deviceId = Guid.NewGuid().ToString();

			var added = Account.AddAccount(userId, "Ada", "Lovelace", null, "secret", deviceId, "Living room", "home", "desktop", "1");
			// A null result means registration failed, and the failure's code and message are read
			// from LastExceptionError instead of a thrown exception; exit code 1 reports this.
			if (added == null) {
				Console.WriteLine("could not register {0}: {1} {2}", userId, LastExceptionError.code, LastExceptionError.message);
				return 1;
			}
			Console.WriteLine("registered {0} with {1} device(s)", added.userId, added.deviceCount);

			// The returned token, together with userId and deviceId, is passed to every later
			// Music call and to Logout.
			var login = Account.Login(userId, "secret", deviceId, "example", null);
			Console.WriteLine("signed in, token {0}", login.token);

			var library = new Library {
				library = new List<LibraryMedia> {
					new LibraryMedia { id = "1", title = "Blue in Green", artist = "Miles Davis", album = "Kind of Blue" },
					new LibraryMedia { id = "2", title = "So What", artist = "Miles Davis", album = "Kind of Blue" }
				}
			};
			// The name "music" ties together this upload, the details query and the restore below.
			var uploaded = Music.UploadLibrary(userId, login.token, deviceId, "music", 1, library);
			Console.WriteLine("backed up library '{0}': {1} songs, version {2}", uploaded.name, uploaded.songs, uploaded.version);

			var details = Music.GetLibraryInfo(userId, login.token, deviceId, "music");
			Console.WriteLine("library details: {0} songs, checksum {1}", details.songs, details.checksum);

			var restored = Music.DownloadLibrary(userId, login.token, deviceId, "music", null, null);
			foreach (var song in restored.library)
				Console.WriteLine("restored: {0} - {1}", song.artist, song.title);

			// Prints true whenever Logout returns any non-null result.
			Console.WriteLine("signed out: {0}", Account.Logout(userId, login.token, deviceId) != null);
			return 0;
		}
	}
}
