/*
 * Static string keys naming the title, album and artist view modes.
 */
namespace Framework.Config
{
    public struct ViewMode
    {
        public static string Title = "title"; 
        public static string Album = "album";
        public static string Artist = "artist";
    }
}
