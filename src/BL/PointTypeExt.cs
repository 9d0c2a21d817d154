/*
 * Turns a PointType into its short label by indexing a fixed string array with the enum's integer
 * value.
 */
namespace BL
{
    public static class PointTypeExt {

        static readonly string[] arr = new[] {
            "AP",
            "BP"
};
        /// <summary>
        /// ポイント種別を文字列化
        /// </summary>
        public static string ObtainStatus(this PointType value)
        {
            return arr[(int)value];
        }
    }
}
