/*
 * Builds URL-encoded form fields with HttpUtility.UrlEncode, which turns spaces into "+" and
 * escapes "=" and "&": Encode("name", "a b") gives "name=a+b". NoEncode leaves the value as given,
 * and a null number produces "tag=" with an empty value.
 */
using System.Web;

namespace Framework.Utility {
	public class FormUrlSerializer {
		public static string Encode(string value) {
			return HttpUtility.UrlEncode(value);
		}
		public static string Encode(string tag, string value) {
            return HttpUtility.UrlEncode(tag) + "=" + HttpUtility.UrlEncode(value);
        }

		public static string NoEncode(string tag, string value) {
			return HttpUtility.UrlEncode(tag) + "=" + value;
		}

		/// <summary>
		/// The number's text holds only digits and a possible minus sign, which encoding leaves
		/// unchanged.
		/// </summary>
		public static string Encode(string tag, int? value) {
            return HttpUtility.UrlEncode(tag) + "=" + (value == null ? null : HttpUtility.UrlEncode(((int) value).ToString()));
        }

        public static string Encode(string tag, long? value) {
            return HttpUtility.UrlEncode(tag) + "=" + (value == null ? null : HttpUtility.UrlEncode(((long) value).ToString()));
        }
    }
}
