/*
 * Each constant is a single character that shows as the named icon only when drawn with this font.
 */
namespace eCommerce.Fonts
{
    // Glifos da fonte Solidcon.
    public static class IconFont
    {
        public const string Times = "\ue90b";
        public const string Plus = "\ue91d";
        public const string Minus = "\ue924";
        public const string HeartCircle = "\ue929";
    }
}
