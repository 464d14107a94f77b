// Stand-in for the MediaCenter service, which can't be had here: a small working replacement that
// keeps accounts, devices, tokens, libraries and uploaded media in memory and answers, under /api,
// the paths that the Framework library calls. Failures answer HTTP 400 with an ErrorResponse.
// The mails that the real service sends are not sent: a line says what would be sent, and to whom.
// Usage: mono MediaCenterServer.exe [port]   (listens on http://127.0.0.1:PORT/, default 5080)
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using Framework.Exceptions;
using Framework.Models;
using Framework.Service;
using Newtonsoft.Json.Linq;

namespace MediaCenterServer {
	public class Server {
		class Failure : Exception {
			public string code { get; private set; }
			public Failure(string code, string message) : base(message) {
				this.code = code;
			}
		}

		class Account {
			public AccountInfo info;
			public string password;
			public string referral;
			public Dictionary<string, string> tokens = new Dictionary<string, string>();
			public Dictionary<string, KeptLibrary> libraries = new Dictionary<string, KeptLibrary>();
		}

		class KeptLibrary {
			public LibraryInfo info;
			public string json;
		}

		class RegisteredDevice : Device {
			public string type { get; set; }
			public string priority { get; set; }
		}

		readonly HttpListener listener = new HttpListener();
		readonly string baseUrl;
		readonly Dictionary<string, Func<NameValueCollection, object>> paths;
		readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
		readonly Dictionary<string, byte[]> media = new Dictionary<string, byte[]>();
		byte[] body;

		public static void Main(string[] args) {
			var server = new Server(args.Length > 0 ? int.Parse(args[0]) : 5080);
			server.Start();
			Console.WriteLine("MediaCenter stand-in listening on " + server.ApiUrl);
			Thread.Sleep(Timeout.Infinite);
		}

		public Server(int port) {
			baseUrl = "http://127.0.0.1:" + port + "/";
			listener.Prefixes.Add(baseUrl);
			paths = new Dictionary<string, Func<NameValueCollection, object>> {
				{ "general/version", Version },
				{ "account/add", AddAccount },
				{ "account/resendactivate", p => Mail(p, "activation link") },
				{ "account/requestpassword", p => Mail(p, "password reset link") },
				{ "account/login", Login },
				{ "account/valid", p => Reply(WithToken(p)) },
				{ "account/logout", Logout },
				{ "account/device/add", AddDevice },
				{ "account/device/delete", DeleteDevice },
				{ "account/update", UpdateAccount },
				{ "account/delete", DeleteAccount },
				{ "music/upload", UploadLibrary },
				{ "music/details", p => LibraryOf(WithToken(p), Field(p, "name")).info },
				{ "music/download", p => LibraryOf(WithToken(p), Field(p, "name")).json },
				{ "music/delete", DeleteLibrary },
				{ "music/uploadmedia", UploadMedia },
				{ "admin/account/detail", p => Reply(Find(Field(p, "lookupuserid"))) },
				{ "admin/account/search", Search },
				{ "admin/account/download", p => LibraryOf(Find(Field(p, "lookupuserid")), Field(p, "name")).json },
				{ "admin/account/update", AdminUpdate },
				{ "admin/cacheclear", p => Success("cache cleared at " + Now() + ": this stand-in keeps its state in memory and caches nothing") },
				{ "admin/email", TestMail },
			};
		}

		public string ApiUrl {
			get { return baseUrl + "api"; }
		}

		string MediaUrl {
			get { return baseUrl + "media/"; }
		}

		public void Start() {
			listener.Start();
			new Thread(() => {
				while (true)
					Answer(listener.GetContext());
			}) { IsBackground = true }.Start();
		}

		void Answer(HttpListenerContext context) {
			var request = context.Request;
			string raw = request.RawUrl;
			int query = raw.IndexOf('?');
			string path = (query < 0 ? raw : raw.Substring(0, query)).Trim('/');
			var fields = HttpUtility.ParseQueryString(query < 0 ? "" : raw.Substring(query + 1));
			using (var stream = new MemoryStream()) {
				request.InputStream.CopyTo(stream);
				body = stream.ToArray();
			}
			if (request.ContentType != null && request.ContentType.StartsWith("application/x-www-form-urlencoded"))
				fields.Add(HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body)));

