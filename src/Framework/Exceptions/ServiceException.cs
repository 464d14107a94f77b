using System;
using System.Linq;

namespace Framework.Exceptions
{
    /// <summary>
    /// extension to the base exception class to supply server (service) errors
    /// codes and block exceptions
    /// </summary>
    [Serializable]
    public class ServiceException : Exception
    {
        /// <summary>
        /// the service code or application code
        /// </summary>
        public string errCode { get; private set; }
        /// <summary>
        /// the server supplied message
        /// </summary>
        public string errMessage { get; private set; }
        /// <summary>
        /// the server supplied exception
        /// </summary>
        public string errException { get; private set; }
        /// <summary>
        /// the server supplied stack trace
        /// </summary>
        public string errTrace { get; private set; }

        /// <summary>
        /// CTOR : create a client controlled exception for catastrophic device errors
        /// these would be parse errors or other device failures
        /// </summary>
        /// <param name="message"></param>
        public ServiceException(string message)
        {
            // "x500" marks an error raised on the client device, not one reported by the service.
            // This constructor leaves LastExceptionError untouched.
            errCode = "x500"; // this is  a device error
            errMessage = message;
        }

        /// <summary>
        /// CTOR: create an exception from a JSON message from the service
        /// </summary>
        /// <param name="jsonResponse"></param>
        public ServiceException(ErrorResponse jsonResponse)
        {
            // A null reply gets the device error code and returns early. LastExceptionError keeps
            // whatever was recorded before.
            if (jsonResponse == null)
            {
                errCode = "x500"; // this is  a device error
                errMessage = "undetermined exception";
                return; // this should not happen (internal error)
            }
            // The four fields are copied directly from the reply, so any of them may be null.
            errCode = jsonResponse.msgCode;
            errMessage = jsonResponse.message;
            errException = jsonResponse.exception;
            errTrace = jsonResponse.stack;
            // save the exception for reference
            LastExceptionError.code = errCode;
            LastExceptionError.message = errMessage;
        }

        /// <summary>
        /// CTOR: create an exception from within the client device (internal critical exception)
        /// </summary>
        /// <param name="e"></param>
        public ServiceException(Exception e, string msgCode = null, string message = null, string exception = null, string stack = null)
            :base(message, e.InnerException)
        {
            // The base message is the message argument, not e.Message, and the base inner
            // exception is e.InnerException, not e itself. e must not be null. errCode stays null
            // unless msgCode is supplied.
            errCode = msgCode;
            errMessage = message;
            // Explicit arguments win over values taken from e. With no exception argument and no
            // inner exception, the text is "no inner exception".
            errException = exception ?? (e.InnerException == null ? "no inner exception" : e.InnerException.ToString());
            errTrace = stack ?? e.StackTrace ?? "no stack trace";
            // save the exception for reference
            LastExceptionError.code = errCode;
            LastExceptionError.message = errMessage;
        }

        /// <summary>
        /// show/display method for the object
        /// </summary>
        /// <returns></returns>
        override public string ToString()
        {
            // Fields are joined with ';' and null fields come out empty. For example, code "x500"
            // with message "timeout" gives "Error: x500;timeout;;".
            return "Error: " + errCode + ";" + errMessage + ";" + errException + ";" + errTrace;
        }

        /// <summary>
        /// reply structure - shared with the service
        /// defines service replies for error codes
        /// </summary>
        public class ErrorResponse
        {
            public Boolean error { get; set; }
            public string msgCode { get; set; }
            public string message { get; set; }
            public string exception { get; set; }
            public string stack { get; set; }
        }
    }
}
