/*
 * Returns the name at the enum's numeric value; value 0 gives a single space.
 */
namespace BL
{
    public static class ItemTypeExt
    {

        public static string ItemTypeName(this Utility.ItemType value)
        {
            string[] typeName = { " ", "マニー", "ルビー", "アイテム", "レポート", "シナリオ", "メダル", "イベントポイント" };
            return typeName[(int)value];
        }
    }
}
