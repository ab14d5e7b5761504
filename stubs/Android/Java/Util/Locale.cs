// Stand-in for Mono.Android's Java.Util.Locale: the phone's locale, taken from the process's culture and written as Java
// writes it ("en_US"); with no culture set the phone is in English (US).
using System.Globalization;

namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object
    {
        private readonly string name;

        private Locale(string name)
        {
            this.name = name;
        }

        public static Locale Default
        {
            get
            {
                var culture = CultureInfo.CurrentCulture.Name;
                // A culture with a script, such as zh-Hans-CN, gives zh_Hans_CN here, where Java
                // writes zh_CN_#Hans.
                return new Locale(string.IsNullOrEmpty(culture) ? "en_US" : culture.Replace('-', '_'));
            }
        }

        public override string ToString() => name;
    }
}
