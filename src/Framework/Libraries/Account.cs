using Framework.Service;
using Framework.Models;
using Framework.Utility;
using Framework.Exceptions;

namespace Framework.Libraries
{
    /// <summary>
    /// static library of user and device management calls to the server
    /// All account maintenance is handled via HTTP POSTs to a server
    /// </summary>
    public static class Account
    {
        /// <summary>
        /// Add an account to the server
        /// </summary>
        /// /// <param name="userId">the client userId (email address)</param>
        /// /// <param name="firstName">the clients first name (plain/text)</param>
        /// <param name="lastName">the clients last name (plain/text)</param>
        /// /// <param name="referral">the clients referral code (plain text) or null</param>
        /// /// <param name="password">the clients password (plain/text)</param>
        /// /// <param name="deviceId">the guid/clsid of the device to be registered</param>
        /// /// <param name="deviceName">the user friendly device name</param>
        /// /// <param name="network">the local network name</param>
        /// /// <param name="deviceType">the type of device</param>
        /// /// <returns>an AccountInfo class with server supplied metadata (success)</returns>
        public static AccountInfo AddAccount(string userId, string firstName, string lastName, string referral, string password,
            string deviceId, string deviceName, string network, string deviceType, string priority)
        {
            // Any failure, including the ServiceException thrown for a 400 reply, becomes null.
            // Callers cannot tell a rejected request from a network failure, so they must check
            // for null. The key=value pairs are joined with '&' in a fixed order, and the key
            // names are what the service reads.
            try
            {
                // convert the parameters to a web POST formatted string
                // (some are passed as object nulls as required by FormUrlSerializer functions)
                string data = FormUrlSerializer.Encode("userid", userId) + "&" +
                                FormUrlSerializer.Encode("first", firstName) + "&" +
                                FormUrlSerializer.Encode("last", lastName) + "&" +
                                FormUrlSerializer.Encode("referral", referral) + "&" +
                                FormUrlSerializer.Encode("password", password) + "&" +
                                FormUrlSerializer.Encode("deviceid", deviceId) + "&" +
                                FormUrlSerializer.Encode("devicename", deviceName) + "&" +
                                FormUrlSerializer.Encode("network", network) + "&" +
                                FormUrlSerializer.Encode("type", deviceType) + "&" +
                                FormUrlSerializer.Encode("priority", priority);
                // Http MakeAPIRequest returns a AccountInfo class if the HTTP status code is a 200 (Typed Class)
                // if a HTTP status code is a 400 - then a ServiceException is thrown
                return HttpClient.MakeAPIRequest<AccountInfo>(HttpClient.HttpVerb.POST, "/account/add", data);
            }
            catch
            {
                // any exception disqualifies the success of the account add
                return null;
            }
        }

        /// <summary>
        /// Re-send the account activation link
        /// </summary>
        /// /// <param name="userId">the account userId (email address)</param>
        /// <returns>an AccountInfo class with server supplied metadata (success)</returns>
        public static AccountInfo ResendActivationId(string userId)
        {
            // Only the userid key is sent. As in every call here, any exception, including a 400
            // reply, becomes null.
            try
            {
                string data = FormUrlSerializer.Encode("userid", userId);

                return HttpClient.MakeAPIRequest<AccountInfo>(HttpClient.HttpVerb.POST, "/account/resendactivate", data);
            }
            catch
            {
                // Null is the only failure signal; no error detail reaches the caller.
                return null;
            }
        }

        /// <summary>
        /// Add a device to an account on the server
        /// </summary>
        /// /// <param name="userId">the client userId (email address)</param>
        /// /// <param name="password">the clients password (plain/text)</param>
        /// /// <param name="deviceId">the guid/clsid of the device to be registered</param>
        /// /// <param name="deviceName">the user friendly device name</param> 
        /// /// <param name="network">the local network name</param>
        /// /// <param name="deviceType">the type of device</param>
        /// <returns>an AccountInfo class with server supplied metadata (success)</returns>
        public static AccountInfo AddDevice(string userId, string password,
          string deviceId, string deviceName, string network, string deviceType, string priority)
        {
            // Same body as AddAccount without the name and referral fields. The keys and the '&'
            // order must stay as the service expects them.
            try
            {
                // convert the parameters to a web POST formatted string
                // (some are passed as object nulls as required by FormUrlSerializer functions)
                string data = FormUrlSerializer.Encode("userid", userId) + "&" +
                                FormUrlSerializer.Encode("password", password) + "&" +
                                FormUrlSerializer.Encode("deviceid", deviceId) + "&" +
                                FormUrlSerializer.Encode("devicename", deviceName) + "&" +
                                FormUrlSerializer.Encode("network", network) + "&" +
                                FormUrlSerializer.Encode("type", deviceType) + "&" +
                                FormUrlSerializer.Encode("priority", priority);
                // Http MakeAPIRequest returns a AccountInfo class if the HTTP status code is a 200 (Typed Class)
                // if a HTTP status code is a 400 - then a ServiceException is thrown
                return HttpClient.MakeAPIRequest<AccountInfo>(HttpClient.HttpVerb.POST, "/account/device/add", data);
            }
            catch
            {
                // any exception disqualifies the success of the device add
                return null;
            }
        }


