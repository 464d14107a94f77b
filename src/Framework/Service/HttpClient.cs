/*
 * Static HTTP helpers for two kinds of endpoint: devices reached by a base URL plus path, and a
 * web API whose base URL comes from the MEDIACENTER_API_URL environment variable, a built-in
 * development address, or a built-in production address once ConnectToProductionServer(true) has
 * been called. Device calls share one static client that each call replaces. Byte downloads either
 * block or report progress, completion and errors through the caller's callback, and the last
 * payload is kept in remoteSong. API calls go through SendRequest, which writes the body and reads
 * the reply as a string or as JSON deserialized into T. The request methods convert failures the
 * same way: a server error body becomes a ServiceException, an unreachable host is tagged "x400",
 * and anything else is wrapped as an undetermined fatal error.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using Framework.Exceptions;
using Framework.Utility;
using Newtonsoft.Json;

namespace Framework.Service {
	public class HttpClient {
        /// <summary>
        /// SendRequest sends method.ToString() as the HTTP method, so each member name must stay a
        /// valid upper-case verb.
        /// </summary>
        public enum HttpVerb {
            DELETE,
            GET,
            POST,
            PUT
        }

        /// <summary>
        /// SendRequest acts on Json and FormEncoded, and any other value writes the body as given;
        /// HttpServer.Respond acts only on Json.
        /// </summary>
        public enum HttpFormat {
            None,
            Json,
            Xml,
            Text,
            Application,
            FormEncoded,
        }

        /// <summary>
        /// Shared by the device methods. MakeDeviceRequest checks IsBusy on the current instance
        /// before replacing it, and both device methods put a fresh instance here on each call.
        /// </summary>
        static MyWebClient webClient = new MyWebClient();

        static Action<HttpEvent> callback;
        static bool production { get; set; }

        public static void ConnectToProductionServer(bool? Production)
        {
            // A null argument counts as false, so API calls keep using the environment or
            // development base URL.
            production = Production ?? false;
        }

        /// <summary>
        /// Holds the last byte payload from a device download. The blocking path and a successful
        /// completion set it; cancellation or a failed read of the result clears it to null.
        /// </summary>
        public static byte[] remoteSong { get; set; }

        /// <summary>
        /// Starts an asynchronous GET of deviceUrl+serviceUrl and returns at once with whatever
        /// remoteSong holds, cast to T. The answer arrives later as a PingEvent carrying obj and
        /// deviceID: a non-empty body gives found=true, an empty body raises no event, and a failed
        /// download makes e.Result throw, which the handler turns into found=false.
        /// </summary>
        public static T MakeDevicePingAsync<T>(string deviceUrl, string serviceUrl, string deviceID, object obj, Action<HttpEvent> userCallback = null) {
			try {
				string serviceSource = deviceUrl + serviceUrl;
			    callback = userCallback;
			    webClient = new MyWebClient();
                webClient.DownloadDataCompleted +=
                    ((sender, e) => {
                        try {
                            if (e.Result.Length > 0)                                                            
                               userCallback(new PingEvent() {obj = obj, id = deviceID, found = true});                                                               
                        }
                        catch (Exception) {
                            if (userCallback != null)                            
                                    userCallback(new PingEvent() {obj = obj, id = deviceID, found = false});
                        }
                    });

                // An ill-formed address makes new Uri throw here, and the general catch wraps it;
                // failures during the download itself reach only the completion handler.
                webClient.DownloadDataAsync(new Uri(serviceSource));
                return (T) (object) remoteSong;
			} catch (WebException e) {
				string message = e.Message;
				var response = ReadResponse(e.Response);
				if (response != null) {
					var error = DeserializeJsonObject<Exceptions.ServiceException.ErrorResponse>(response);
					if (error == null)
						throw new ServiceException(response);
					throw new ServiceException(error);
				}
				// Without a body, the lowercased message is checked for DNS or connection
				// failures, which get the "x400" tag.
				string httpError = null;
				if (e.Message.ToLower().Contains("could not be resolved") || e.Message.ToLower().Contains("unable to connect"))
					httpError = "x400";
				throw new ServiceException(e, httpError, message ?? "undertermined error", null, null);
			} catch (Exception e) {
				throw new ServiceException(e, "undetermined fatal error", e.Message, null, null);
			}
		}


        /// <summary>
        /// Fetches deviceUrl+serviceUrl and shapes the result by T. A byte[] downloads the whole
        /// body, blocking without a callback and asynchronously with one; string returns the text;
        /// Bitmap decodes an image; any other type is deserialized from JSON. If the shared client
        /// is still busy with an earlier asynchronous download, the call returns default(T) without
        /// sending a request.
        /// </summary>
        public static T MakeDeviceRequest<T>(string deviceUrl, string serviceUrl, Action<HttpEvent> userCallback = null) {
			try {
				if (webClient.IsBusy)
                    return default(T);

				string serviceSource = deviceUrl + serviceUrl;
				callback = userCallback;
                webClient = new MyWebClient();
                // The asynchronous branch returns remoteSong at once, so the caller gets the
                // previous download's bytes or null; the new bytes arrive through
                // StreamingDoneEvent.
                if (typeof(T) == typeof(byte[])) {
                
						if (userCallback == null) {
							remoteSong = webClient.DownloadData(serviceSource);
							return (T) (object) remoteSong;
						}
                        webClient.DownloadProgressChanged += ((sender, e) => {
							                                  // Gives the percent of the announced length,
							                                  // truncated to int: 512 of 2048 bytes gives 25.
							                                  double progressPercent = double.Parse(e.BytesReceived.ToString()) / double.Parse(e.TotalBytesToReceive.ToString()) * 100;
							                                  userCallback(new StreamingProgressEvent {bytesReceived = e.BytesReceived, progressPercent = (int)progressPercent});
						                                  });
                       
                        webClient.DownloadDataCompleted += ((sender, e) => {
                                                            // Runs on both success and cancellation. It sets
                                                            // ProgressPercent to 100 before checking which one
                                                            // happened, then disposes the client that made this
                                                            // download.
                                                            ProgressPercent = 100;
							                                if (e.Cancelled) {
                                                                remoteSong = null;
								                                userCallback(new ErrorEvent{error = "Error on remote device download - " + e.Error.Message});
							                                } else {
							                                    try {
							                                        remoteSong = e.Result;
							                                        userCallback(new StreamingDoneEvent {media = e.Result});
							                                    }  catch (Exception exe)
							                                    {
							                                        remoteSong = null;
							                                        userCallback(new ErrorEvent { error = "Error on remote device download - " + exe.Message });
							                                    }
							                                }
                                                            webClient.Dispose();	
                        });
						webClient.DownloadDataAsync(new Uri(serviceSource));
						return (T) (object) remoteSong;
					}
                // Types other than byte[] open a blocking stream on the new client. The stream and
                // the reader are both closed when the method returns.
                using (var stream = webClient.OpenRead(serviceSource)) {
                    using (var sr = new StreamReader(stream)) {
                        if (typeof(T) == typeof (string))
                        {
                            return (T) (object) sr.ReadToEnd();
                        }

                        if(typeof(Bitmap)==typeof(T)) {
                            // the bitmap reads its stream for as long as it lives: it gets a copy that stays open
                            var memory = new MemoryStream();
                            // The copy comes from the raw stream. The reader has not read anything
                            // in this branch, so none of the image bytes are held back in its
                            // buffer.
                            stream.CopyTo(memory);
                            memory.Position = 0;
                            return (T) (object) new Bitmap(memory);
                        }

                        // Read the JSON response (it is usually in a WebException when an error occurs).
                       
                        var response = sr.ReadToEnd();
                        // The shared settings ignore unknown properties, so a reply with extra
                        // fields still maps onto T.
                        var obj = DeserializeJsonObject<T>(response);
                        return obj;
                    }
                }
            } catch (WebException e) {
                string message = e.Message;
				var response = ReadResponse(e.Response);
				if (response != null) {
					var error = DeserializeJsonObject<Exceptions.ServiceException.ErrorResponse>(response);
					if (error == null)
						throw new ServiceException(response);
					throw new ServiceException(error);
				}
				string httpError = null;
				if (e.Message.ToLower().Contains("could not be resolved") || e.Message.ToLower().Contains("unable to connect"))
					httpError = "x400";
				throw new ServiceException(e, httpError, message ?? "undertermined error", null, null);
			} catch (Exception e) {
				throw new ServiceException(e, "undetermined fatal error", e.Message, null, null);
			}
		}



	    public static long BytesReceived { get; set; }

	    public static int ProgressPercent { get; set; }

        /// <summary>
        /// The path gets a slash at both ends, so "songs/list" becomes "/songs/list/" after the
        /// base URL. When the production flag is set, the production base URL wins even if
        /// MEDIACENTER_API_URL is defined.
        /// </summary>
        public static T MakeAPIRequest<T>(HttpVerb method, string serviceUrl, string postData, HttpFormat format = HttpFormat.None) {
			string requestApiUrl = (Environment.GetEnvironmentVariable("MEDIACENTER_API_URL") ?? "http://dev.nortatia.com/api") + FormatRequestUrlWithSlashes(serviceUrl);
            if(production) {
				requestApiUrl = "https://www.nortatia.com/api" + FormatRequestUrlWithSlashes(serviceUrl);
			}
		
			// postData goes out with the form-encoded content type and HttpFormat.None, so
			// SendRequest writes it unchanged as the body, or uses it as the query string for GET.
			return SendRequest<T>(requestApiUrl, postData, "application/x-www-form-urlencoded;charset=UTF-8",
								  method, HttpFormat.None);
		}

        /// <summary>
        /// Unlike MakeAPIRequest, serviceUrl is not normalized and strData is attached after "?" as
        /// the query string. The body is the raw image bytes, posted as image/jpeg.
        /// </summary>
        public static T MakeAPIRequestWithImage<T>(string serviceUrl, byte[] data,string strData) {
            string  requestApiUrl = (Environment.GetEnvironmentVariable("MEDIACENTER_API_URL") ?? "http://dev.nortatia.com/api") + serviceUrl+"?" + strData;
            if (production)
            {
                requestApiUrl = "https://www.nortatia.com/api" + serviceUrl + "?" + strData;
            }
            var request = (HttpWebRequest)WebRequest.Create(requestApiUrl);
            request.Method = "POST";
            request.ContentType = "image/jpeg";
            request.ContentLength = data.Length;
            // The timeout is in milliseconds: 50 seconds for GetRequestStream and GetResponse.
            request.Timeout = 50000;
            try {
                Stream newStream = request.GetRequestStream();
                newStream.Write(data, 0, data.Length);
                newStream.Flush();
                newStream.Close();
                using (var response = (HttpWebResponse)request.GetResponse()) {
                    if (response.IsFromCache)
                        Log.Debug("response of  comes from cache !!!!!!!!!!!!!");
                    using (var reader = new StreamReader(response.GetResponseStream())) {
                        if (typeof(T) == typeof(string))
                            return (T)(object)reader.ReadToEnd();

                        // Read the JSON response (it is usually in a WebException when an error occurs).
                        var responseObject = reader.ReadToEnd();
                        // GetResponse raises error statuses such as 404 as a WebException, so this
                        // branch sees only other non-200 replies, for example 201. Their body is
                        // read as an ErrorResponse, and the status is appended to its message.
                        if (response.StatusCode != HttpStatusCode.OK) {
                            var errorObj = DeserializeJsonObject<Exceptions.ServiceException.ErrorResponse>(responseObject);
                            errorObj.message +=
                                string.Format("; Request failed. Received HTTP {0}",
                                              response.StatusCode);
                            throw new ServiceException(errorObj);
                        }

                        var obj = DeserializeJsonObject<T>(responseObject);
                        return obj;
                    }
                }
            } catch (WebException e) {
                string message = e.Message;
                var response = ReadResponse(e.Response);
                if (response != null) {
                    var error = DeserializeJsonObject<Exceptions.ServiceException.ErrorResponse>(response);
                    if (error == null)
                        throw new ServiceException(response);
                    throw new ServiceException(error);
                }
                string httpError = null;
                if (e.Message.ToLower().Contains("could not be resolved") || e.Message.ToLower().Contains("unable to connect"))
                    httpError = "x400";
                throw new ServiceException(e, httpError, message ?? "undertermined error", null, null);
            } catch (Exception e) {
                throw new ServiceException(e, "undetermined fatal error", e.Message, null, null);
            }
        }

        public static T SendRequest<T>(string URI, object contentData, string contentType, HttpVerb method, HttpFormat format = HttpFormat.None) {
			// check/fix to ensure format is full URL
			var request = (HttpWebRequest) WebRequest.Create(FormatRequestUrl(URI) + (method == HttpVerb.GET ? "?" + contentData : ""));
			request.Method = method.ToString();
			request.ContentType = contentType;
            // This is a process-wide setting. Bodies are sent without first waiting for a
            // 100-Continue reply, and it also applies to every later request in the process.
            ServicePointManager.Expect100Continue = false;
            try {
				switch (format) {
					case HttpFormat.Json:
						// goto default lets the converted payload share the write-and-read code
						// below.
						contentData = SerializeToJsonObject(contentData);
						goto default;
					case HttpFormat.FormEncoded:
						// The whole string is URL-encoded as one value, so contentData must be a
						// string here. Any "=" and "&" in a pre-built "a=1&b=2" are encoded as
						// well.
						contentData = FormUrlSerializer.Encode((string) contentData);
						goto default;
					default:
						// GET sends no body because its data is already in the URL.
						if (method != HttpVerb.GET)
						using (var sw = new StreamWriter(request.GetRequestStream())) {
							sw.Write(contentData);
							sw.Flush();
							sw.Close();
						}

                        using (var response = (HttpWebResponse)request.GetResponse()) {
                            if(response.IsFromCache)
                                Log.Debug("response of " + URI+ " comes from cache !!!!!!!!!!!!!");
							using (var reader = new StreamReader(response.GetResponseStream())) {
								if (typeof (T) == typeof (string))
									return (T) (object) reader.ReadToEnd();

								// Read the JSON response (it is usually in a WebException when an error occurs).
								var responseObject = reader.ReadToEnd();
								if (response.StatusCode!=HttpStatusCode.OK) {
									var errorObj = DeserializeJsonObject<Exceptions.ServiceException.ErrorResponse>(responseObject);
									errorObj.message += 
										string.Format("; Request failed. Received HTTP {0}",
										response.StatusCode);
									throw new ServiceException(errorObj);
								}

								var obj = DeserializeJsonObject<T>(responseObject);
								return obj;
							}
						}
				}
			} catch (WebException e) {
				string message = e.Message;
				var response = ReadResponse(e.Response);
				if (response != null) {
					var error = DeserializeJsonObject<Exceptions.ServiceException.ErrorResponse>(response);
					if (error==null)
						throw new ServiceException(response);
					throw new ServiceException(error);
				}
				string httpError = null;
				if (e.Message.ToLower().Contains("could not be resolved") || e.Message.ToLower().Contains("unable to connect"))
					httpError = "x400";
				throw new ServiceException(e, httpError, message??"undertermined error", null, null);
			} catch (Exception e) {
				throw new ServiceException(e, "undetermined fatal error", e.Message, null, null);
			}
		}

        /// <summary>
        /// Null properties are left out of the output because the shared settings ignore nulls.
        /// </summary>
        public static string SerializeToJsonObject(object data) {
            JsonSerializerSettings jsonSettings = GetJsonSettings();
            return JsonConvert.SerializeObject(data, Formatting.None, jsonSettings);
        }

        /// <summary>
        /// Malformed JSON surfaces as JsonReaderException. Calls inside the try blocks of the
        /// request methods get it wrapped by their general catch.
        /// </summary>
        public static T DeserializeJsonObject<T>(string jsonString) {
            try {
                JsonSerializerSettings jsonSettings = GetJsonSettings();
                return JsonConvert.DeserializeObject<T>(jsonString, jsonSettings);
            } catch (JsonReaderException) {
                throw;
            }
        }

        /// <summary>
        /// Builds a new settings object on each call. NullValueHandling.Ignore drops nulls when
        /// writing and leaves members untouched when a JSON value is null;
        /// MissingMemberHandling.Ignore skips JSON properties that the target type lacks.
        /// </summary>
        private static JsonSerializerSettings GetJsonSettings() {
            var returnValue = new JsonSerializerSettings {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore,
            };
            return returnValue;
        }

        private static string FormatRequestUrl(string servicePath) {
            if (servicePath!=null && !servicePath.ToLower().Contains("http://") && !servicePath.ToLower().Contains("https://"))
                servicePath = "http://" + servicePath;
            if (servicePath!=null && servicePath[servicePath.Length - 1] != '/')
                servicePath += "/";
            return servicePath;
        }

        /// <summary>
        /// Ensures a leading and a trailing slash, so "songs" becomes "/songs/"; null stays null.
        /// </summary>
        private static string FormatRequestUrlWithSlashes(string servicePath) {
            if (servicePath!=null && servicePath[0] != '/')
                servicePath = "/" + servicePath;
            if (servicePath!=null && servicePath[servicePath.Length - 1] != '/')
                servicePath += "/";
            return servicePath;
        }

        /// <summary>
        /// Returns the body text of an error response, or null when there is no response or its
        /// stream cannot be read. The stream is disposed after reading.
        /// </summary>
        private static string ReadResponse(WebResponse response) {
            if (response != null) {
                using (Stream stream = response.GetResponseStream()) {
                    if(stream!=null && stream.CanRead)
                    {
                        using (var reader = new StreamReader(stream)) {
                            return reader.ReadToEnd();
                        }
                    }
                }
            }
            return null;
        }


	}
}
