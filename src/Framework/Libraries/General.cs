using Framework.Service;
using Framework.Models;
using Framework.Utility;
using Framework.Exceptions;

namespace Framework.Libraries
{
    public static class General
    {
        /// <summary>
        /// Retrieve the server and application version information
        /// </summary>
        /// /// <param name="appId">the clientApp id of the client application</param>
        /// <returns>an ApplicationVersion class with server supplied metadata (success)</returns>
        public static ApplicationVersion GetApplicationVersion(string appId = null)
        {
            // appId defaults to null and is still sent under the appid key. Any exception,
            // including a 400 reply, returns null.
            try
            {
                // convert the parameters to a web POST formatted string
                // (some are passed as object nulls as required by FormUrlSerializer functions)
                string data = FormUrlSerializer.Encode("appid", appId);
                // Http MakeAPIRequest returns a server app version if the HTTP status code is a 200 (Typed Class)
                // if a HTTP status code is a 400 - then a ServiceException is thrown
                return HttpClient.MakeAPIRequest<ApplicationVersion>(HttpClient.HttpVerb.POST, "/general/version", data);
            }
            catch
            {
                // any exception disqualifies the success of a query
                return null;
            }
        }
    }
}
