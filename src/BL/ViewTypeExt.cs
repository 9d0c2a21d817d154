/*
 * Returns a view's label by indexing a three-entry array with the enum's integer value.
 */
namespace BL
{
    public static class ViewTypeExt
    {
        public static string ObtainStatus(this ViewType value)
        {
            string[] str = { "ステージ一覧", "ポイント報酬", "ランキング報酬" };
            return str[(int)value];
        }
    }
}
