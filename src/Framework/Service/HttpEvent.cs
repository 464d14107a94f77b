using System;

namespace Framework.Service
{
    /// <summary>
    /// class of service events (sent to progress handlers);
    /// onRequest(object, string)
    /// </summary>
    public abstract class HttpEvent
    {
      
    }

    /// <summary>
    /// Event carrying the request's sender, the requested url or data, and an identifier such as a
    /// queue name.
    /// </summary>
    public class RequestEvent : HttpEvent
    {
        /// <summary>the object instigating the request</summary>
        public object Sender { get; set; }
        /// <summary>the data or file being requested (ie. id)</summary>
        public String Url { get; set; }
        /// <summary>a unique identifier for the object (ie queueName)</summary>
        public String Id { get; set; }
    }

    /// <summary>
    /// Carries no data; its type alone signals a disconnect.
    /// </summary>
    public class DisconnectEvent : HttpEvent
    {

    }

}
