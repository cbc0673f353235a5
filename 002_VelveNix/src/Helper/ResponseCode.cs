/*
 * Groups fixed response codes and error texts as static read-only strings; the codes are numeric
 * text, for example Success is "0" and NoResponse is "-999".
 */
namespace VelveNix.Helper
{
    public class ResponseCode
    {
        public static readonly string NoResponse = "-999";

        public static readonly string Success = "0";

        public static readonly string NoRearchResult = "122";

        public static readonly string IllegalKeyWord = "121";

        public static readonly string RequestError = "Request Error!";

        public static readonly string RequestAlbumDataError = "Request Ablum Data Error!";

        public static readonly string RequestCategoryDataError = "Request Category Data Error!";
    }
}
