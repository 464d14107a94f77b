/*
 * Holds the code and message that ServiceException constructors record last.
 */
namespace Framework.Exceptions
{
    public static class LastExceptionError
    {
        public static string code { get; set; }

        public static string message { get; set; }
    }
}