        /// <summary>
        /// Delete a device for an account on the server
        /// </summary>
        /// /// <param name="userId">the client userId (email address)</param>
        /// /// <param name="token">the session token</param>
        /// /// <param name="currentDeviceId">the guid/clsid of the currently registered device</param>
        /// /// <param name="deviceIdToDelete">the user friendly device to be deleted</param> 
        /// <returns>an AccountInfo class with server supplied metadata (success)</returns>
        public static AccountInfo DeleteDevice(string userId, string token, string currentDeviceId, string deviceIdToDelete)
        {
            // The current device goes under deviceid and the device to remove goes under
            // deletedeviceid. The two id arguments are both strings, so swapping them still
            // compiles and sends the ids under the wrong keys.
            try
            {
                // convert the parameters to a web POST formatted string
                // (some are passed as object nulls as required by FormUrlSerializer functions)
                string data = FormUrlSerializer.Encode("userid", userId) + "&" +
                                FormUrlSerializer.Encode("token", token) + "&" +
                                FormUrlSerializer.Encode("deviceid", currentDeviceId) + "&" +
                                FormUrlSerializer.Encode("deletedeviceid", deviceIdToDelete);
                // Http MakeAPIRequest returns a AccountInfo class if the HTTP status code is a 200 (Typed Class)
                // if a HTTP status code is a 400 - then a ServiceException is thrown
                return HttpClient.MakeAPIRequest<AccountInfo>(HttpClient.HttpVerb.POST, "/account/device/delete", data);
            }
            catch
            {
                // any exception disqualifies the success of the device delete
                return null;
            }
        }

        /// <summary>
        /// Account login on the server
        /// </summary>
        /// /// <param name="userId">the client userId (email address)</param>
        /// /// <param name="password">the clients password (plain/text)</param>
        /// /// <param name="deviceId">the guid/clsid of the current device</param> 
        /// /// <param name="appId">the clientApp id of the logging in app</param>
        /// /// <param name="persist">set to 1 to preserve the password on the servcer</param>
        /// <returns>an AccountInfo class with server supplied metadata (success)</returns>
        public static AccountInfo Login(string userId, string password, string deviceId, string appId, int? persist)
        {
            // persist is an int? and is passed to Encode like the string fields. The key names and
            // '&' joins must match the service. A 400 reply and a network failure both return
            // null.
            try
            {
                // convert the parameters to a web POST formatted string
                // (some are passed as object nulls as required by FormUrlSerializer functions)
                string data = FormUrlSerializer.Encode("userid", userId) + "&" +
                                FormUrlSerializer.Encode("password", password) + "&" +
                                FormUrlSerializer.Encode("deviceid", deviceId) + "&" +
                                FormUrlSerializer.Encode("appid", appId) + "&" +
                                FormUrlSerializer.Encode("persist", persist);
                // Http MakeAPIRequest returns a AccountInfo class if the HTTP status code is a 200 (Typed Class)
                // if a HTTP status code is a 400 - then a ServiceException is thrown
                return HttpClient.MakeAPIRequest<AccountInfo>(HttpClient.HttpVerb.POST, "/account/login", data);
            }
            catch
            {
                // any exception disqualifies the success of the login
                return null;
            }
        }


        /// <summary>
        /// Validate account token on the server
        /// </summary>
        /// /// <param name="userId">the client userId (email address)</param>
        /// /// <param name="token">the session token</param>
        /// /// <param name="deviceId">the guid/clsid of the current device</param> 
        /// <returns>an AccountInfo class with server supplied metadata (success)</returns>
        public static AccountInfo ValidateToken(string userId, string token, string deviceId)
        {
            // A null result covers both a rejected token and a failed request, so callers can only
            // treat null as not valid.
            try
            {
                // convert the parameters to a web POST formatted string
                // (some are passed as object nulls as required by FormUrlSerializer functions)
                string data = FormUrlSerializer.Encode("userid", userId) + "&" +
                                FormUrlSerializer.Encode("token", token) + "&" +
                                FormUrlSerializer.Encode("deviceid", deviceId);
                // Http MakeAPIRequest returns a AccountInfo class if the HTTP status code is a 200 (Typed Class)
                // if a HTTP status code is a 400 - then a ServiceException is thrown
                return HttpClient.MakeAPIRequest<AccountInfo>(HttpClient.HttpVerb.POST, "/account/valid", data);
            }
            catch
            {
                // any exception disqualifies the success of a valid token check
                return null;
            }
        }

