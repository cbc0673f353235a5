/*
 * Plain record of a string id and four integer fields, without change notification.
 */
using VelveNix.Library;

namespace VelveNix.Model
{
    public class TombstoneModel
    {
        public string Did { get; set; }
        public int From_type { get; set; }
        public int From_sub_type { get; set; }
        public int Category_id { get; set; }
        public int ResType { get; set; }
    }
}
