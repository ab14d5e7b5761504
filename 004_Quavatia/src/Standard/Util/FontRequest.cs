/*
 * Names a font and the embedded resources holding its regular, bold and italic faces.
 */
namespace Quavatia.Util
{
    public class FontRequest
    {
        public string FontName { get; set; }
        public string RegularResourceName { get; set; }
        public string BoldResourceName { get; set; }
        public string ItalicResourceName { get; set; }
    }
}
