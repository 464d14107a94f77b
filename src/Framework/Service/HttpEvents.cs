/*
 * Payload types for the HttpEvent callbacks: an error message, the finished download bytes,
 * download progress, and whether a pinged device answered.
 */
namespace Framework.Service {
	public class ErrorEvent : HttpEvent {
		public string error { get; set; }
	}

	public class StreamingDoneEvent : HttpEvent {
		public byte[] media { get; set; }
	}

	public class StreamingProgressEvent : HttpEvent {
		public int progressPercent { get; set; }
		public long bytesReceived { get; set; }
	}

	public class PingEvent : HttpEvent {
		public object obj { get; set; }
		public string id { get; set; }
		public bool found { get; set; }
	}
}
