using System;
using System.Linq;
using Framework.Service;
using Framework.Models;
using Framework.Utility;
using Framework.Exceptions;

namespace Framework.Libraries
{
    /// <summary>
    /// static library of administration calls to the server
    /// These calls are only available to the MediaCenter service admistrator
    /// </summary>
    public static class Administration
    {
        /// <summary>
        /// retrieve account details from the server as administrator
        /// </summary>
        public static AccountInfo GetAccountInfo(string userId)
        {
            // The user being looked up is sent as lookupuserid, not the userid key used by the
            // Account calls. The request uses GET. Any failure returns null.
            try
            {
                // convert the parameters to a web POST formatted string
                // (some are passed as object nulls as required by FormUrlSerializer functions)
                string data = FormUrlSerializer.Encode("lookupuserid", userId);
                // Http MakeAPIRequest returns a AccountInfo class if the HTTP status code is a 200 (Typed Class)
                // if a HTTP status code is a 400 - then a ServiceException is thrown
                return HttpClient.MakeAPIRequest<AccountInfo>(HttpClient.HttpVerb.GET, "/admin/account/detail", data);
            }
            catch
            {
                // any exception disqualifies the success of the account query
                return null;
            }
        }

        /// <summary>
        /// account search
        /// </summary>
        public static AccountNames AccountSearch(string searchData)
        {
            // The search text goes under the searchid key. A 400 reply and any other exception
            // both return null.
            try
            {
                // convert the parameters to a web POST formatted string
                // (some are passed as object nulls as required by FormUrlSerializer functions)
                string data = FormUrlSerializer.Encode("searchid", searchData);
                // Http MakeAPIRequest returns a AccountNames class if the HTTP status code is a 200 (Typed Class)
                // if a HTTP status code is a 400 - then a ServiceException is thrown
                return HttpClient.MakeAPIRequest<AccountNames>(HttpClient.HttpVerb.GET, "/admin/account/search", data);
            }
            catch 
            {
                // any exception disqualifies the success of the search
                return null;
            }
        }


        /// <summary>
        /// retrieve the users library from the server
        /// </summary>
        public static Library DownloadLibrary(string userId, string libraryName)
        {

            // Sends lookupuserid and name as GET data. A null return means the download failed for
            // any reason.
            try
            {
                // convert the parameters to a web POST formatted string
                // (some are passed as object nulls as required by FormUrlSerializer functions)
                string data = FormUrlSerializer.Encode("lookupuserid", userId) + "&" +
                              FormUrlSerializer.Encode("name", libraryName);
                // Http MakeAPIRequest returns a Library class if the HTTP status code is a 200 (Typed Class)
                // if a HTTP status code is a 400 - then a ServiceException is thrown
                return HttpClient.MakeAPIRequest<Library>(HttpClient.HttpVerb.GET, "/admin/account/download", data);
            }
            catch 
            {
                // any exception disqualifies the success of the download
                return null;
            }
        }

        /// <summary>
        /// delete account from server
        /// CAUTION THERE IS NO UNDO
        /// </summary>
        public static ServerResponse DeleteAccount(string userId, string password)
        {
            // Posts userid and password to /account/delete, not to an /admin path. Null means the
            // outcome is unknown, not that nothing was deleted.
            try
            {
                // convert the parameters to a web POST formatted string
                // (some are passed as object nulls as required by FormUrlSerializer functions)
                string data = FormUrlSerializer.Encode("userid", userId) + "&" +
                               FormUrlSerializer.Encode("password", password);
                // Http MakeAPIRequest returns a ServerResponse class if the HTTP status code is a 200 (Typed Class)
                // if a HTTP status code is a 400 - then a ServiceException is thrown
                return HttpClient.MakeAPIRequest<ServerResponse>(HttpClient.HttpVerb.POST, "/account/delete", data);
            }
            catch 
            {
                // any exception disqualifies the success of the account delete
                return null;
            }
        }

        /// <summary>
        /// Sends lookupuserid, field and value as GET data, and expects a Library in reply. Any
        /// failure returns null.
        /// </summary>
        public static Library UpdateAccount(string userId, string libraryName, string field, string value)
        {
            try
            {
                // convert the parameters to a web POST formatted string
                // (some are passed as object nulls as required by FormUrlSerializer functions)
                string data = FormUrlSerializer.Encode("lookupuserid", userId) + "&" +
                                FormUrlSerializer.Encode("field", field) + "&" +
                                FormUrlSerializer.Encode("value", value);
                // Http MakeAPIRequest returns a Library class if the HTTP status code is a 200 (Typed Class)
                // if a HTTP status code is a 400 - then a ServiceException is thrown
                return HttpClient.MakeAPIRequest<Library>(HttpClient.HttpVerb.GET, "/admin/account/update", data);
            }
            catch
            {
                // any exception disqualifies the success of the account update
                return null;
            }
        }


        /// <summary>
        /// Clear the server cache
        /// </summary>
        /// /// <param name="message">out parameter returning the result text</param>
        /// <returns>an ServerResponse class with server supplied metadata (success)</returns>
        public static ServerResponse ClearCache(out string message)
        {
            // An out parameter must be assigned on every path, so it is set before the try. It
            // stays null whenever null is returned.
            message = null;
            try
            {
                // This call sends no request data.
                String data = null;
                // Http MakeAPIRequest returns a ServerResponse class if the HTTP status code is a 200 (Typed Class)
                // if a HTTP status code is a 400 - then a ServiceException is thrown
                var response = HttpClient.MakeAPIRequest<ServerResponse>(HttpClient.HttpVerb.GET, "/admin/cacheclear", data);
                // An exception raised here, including one from reading the response, lands in the
                // catch, which returns null and leaves message null.
                message = response.message;
                return response;
            }
            catch
            {
                // any exception disqualifies the success of the cache clear
                return null;
            }
        }

        /// <summary>
        /// The recipient address is sent under the to key. Any failure returns null.
        /// </summary>
        public static ServerResponse SendTestEMail(string userId)
        {
            try
            {
                // convert the parameters to a web POST formatted string
                // (some are passed as object nulls as required by FormUrlSerializer functions)
                string data = FormUrlSerializer.Encode("to", userId);
                // Http MakeAPIRequest returns a ServerResponse class if the HTTP status code is a 200 (Typed Class)
                // if a HTTP status code is a 400 - then a ServiceException is thrown
                return HttpClient.MakeAPIRequest<ServerResponse>(HttpClient.HttpVerb.GET, "/admin/email", data);
            }
            catch 
            {
                // any exception disqualifies the success of the test e-mail
                return null;
            }
        }
    }
}
