/*
 * Exercises the administration calls, which reach an account by user id alone and need no token. A
 * second test clears the cache and sends a test mail.
 */
using System.Collections.Generic;
using Framework.Libraries;
using Framework.Models;
using Xunit;

namespace Framework.Tests {
	public class AdministrationTests : StandInTests {
		[Fact]
		public void AdministersAccounts() {
			string deviceId;
			string userId = NewAccount(out deviceId);
			var library = new Library { library = new List<LibraryMedia> { new LibraryMedia { id = "1", title = "So What" } } };
			Music.UploadLibrary(userId, SignIn(userId, deviceId), deviceId, "music", 1, library);

			var info = Administration.GetAccountInfo(userId);
			Assert.Equal("Ada", info.firstName);
			Assert.Equal(new[] { "music" }, info.libraryNames);
			// The first 12 characters come from a fresh GUID, so only this account should contain
			// them.
			Assert.Equal(new[] { userId }, Administration.AccountSearch(userId.Substring(0, 12)).names);
			Assert.Equal("So What", Administration.DownloadLibrary(userId, "music").library[0].title);
			Assert.Null(Administration.DownloadLibrary(userId, "films"));

			// The server converts "7" to the property's type, so it reads back as a number.
			Assert.NotNull(Administration.UpdateAccount(userId, "music", "maxDevices", "7"));
			Assert.Equal(7, Administration.GetAccountInfo(userId).maxDevices);

			Assert.Null(Administration.DeleteAccount(userId, "wrong"));
			Assert.Equal("true", Administration.DeleteAccount(userId, Password).success);
			Assert.Null(Administration.GetAccountInfo(userId));
		}

		[Fact]
		public void KeepsTheServerUp() {
			string message;
			var cleared = Administration.ClearCache(out message);
			Assert.Equal("true", cleared.success);
			Assert.Equal(cleared.message, message);
			Assert.StartsWith("cache cleared", message);

			Assert.Equal("test mail sent to admin@example.com", Administration.SendTestEMail("admin@example.com").message);
			// An empty recipient fails the server's required-field check.
			Assert.Null(Administration.SendTestEMail(""));
		}
	}
}
