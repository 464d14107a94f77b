/*
 * Writes debug and error messages, each tagged with its level, to standard error.
 */
using System;

namespace Framework.Utility {
	public static class Log {
		public static void Debug(string message) {
			Console.Error.WriteLine("DEBUG " + message);
		}

		public static void Error(string message) {
			Console.Error.WriteLine("ERROR " + message);
		}
	}
}
