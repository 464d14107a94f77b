using System;
using System.Linq;
using Framework.Service;
using Framework.Models;
using Framework.Utility;
using Framework.Exceptions;

namespace Framework.Libraries
{
    /// <summary>
    /// static library of server music object calls to the server
    /// </summary>
    public static class Music
    {
        /// <summary>
        /// upload a copy of the client library to the server for backup
        /// </summary>
        /// /// <param name="userId">the client userId (email address)n</param>
        /// /// <param name="token">the users session token</param>
        /// /// <param name="deviceId">the guid/clsid of the device uploading the library</param>
        /// /// <param name="version">the version of the library uploaded</param>
        /// /// <param name="library">the new library associated with that version</param>
        /// <returns>an LibraryInfo class with server supplied metadata (success)</returns>
        public static LibraryInfo UploadLibrary(string userId, string token, string deviceId, string libraryName, int version, Library library)
        {
            // Failures are not swallowed here, unlike the query methods below. The bare throw
            // passes on unchanged, with its stack, both the ServiceException from a 400 and any
            // other exception, so the caller can inspect it.
            try
            {
                // convert the parameters to a web POST formatted string
                // (some are passed as object nulls as required by FormUrlSerializer functions)
                string data = FormUrlSerializer.Encode("userid", userId) + "&" +
                                FormUrlSerializer.Encode("token", token) + "&" +
                                FormUrlSerializer.Encode("deviceid", deviceId) + "&" +
                                FormUrlSerializer.Encode("name", libraryName) + "&" +
                                FormUrlSerializer.Encode("version", version) + "&" +
                                FormUrlSerializer.Encode("library", HttpClient.SerializeToJsonObject(library));
                // Http MakeAPIRequest returns a LibraryInfo class if the HTTP status code is a 200 (Typed Class)
                // if a HTTP status code is a 400 - then a ServiceException is thrown
                return HttpClient.MakeAPIRequest<LibraryInfo>(HttpClient.HttpVerb.POST, "/music/upload", data);
            }
            catch
            {
                // let this one error... the upload caller will examine the exception
                throw;
            }
        }

        /// <summary>
        /// retrieve metadata about the user's library from the service
        /// </summary>
        /// /// <param name="userId">the client userId (email address)</param>
        /// /// <param name="token">the users session token</param>
        /// /// <param name="deviceId">the guid/clsid of the device uploading the library</param>
        /// <returns>an LibraryInfo class with library id/checksum/version (success)</returns>
        public static LibraryInfo GetLibraryInfo(string userId, string token, string deviceId, string libraryName)
        {
            // Any exception becomes null, whether it is a 400 or a failed connection. A caller
            // therefore cannot tell an unknown library from an unreachable service, and null means
            // only that no answer was had.
            try
            {
                // convert the parameters to a web POST formatted string
                // (some are passed as object nulls as required by FormUrlSerializer functions)
                string data = FormUrlSerializer.Encode("userid", userId) + "&" +
                                FormUrlSerializer.Encode("token", token) + "&" +
                                FormUrlSerializer.Encode("deviceid", deviceId) + "&" +
                                FormUrlSerializer.Encode("name", libraryName);
                // Http MakeAPIRequest returns a LibraryInfo class if the HTTP status code is a 200 (Typed Class)
                // if a HTTP status code is a 400 - then a ServiceException is thrown
                return HttpClient.MakeAPIRequest<LibraryInfo>(HttpClient.HttpVerb.POST, "/music/details", data);
            }
            catch
            {
                // any exception disqualifies the success of the query
                return null;
            }
        }

        /// <summary>
        /// Retrieves a stored library by name. timeStamp and version may be null and are still sent
        /// as fields. DownloadPlaylistLibrary posts the same fields to the same /music/download
        /// path; only the type the reply is read into differs.
        /// </summary>
        public static Library DownloadLibrary(string userId, string token, string deviceId, string libraryName,  long? timeStamp, int? version)
        {
            try
            {
                // convert the parameters to a web POST formatted string
                // (some are passed as object nulls as required by FormUrlSerializer functions)
                string data = FormUrlSerializer.Encode("userid", userId) + "&" +
                                FormUrlSerializer.Encode("token", token) + "&" +
                                FormUrlSerializer.Encode("deviceid", deviceId) + "&" +
                                FormUrlSerializer.Encode("name", libraryName) + "&" +
                                FormUrlSerializer.Encode("timestamp", timeStamp) + "&" +
                                FormUrlSerializer.Encode("version", version);
                // Http MakeAPIRequest returns a Library class if the HTTP status code is a 200 (Typed Class)
                // if a HTTP status code is a 400 - then a ServiceException is thrown
                return HttpClient.MakeAPIRequest<Library>(HttpClient.HttpVerb.POST, "/music/download", data);
            }
            catch 
            {
                // Any failure, a 400 included, ends here as null; the cause is not kept.
                return null; 
            }
        }

