/*
 * Static helpers that query a user's own device through HttpClient.MakeDeviceRequest, each passing
 * the device url and a path such as /online, /info, /image/{id} or /song/{id}. Each method logs a
 * ServiceException with its errCode and message and then rethrows it, so callers still see the
 * failure. Other exception types pass through without being logged. The media methods require a
 * progress callback and forward each HttpEvent to it unchanged.
 */
using System;
using System.Linq;
using Framework.Exceptions;
using Framework.Models;
using Framework.Utility;

namespace Framework.Service
{
    public static class RemoteDevice
    {
        /// <summary>
        /// Checks to see is the local service is online
        /// </summary>
        public static Boolean IsOnline<T>(string url, string currentUser)
        {
            try
            {
                // The type argument only chooses the probe. With byte[], /online counts as online
                // when the body is non-empty. With ServerInfo, /info counts as online only when
                // its userId matches currentUser ignoring case. Any other T returns false without
                // sending a request.
                if (typeof(T) == typeof(byte[]))
                {
                    byte[] result = HttpClient.MakeDeviceRequest<byte[]>(url, "/online", null);
                    return result != null && result.Length > 0;
                }
                else if (typeof(T) == typeof(ServerInfo))
                {
                    ServerInfo result = HttpClient.MakeDeviceRequest<ServerInfo>(url, "/info", null);
                    // ToLower follows the current culture; a null userId or currentUser throws
                    // NullReferenceException, which is not a ServiceException and so is not logged
                    // here.
                    return result.userId.ToLower() == currentUser.ToLower();
                }
                else
                {
                    return false;
                }
            }
            catch (ServiceException e)
            {
                Log.Error(string.Format("failure checking remote device status - {0}:{1}", e.errCode, e.Message));
                throw;
            }
        }

        /// <summary>
        /// Retrieves a small low res image from a user's local device
        /// </summary>
        public static T GetLoResImage<T>(string url, Action<HttpEvent> userCallback)
        {
            // This check sits outside the try, so a null callback raises an x500 ServiceException
            // that the catch below never logs.
            if (userCallback == null)
            {
                throw new ServiceException("Internal error. Invalid callback supplied");
            }
            try
            {
                // The empty path means the url is requested as given.
                return HttpClient.MakeDeviceRequest<T>(url, "", evt =>
                {
                    userCallback(evt);
                });
            }
            catch (ServiceException e)
            {
                Log.Error(string.Format("failure buffering remote media - {0}:{1}", e.errCode, e.Message));
                throw;
            }
        }

        /// <summary>
        /// Retrieves a small high res image from a user's local device
        /// </summary>
        public static T GetHiResImage<T>(string url, string id, Action<HttpEvent> userCallback)
        {
            if (userCallback == null)
            {
                throw new ServiceException("Internal error. Invalid callback supplied");
            }
            try
            {
                // For example, id 42 gives the path /image/42; /song/ ids below are built the same
                // way.
                return HttpClient.MakeDeviceRequest<T>(url, "/image/" + id, evt =>
                {
                    userCallback(evt);
                });
            }
            catch (ServiceException e)
            {
                Log.Error(string.Format("failure buffering remote media - {0}:{1}", e.errCode, e.Message));
                throw;
            }
        }

        /// <summary>
        /// Retrieves a file from a user's local device
        /// </summary>
        public static T GetMedia<T>(string url, string id, Action<HttpEvent> userCallback)
        {
            if (userCallback == null)
            {
                throw new ServiceException("Internal error. Invalid callback supplied");
            }
            try
            {
                return HttpClient.MakeDeviceRequest<T>(url, "/song/" + id, evt =>
                {
                    userCallback(evt);
                });
            }
            catch (ServiceException e)
            {
                Log.Error(string.Format("failure buffering remote media - {0}:{1}", e.errCode, e.Message));
                throw;
            }
        }

        /// <summary>
        /// remote sync version
        /// </summary>
        public static Boolean VerifySyncVersion(string url, string runningVersion)
        {
            try
            {
                ServerInfo info = HttpClient.MakeDeviceRequest<ServerInfo>(url, "/info", null);
                // Plain string equality, so versions must match exactly, case included; a null
                // syncVersion equals only a null runningVersion.
                return info.syncVersion == runningVersion;
            }
            catch (ServiceException e)
            {
                Log.Error(string.Format("failure buffering remote media - {0}:{1}", e.errCode, e.Message));
                throw;
            }
        }
    }
}