			var response = context.Response;
			byte[] reply;
			try {
				Func<NameValueCollection, object> handler;
				if (path.StartsWith("media/") && media.TryGetValue(path.Substring(6), out reply)) {
					response.ContentType = "application/octet-stream";
				} else if (path.StartsWith("api/") && paths.TryGetValue(path.Substring(4), out handler)) {
					object result = handler(fields);
					reply = Encoding.UTF8.GetBytes(result as string ?? HttpClient.SerializeToJsonObject(result));
					response.ContentType = "application/json";
				} else {
					throw new Failure("unknownPath", "no such path: /" + path);
				}
			} catch (Exception e) {
				var failure = e as Failure;
				response.StatusCode = failure != null ? 400 : 500;
				response.ContentType = "application/json";
				reply = Encoding.UTF8.GetBytes(HttpClient.SerializeToJsonObject(new ServiceException.ErrorResponse {
					error = true, msgCode = failure != null ? failure.code : "x500", message = e.Message, exception = failure != null ? null : e.ToString()
				}));
			}
			response.ContentLength64 = reply.Length;
			response.OutputStream.Write(reply, 0, reply.Length);
			response.Close();
		}

		static string Now() {
			return DateTime.UtcNow.ToString("o");
		}

		static string Field(NameValueCollection p, string name) {
			string value = p[name];
			if (string.IsNullOrEmpty(value))
				throw new Failure("missingField", name + " is required");
			return value;
		}

		static ServerResponse Success(string message) {
			return new ServerResponse { success = "true", message = message };
		}

		Account Find(string userId) {
			Account account;
			if (!accounts.TryGetValue(userId, out account))
				throw new Failure("unknownAccount", "no account " + userId);
			return account;
		}

		Account WithPassword(NameValueCollection p) {
			var account = Find(Field(p, "userid"));
			if (account.password != Field(p, "password"))
				throw new Failure("wrongPassword", "wrong password for " + account.info.userId);
			return account;
		}

		Account WithToken(NameValueCollection p) {
			var account = Find(Field(p, "userid"));
			string token;
			if (!account.tokens.TryGetValue(Field(p, "deviceid"), out token) || token != Field(p, "token"))
				throw new Failure("invalidToken", "wrong or ended token for " + account.info.userId);
			return account;
		}

		static Device DeviceOf(Account account, string deviceId) {
			var device = account.info.devices.FirstOrDefault(d => d.deviceId == deviceId);
			if (device == null)
				throw new Failure("unknownDevice", "no device " + deviceId);
			return device;
		}

		static KeptLibrary LibraryOf(Account account, string name) {
			KeptLibrary library;
			if (!account.libraries.TryGetValue(name, out library))
				throw new Failure("unknownLibrary", "no library " + name);
			return library;
		}

		static AccountInfo Reply(Account account, string token = null) {
			account.info.success = "true";
			account.info.token = token;
			account.info.libraryNames = account.libraries.Keys.ToArray();
			account.info.deviceCount = account.info.devices.Count;
			return account.info;
		}

		static void Set(object target, string field, string value) {
			var property = target.GetType().GetProperty(field, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
			if (property == null)
				throw new Failure("unknownField", "no field " + field);
			property.SetValue(target, Convert.ChangeType(value, property.PropertyType));
		}

		static void Register(Account account, NameValueCollection p) {
			string deviceId = Field(p, "deviceid");
			var known = account.info.devices.FirstOrDefault(d => d.deviceId == deviceId);
			if (known == null && account.info.devices.Count >= account.info.maxDevices)
				throw new Failure("tooManyDevices", "an account holds at most " + account.info.maxDevices + " devices");
			account.info.devices.Remove(known);
			account.info.devices.Add(new RegisteredDevice {
				deviceId = deviceId, userId = account.info.userId, name = p["devicename"], network = p["network"],
				type = p["type"], priority = p["priority"], created = Now()
			});
		}

		object Version(NameValueCollection p) {
			var assembly = typeof(Server).Assembly;
			return new ApplicationVersion {
				success = "true", apiVersion = assembly.GetName().Version.ToString(),
				apiBuildDate = File.GetLastWriteTimeUtc(assembly.Location).ToString("yyyy-MM-dd"), appId = p["appid"], mediaUrl = MediaUrl
			};
		}

		object AddAccount(NameValueCollection p) {
			string userId = Field(p, "userid");
			var account = new Account {
				password = Field(p, "password"), referral = p["referral"],
				info = new AccountInfo {
					userId = userId, uid = Guid.NewGuid().ToString("N"), firstName = p["first"], lastName = p["last"], email = userId,
					type = "standard", created = Now(), devices = new List<Device>(),
					maxLibraries = 10, maxSongs = 100000, maxDevices = 5, maxTranscodes = 10, maxMediaUploads = 100
				}
			};
			if (accounts.ContainsKey(userId))
				throw new Failure("accountExists", "account " + userId + " exists");
			Register(account, p);
			accounts[userId] = account;
			Console.WriteLine("mail not sent: activation link for {0} to {0}", userId);
			return Reply(account);
		}

		object Mail(NameValueCollection p, string what) {
			var account = Find(Field(p, "userid"));
			Console.WriteLine("mail not sent: {0} for {1} to {2}", what, account.info.userId, account.info.email);
			return new AccountInfo { success = "true", userId = account.info.userId };
		}

		object Login(NameValueCollection p) {
			var account = WithPassword(p);
			var device = DeviceOf(account, Field(p, "deviceid"));
			device.lastLogin = account.info.lastLogin = Now();
			device.appId = p["appid"];
			string token = Guid.NewGuid().ToString("N");
			account.tokens[device.deviceId] = token;
			return Reply(account, token);
		}

		object Logout(NameValueCollection p) {
			var account = WithToken(p);
			account.tokens.Remove(p["deviceid"]);
			return Reply(account);
		}

		object AddDevice(NameValueCollection p) {
			var account = WithPassword(p);
			Register(account, p);
			return Reply(account);
		}

		object DeleteDevice(NameValueCollection p) {
			var account = WithToken(p);
			var device = DeviceOf(account, Field(p, "deletedeviceid"));
			account.info.devices.Remove(device);
			account.tokens.Remove(device.deviceId);
			return Reply(account);
		}

		object UpdateAccount(NameValueCollection p) {
			var account = WithToken(p);
			string field = Field(p, "field");
			if (field == "password")
				account.password = Field(p, "value2");
			else if (!string.IsNullOrEmpty(p["editdeviceid"]))
				Set(DeviceOf(account, p["editdeviceid"]), field, p["value"]);
			else
				Set(account.info, field, p["value"]);
			return Reply(account);
		}

		object DeleteAccount(NameValueCollection p) {
			var account = WithPassword(p);
			accounts.Remove(account.info.userId);
			return Success("account " + account.info.userId + " and its libraries deleted");
		}

		object UploadLibrary(NameValueCollection p) {
			var account = WithToken(p);
			string name = Field(p, "name"), json = Field(p, "library");
			var songs = JObject.Parse(json)["library"] as JArray;
			string checksum;
			using (var md5 = MD5.Create())
				checksum = string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(json)).Select(b => b.ToString("x2")));
			var info = new LibraryInfo {
				name = name, userId = account.info.userId, deviceId = p["deviceid"], songs = songs == null ? 0 : songs.Count,
				checksum = checksum, updated = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), version = int.Parse(Field(p, "version"))
			};
			account.libraries[name] = new KeptLibrary { info = info, json = json };
			return info;
		}

		object DeleteLibrary(NameValueCollection p) {
			var account = WithToken(p);
			var library = LibraryOf(account, Field(p, "name"));
			account.libraries.Remove(library.info.name);
			return library.info;
		}

		object UploadMedia(NameValueCollection p) {
			var account = WithToken(p);
			string id = Guid.NewGuid().ToString("N") + Path.GetExtension(Field(p, "filename"));
			if (body.Length == 0)
				throw new Failure("missingField", "the media is required");
			media[id] = body;
			account.info.mediaUploads++;
			return new ImageUploadResult { success = "true", url = MediaUrl + id };
		}

		object Search(NameValueCollection p) {
			string searchId = Field(p, "searchid");
			return new AccountNames { names = accounts.Keys.Where(k => k.IndexOf(searchId, StringComparison.OrdinalIgnoreCase) >= 0).ToArray() };
		}

		object AdminUpdate(NameValueCollection p) {
			var account = Find(Field(p, "lookupuserid"));
			Set(account.info, Field(p, "field"), p["value"]);
			return Reply(account);
		}

		object TestMail(NameValueCollection p) {
			string to = Field(p, "to");
			Console.WriteLine("mail not sent: test mail to {0}", to);
			return Success("test mail sent to " + to);
		}
	}
}