        /// <summary>
        /// delete library for user
        /// </summary>
        /// /// <param name="userId">the client userId (email address)</param>
        /// /// <param name="token">the users session token</param>
        /// /// <param name="deviceId">the guid/clsid of the device uploading the library</param>
        public static LibraryInfo DeleteLibrary(string userId, string token, string deviceId, string libraryName)
        {

            // Null means the delete was not confirmed, for whatever reason. On success the reply
            // is read as a LibraryInfo.
            try
            {
                // convert the parameters to a web POST formatted string
                // (some are passed as object nulls as required by FormUrlSerializer functions)
                string data = FormUrlSerializer.Encode("userid", userId) + "&" +
                                FormUrlSerializer.Encode("token", token) + "&" +
                                FormUrlSerializer.Encode("deviceid", deviceId) + "&" +
                                FormUrlSerializer.Encode("name", libraryName);
                // Http MakeAPIRequest returns a LibraryInfo class if the HTTP status code is a 200 (Typed Class)
                // if a HTTP status code is a 400 - then a ServiceException is thrown
                return HttpClient.MakeAPIRequest<LibraryInfo>(HttpClient.HttpVerb.POST, "/music/delete", data);
            }
            catch 
            {
                // any exception disqualifies the success of the delete
                return null;
            }
        }

        /// <summary>
        /// retrieve the users playlist library from the server
        /// </summary>
        public static PlaylistLibrary DownloadPlaylistLibrary(string userId, string token, string deviceId, string libraryName, long? timeStamp, int? version)
        {
            // The fields and path are those of DownloadLibrary, and only the PlaylistLibrary type
            // given to MakeAPIRequest differs. So libraryName, timeStamp and version alone decide
            // what the service sends back.
            try
            {
                // convert the parameters to a web POST formatted string
                // (some are passed as object nulls as required by FormUrlSerializer functions)
                string data = FormUrlSerializer.Encode("userid", userId) + "&" +
                                FormUrlSerializer.Encode("token", token) + "&" +
                                FormUrlSerializer.Encode("deviceid", deviceId) + "&" +
                                FormUrlSerializer.Encode("name", libraryName) + "&" +
                                FormUrlSerializer.Encode("timestamp", timeStamp) + "&" +
                                FormUrlSerializer.Encode("version", version);
                // Http MakeAPIRequest returns a PlaylistLibrary class if the HTTP status code is a 200 (Typed Class)
                // if a HTTP status code is a 400 - then a ServiceException is thrown
                return HttpClient.MakeAPIRequest<PlaylistLibrary>(HttpClient.HttpVerb.POST, "/music/download", data);
            }
            catch 
            {
                return null;
            }
        }

        /// <summary>
        /// Sends the same path and fields as UploadLibrary, and only the serialized object differs.
        /// Nothing in the request marks it as a playlist library.
        /// </summary>
        public static LibraryInfo UploadPlaylistLibrary(string userId, string token, string deviceId, string libraryName, int version, PlaylistLibrary library)
        {
            // As in UploadLibrary, exceptions are rethrown rather than turned into null.
            try
            {
                // convert the parameters to a web POST formatted string
                // (some are passed as object nulls as required by FormUrlSerializer functions)
                string data = FormUrlSerializer.Encode("userid", userId) + "&" +
                                FormUrlSerializer.Encode("token", token) + "&" +
                                FormUrlSerializer.Encode("deviceid", deviceId) + "&" +
                                FormUrlSerializer.Encode("name", libraryName) + "&" +
                                FormUrlSerializer.Encode("version", version) + "&" +
                                FormUrlSerializer.Encode("library", HttpClient.SerializeToJsonObject(library));
                // Http MakeAPIRequest returns a LibraryInfo class if the HTTP status code is a 200 (Typed Class)
                // if a HTTP status code is a 400 - then a ServiceException is thrown
                return HttpClient.MakeAPIRequest<LibraryInfo>(HttpClient.HttpVerb.POST, "/music/upload", data);
            }
            catch
            {
                // let this one error... the upload caller will examine the exception
                throw;
            }
        }

        /// <summary>
        /// upload a copy of the a piece of external media to the server for buferring
        /// </summary>
        /// /// <param name="userId">the client userId (email address)n</param>
        /// /// <param name="token">the users session token</param>
        /// /// <param name="deviceId">the guid/clsid of the device uploading the library</param>
        /// /// <param name="filename">the local file name within the file system (no path is uploaded)</param>
        /// /// <param name="data">the content as a byte stream</param>
        /// <returns>an ImageUploadResult class with server supplied metadata (success)</returns>
        public static ImageUploadResult UploadMedia(string userId, string token, string deviceId, String filename, byte[] data)
        {
            // The bytes are handed to MakeAPIRequestWithImage apart from formData and are not
            // form-encoded here. filename is encoded exactly as given. Any failure returns null.
            try
            {
                // convert the parameters to a web POST formatted string
                // (some are passed as object nulls as required by FormUrlSerializer functions)
                string formData = FormUrlSerializer.Encode("userid", userId) + "&" +
                                FormUrlSerializer.Encode("token", token) + "&" +
                                FormUrlSerializer.Encode("deviceid", deviceId) + "&" +
                                FormUrlSerializer.Encode("filename", filename);
                // Http MakeAPIRequest returns a ImageUploadResult class if the HTTP status code is a 200 (Typed Class)
                // if a HTTP status code is a 400 - then a ServiceException is thrown
                return HttpClient.MakeAPIRequestWithImage<ImageUploadResult>("/music/uploadmedia", data, formData);
            }
            catch
            {
                // any exception disqualifies the success of the upload
                return null;
            }
        }
    }
}
