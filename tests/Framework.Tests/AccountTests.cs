/*
 * Drives the library's Account calls against the local in-memory server, and each test makes its
 * own user ids, so no two tests share an account. A rejected call is expected to come back as
 * null, with the server's failure code and message readable afterwards.
 */
using System.Linq;
using Framework.Exceptions;
using Framework.Libraries;
using Xunit;

namespace Framework.Tests {
	public class AccountTests : StandInTests {
		[Fact]
		public void RegistersAnAccountAndResendsItsActivation() {
			string userId = NewUserId();
			var added = Account.AddAccount(userId, "Ada", "Lovelace", "friend", Password, "device-1", "desk", "home", "desktop", "1");
			Assert.Equal("true", added.success);
			Assert.Equal(userId, added.userId);
			Assert.Equal("Lovelace", added.lastName);
			Assert.Equal("desk", added.devices.Single(d => d.deviceId == "device-1").name);
			// The id is already taken, so the server fails with accountExists.
			Assert.Null(Account.AddAccount(userId, "Other", "Person", null, Password, "device-2", "desk", "home", "desktop", "1"));
			// An empty password fails the server's required-field check before anything is stored.
			Assert.Null(Account.AddAccount(NewUserId(), "Ada", "Lovelace", null, "", "device-1", "desk", "home", "desktop", "1"));

			Assert.Equal(userId, Account.ResendActivationId(userId).userId);
			Assert.Null(Account.ResendActivationId(NewUserId()));
		}

		[Fact]
		public void SignsInChecksTheSessionAndSignsOut() {
			string deviceId;
			string userId = NewAccount(out deviceId);
			var login = Account.Login(userId, Password, deviceId, "tests", 1);
			Assert.False(string.IsNullOrEmpty(login.token));
			Assert.Equal("Ada", login.firstName);
			// Single holds because NewAccount registers exactly one device, and logging in stamps
			// it.
			Assert.NotNull(login.devices.Single().lastLogin);

			Assert.Equal(userId, Account.ValidateToken(userId, login.token, deviceId).userId);
			Assert.Null(Account.ValidateToken(userId, "not-the-token", deviceId));
			Assert.NotNull(Account.Logout(userId, login.token, deviceId));
			// Logout dropped this device's token, so the same token no longer validates.
			Assert.Null(Account.ValidateToken(userId, login.token, deviceId));
		}

		[Fact]
		public void RequestsAPasswordReset() {
			string deviceId;
			string userId = NewAccount(out deviceId);
			Assert.Equal("true", Account.RequestResetPassword(userId).success);
			Assert.Null(Account.RequestResetPassword(NewUserId()));
		}

		[Fact]
		public void AddsAndRemovesDevices() {
			string deviceId;
			string userId = NewAccount(out deviceId);
			var added = Account.AddDevice(userId, Password, "phone-1", "phone", "home", "mobile", "2");
			// A device id the account does not know yet is appended, so the order follows
			// registration.
			Assert.Equal(new[] { deviceId, "phone-1" }, added.devices.Select(d => d.deviceId));
			Assert.Null(Account.AddDevice(userId, "wrong", "phone-2", "phone", "home", "mobile", "2"));

			var left = Account.DeleteDevice(userId, SignIn(userId, deviceId), deviceId, "phone-1");
			Assert.Equal(deviceId, left.devices.Single().deviceId);
		}

		[Fact]
		public void UpdatesAccountAndDeviceSettings() {
			string deviceId;
			string userId = NewAccount(out deviceId);
			string token = SignIn(userId, deviceId);
			Assert.Equal("Grace", Account.UpdateAccount(userId, token, deviceId, null, "firstName", "Grace", null).firstName);
			// With an edit device id, the named property is set on that device; otherwise it is
			// set on the account. Either way it is matched by name, ignoring case.
			Assert.Equal("study", Account.UpdateAccount(userId, token, deviceId, deviceId, "name", "study", null).devices.Single().name);

			// For "password" the last argument becomes the new password.
			Assert.NotNull(Account.UpdateAccount(userId, token, deviceId, null, "password", Password, "new-secret"));
			Assert.Null(Account.Login(userId, Password, deviceId, "tests", null));
			Assert.NotNull(Account.Login(userId, "new-secret", deviceId, "tests", null));
		}

		[Fact]
		public void ServerErrorsReachTheCaller() {
			string deviceId;
			string userId = NewAccount(out deviceId);
			Assert.Null(Account.Login(userId, "wrong", deviceId, "tests", null));
			// Both are the server's own failure text, passed through to the caller.
			Assert.Equal("wrongPassword", LastExceptionError.code);
			Assert.Equal("wrong password for " + userId, LastExceptionError.message);
		}
	}
}