        /// <summary>
        /// Request a account logout on the server
        /// </summary>
        /// /// <param name="userId">the client userId (email address)</param>
        /// /// <param name="token">the session token</param>
        /// /// <param name="deviceId">the guid/clsid of the current device</param> 
        /// <returns>an AccountInfo class with server supplied metadata (success)</returns>
        public static AccountInfo Logout(string userId, string token, string deviceId)
        {
            // Sends the same three keys as ValidateToken to a different endpoint. Any failure
            // returns null.
            try
            {
                // convert the parameters to a web POST formatted string
                // (some are passed as object nulls as required by FormUrlSerializer functions)
                string data = FormUrlSerializer.Encode("userid", userId) + "&" +
                                FormUrlSerializer.Encode("token", token) + "&" +
                                FormUrlSerializer.Encode("deviceid", deviceId);
                // Http MakeAPIRequest returns a AccountInfo class if the HTTP status code is a 200 (Typed Class)
                // if a HTTP status code is a 400 - then a ServiceException is thrown
                return HttpClient.MakeAPIRequest<AccountInfo>(HttpClient.HttpVerb.POST, "/account/logout", data);
            }
            catch
            {
                // any exception disqualifies the success of the logout
                return null;
            }
        }

        /// <summary>
        /// Request a password reset on the server
        /// </summary>
        /// /// <param name="userId">the client userId (email address)</param>
        /// <returns>an AccountInfo class with server supplied metadata (success)</returns>
        public static AccountInfo RequestResetPassword(string userId)
        {
            // Only the userid key is sent. A rejected address and a failed request both return
            // null.
            try
            {
                // convert the parameters to a web POST formatted string
                // (some are passed as object nulls as required by FormUrlSerializer functions)
                string data = FormUrlSerializer.Encode("userid", userId);
                // Http MakeAPIRequest returns a AccountInfo class if the HTTP status code is a 200 (Typed Class)
                // if a HTTP status code is a 400 - then a ServiceException is thrown
                return HttpClient.MakeAPIRequest<AccountInfo>(HttpClient.HttpVerb.POST, "/account/requestpassword", data);
            }
            catch
            {
                // any exception disqualifies the success of the password reset request
                return null;
            }
        }

        /// <summary>
        /// Change account attributes or values within the users account
        /// </summary>
        /// /// <param name="userId">the client userId (email address)</param>
        /// /// <param name="token">the session token</param>
        /// /// <param name="localDeviceId">the guid/clsid of the this device</param>
        /// /// <param name="remoteDeviceIdtoEdit">the guid/clsid of the device to edit</param>
        /// /// <param name="field">the field to be updated</param>
        /// /// <param name="newValue">the clients new value</param>
        /// /// <param name="newPassword">the clients new password (plaintext)</param>
        /// <returns>an AccountInfo class with server supplied metadata (success)</returns>
        public static AccountInfo UpdateAccount(string userId, string token, string localDeviceId, string remoteDeviceIdtoEdit, string field, string newValue, string newPassword)
        {
            // field selects what the service updates. The new value goes under value and
            // newPassword under value2. The device to edit is sent as editdeviceid, separate from
            // this device's deviceid.
            try
            {
                // convert the parameters to a web POST formatted string
                // (some are passed as object nulls as required by FormUrlSerializer functions)
                string data = FormUrlSerializer.Encode("userid", userId) + "&" +
                                FormUrlSerializer.Encode("token", token) + "&" +
                                FormUrlSerializer.Encode("deviceid", localDeviceId) + "&" +
                                FormUrlSerializer.Encode("editdeviceid", remoteDeviceIdtoEdit) + "&" +
                                FormUrlSerializer.Encode("field", field) + "&" +
                                FormUrlSerializer.Encode("value", newValue) + "&" +
                                FormUrlSerializer.Encode("value2", newPassword);
                // Http MakeAPIRequest returns a AccountInfo class if the HTTP status code is a 200 (Typed Class)
                // if a HTTP status code is a 400 - then a ServiceException is thrown
                return HttpClient.MakeAPIRequest<AccountInfo>(HttpClient.HttpVerb.POST, "/account/update", data);
            }
            catch
            {
                // any exception disqualifies the success of the account update
                return null;
            }
        }

    }
}
