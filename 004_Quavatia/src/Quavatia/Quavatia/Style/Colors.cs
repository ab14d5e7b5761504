/*
 * Defines the app's palette as hex colors mapped onto role-named properties such as Accent, Text,
 * Error and Border, which the style classes read. The role properties are get-only initializers,
 * so each one is computed once when the class is first used. The raw shades are expression-bodied,
 * so they parse their hex string again on every access.
 */
using Xamarin.Forms;

namespace Quavatia.Styles
{
    public static class Colors
    {   
        //Colors (25/01/23)
        static Color AlraniaBlueVeryLight => Color.FromHex("#e6f3ff");
        static Color AlraniaBlueLight => Color.FromHex("#4da9ff");
        static Color AlraniaBlueDark => Color.FromHex("#004280");
        static Color AlraniaBlueVeryDark => Color.FromHex("#001a33");
        public static Color AlraniaGrayVeryLight => Color.FromHex("#f2f2f2");
        public static Color AlraniaGrayLight => Color.FromHex("#d9d8d9");
        public static Color AlraniaGray => Color.FromHex("#989799");
        public static Color AlraniaRedVeryLight => Color.FromHex("#f9cfcf");
        public static Color AlraniaRedLight => Color.FromHex("#F99D9D");
        public static Color AlraniaRedDark => Color.FromHex("#FF4545");
        public static Color AlraniaRedVeryDark => Color.FromHex("#B23131");


        /// <summary>
        /// Thirteen series colors, built once and shared by every caller; code that picks a color
        /// by series number must keep the index below the array length or wrap it.
        /// </summary>
        public static Color[] GraphColorSet { get; } = new Color[]
        {
            Color.FromHex("#e3648c"),
            Color.FromHex("#327bcf"),
            Color.FromHex("#f6b781"),
            Color.FromHex("#00bbac"),
            Color.FromHex("#e87953"),
            Color.FromHex("#77b4eb"),
            Color.FromHex("#7d83e5"),
            Color.FromHex("#db88ba"),
            Color.FromHex("#6eae46"),
            Color.FromHex("#bcb83c"),
            Color.FromHex("#FFD24D"),
            Color.FromHex("#FF9F1A"),
            Color.FromHex("#004280")
        };

        //Quavatia Colors
        public static Color None { get; } = Color.Transparent;
        /// <summary>
        /// These initializers read the expression-bodied shades once, so each role keeps the value
        /// parsed at type initialization.
        /// </summary>
        public static Color SubtleAccent { get; } = AlraniaBlueVeryLight;
        public static Color Accent { get; } = AlraniaBlueLight;
        /// <summary>
        /// Selection and Accent use the same shade, so a selected element and an accent fill look
        /// the same.
        /// </summary>
        public static Color Selection { get; } = AlraniaBlueLight;
        public static Color Disabled { get; } = AlraniaGrayLight;
        
        /// <summary>
        /// Warning and Error are both Color.Red, so the two states cannot be told apart by color
        /// alone.
        /// </summary>
        public static Color Warning { get; } = Color.Red;
        public static Color Error { get; } = Color.Red;
        public static Color Success { get; } = Color.Green;
        public static Color Info { get; } = AlraniaBlueDark;
        public static Color Text { get; } = AlraniaBlueVeryDark;
        public static Color BlueButtonText { get; } = AlraniaBlueDark;
        public static Color RedButtonText { get; } = AlraniaRedDark;
        
        /// <summary>
        /// Border, Text and BlueCurtain all use the darkest blue.
        /// </summary>
        public static Color Border { get; } = AlraniaBlueVeryDark;
        public static Color BackgroundLight { get; } = Color.White;
        public static Color BlueCurtain { get; } = AlraniaBlueVeryDark;

    }
}
