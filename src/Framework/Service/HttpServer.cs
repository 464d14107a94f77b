/*
 * Runs one HttpListener on this machine's IPv4 address at the port from Network, and passes each
 * incoming request to a caller-supplied callback as a RequestEvent. StartServer starts a
 * background task that binds the listener, then accepts requests one at a time until StopServer
 * sets the stop flag and closes the listener. If the first Start fails, the task asks for a URL
 * reservation through netsh and tries again. The callback gets the request context as Sender and
 * must pass it back to Respond to send a reply. The listener, the callback and the stop flag are
 * static, so every caller shares one server.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading.Tasks;
using Framework.Exceptions;
using Framework.Utility;
using Newtonsoft.Json;

namespace Framework.Service {
    public static class HttpServer {
        private static Action<HttpEvent> callback;
        static  HttpListener listener = new HttpListener();
        private static bool stopServer { get; set; }

        /// <summary>
        /// These checks run before any thread starts, and each throws an HttpListenerException with
        /// a code from 1001 to 1003.
        /// </summary>
        public static void StartServer(Action<HttpEvent> userCallback) {
            if (!HttpListener.IsSupported)
                throw new HttpListenerException(1001, "This version of the Windows OS is not supported for file transfers");
            if (userCallback == null)
                throw new HttpListenerException(1002, "Internal error. Invalid callback supplied");
            if (String.IsNullOrEmpty(Network.GetLocalIPAddress()))
                throw new HttpListenerException(1003, "Unable to acquire local IP address. Cannot start server");

            // Cleared here so a server stopped earlier can be started again.
            stopServer = false;
            var listening = new TaskCompletionSource<bool>();
            var server = Task.Factory.StartNew(() => {
                                          string address = Network.GetNetworkUrl() + "/";
                                          
                                          try {
                                                    // Adding a prefix fails on a listener that can no
                                                    // longer be used, for example one closed by
                                                    // StopServer; a fresh listener then takes the
                                                    // prefix.
                                                    listener.Prefixes.Add(address);
                                          } catch {
                                                    listener = new HttpListener();
                                                    listener.Prefixes.Add(   address );
                                          }
                                          try {
                                                    // If Start fails, the URL is reserved with elevated
                                                    // rights and a new listener is started. A second
                                                    // failure faults the task, and StartServer rethrows
                                                    // it.
                                                    listener.Start();
                                          } catch {
                                                    RaiseSecurityPriviledges(address);
                                                    listener = new HttpListener();
                                                    listener.Prefixes.Add(address);
                                                    listener.Start();
                                          }
                                          Log.Debug("server is listening");
                                          // The callback is stored before the start is signaled,
                                          // so the first request already finds it.
                                          callback = userCallback;
                                          listening.SetResult(true);

                                          // Only one context is requested at a time. The loop
                                          // checks the stop flag again after each request
                                          // completes, or after stopping the listener completes
                                          // the pending operation.
                                          while ( !stopServer ) {
                                                    IAsyncResult result = listener.BeginGetContext(   ListenerCallback, listener   );
                                                    // Wait for the async operation to complete its work before looping.
                                                    result.AsyncWaitHandle.WaitOne();
                                          }
                                      });
            // the caller learns whether the server listens: a failed start throws here
            Task.WaitAny(server, listening.Task);
            if (server.IsFaulted)
                throw server.Exception.InnerException;
		}


	    /// <summary>
	    /// A second call does nothing. Stopping the listener ends the pending BeginGetContext,
	    /// which lets the loop in StartServer exit; errors from Stop or Close are ignored.
	    /// </summary>
	    public static void StopServer() {
	        if ( !stopServer ) {
	            stopServer = true;
                try {
                    listener.Stop();
                    listener.Close();
                } catch {} 
	        }
	    }

	    /// <summary>
	    /// Runs on a thread-pool thread for each completed accept. A completion caused by
	    /// StopServer returns early, before EndGetContext is called on the stopped listener.
	    /// </summary>
	    static void ListenerCallback(IAsyncResult result) {	        
	        var listener = (HttpListener)result.AsyncState;
	        if ( stopServer || !listener.IsListening )
	            return;
            // Call EndGetContext to complete the asynchronous operation.
	        var context = listener.EndGetContext(result);
	        var request = context.Request;
	        request.RemoteEndPoint.ToString();
	        // RawUrl "/song/42" splits into "", "song", "42", which gives Url "song" and Id "42";
	        // "/song" gives Id null.
	        var segments = context.Request.RawUrl.Split('/');
	        var id = segments.Length > 2 ? segments[2] : null;
	        callback( new RequestEvent {Sender = context, Url = segments[1], Id = id} );
	    }

		/// <summary>
		/// Picks the body from format and data type. Json is serialized with the shared JSON
		/// settings into UTF-8, a byte array goes out as it is, and any other object is written
		/// with BinaryFormatter. Closing the output stream completes the response, so each request
		/// gets one Respond call.
		/// </summary>
		public static void Respond(object sender, object data, string contentType = "image/gif", HttpClient.HttpFormat format = HttpClient.HttpFormat.None) {
			var response = ((HttpListenerContext)sender).Response;
			byte[] buffer;
			if(format==HttpClient.HttpFormat.Json) {
				buffer = Encoding.UTF8.GetBytes(HttpClient.SerializeToJsonObject(data));
			} else if(data.GetType()!=typeof(byte[])) { 
				var formatter = new BinaryFormatter();
				var stream = new MemoryStream();

				formatter.Serialize(stream,data);
				buffer = stream.ToArray();
			} else  {
				buffer = (byte[])data;
			}
			response.ContentType = contentType;
			response.ContentLength64 = buffer.LongLength;
			response.OutputStream.Write(buffer, 0, buffer.Length);
			response.OutputStream.Flush();
			response.OutputStream.Close();
		}


		static void RaiseSecurityPriviledges(string address) {
			string args = string.Format(@"http add urlacl url={0} user=""{1}\{2}""", address, Environment.UserDomainName, Environment.UserName);
			var psi = new System.Diagnostics.ProcessStartInfo("netsh", args);
			psi.Verb = "runas";
			psi.CreateNoWindow = true;
			psi.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
			psi.UseShellExecute = true;
			System.Diagnostics.Process.Start(psi).WaitForExit();
		}

	

	}
}
