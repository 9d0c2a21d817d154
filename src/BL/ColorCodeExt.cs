/*
 * Maps each ColorType to the string at its numeric value; values outside 0–2 throw.
 */
namespace BL
{
    public static  class ColorCodeExt 
    {
        public static string ObtainStatus(this ColorType value)
        {
            string[] statusName = { "efedaa", "00a38e", "f80784" };
            return statusName[(int)value];
        }
    }
}
