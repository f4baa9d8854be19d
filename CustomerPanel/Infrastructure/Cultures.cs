/*
 * Culture name strings held as constants in a struct that has no instance data, so it serves only
 * as a container for these values.
 */
namespace CustomerPanel.Infrastructure
{
    public struct Cultures
    {
        public const string Pl = "pl-PL";
        public const string EnGb = "en-GB";
        /// <summary>
        /// En holds the United States culture, while EnGb holds the British one.
        /// </summary>
        public const string En = "en-US";
        public const string De = "de-DE";
        public const string Fr = "fr-FR";
        public const string Ru = "ru-RU";
        /// <summary>
        /// Several field names differ from the language code they hold, e.g. Ua holds uk-UA, Cz
        /// cs-CZ, Gr el-GR, Jp ja-JP, Al sq-AL and Ge ka-GE.
        /// </summary>
        public const string Ua = "uk-UA";
        public const string Sk = "sk-SK";
        public const string Cz = "cs-CZ";
        public const string Lt = "lt-LT";
        public const string Hu = "hu-HU";
        /// <summary>
        /// Norwegian uses the Nynorsk culture, nn-NO.
        /// </summary>
        public const string No = "nn-NO";
        public const string It = "it-IT";
        public const string Bg = "bg-BG";
        public const string Da = "da-DK";
        public const string Gr = "el-GR";
        public const string Es = "es-ES";
        public const string Fi = "fi-FI";
        public const string Ne = "nl-NL";
        public const string Pt = "pt-PT";
        public const string Ro = "ro-RO";
        public const string Hr = "hr-HR";
        public const string Et = "et-EE";
        public const string Be = "be-BY";
        public const string Is = "is-IS";
        public const string Sv = "sv-SE";
        public const string Lv = "lv-LV";
        /// <summary>
        /// Serbian is tied to the Bosnia and Herzegovina region, sr-BA.
        /// </summary>
        public const string Sr = "sr-BA";
        public const string Sl = "sl-SI";
        public const string Mk = "mk-MK";
        public const string Tr = "tr-TR";
        public const string Jp = "ja-JP";
        public const string Al = "sq-AL";
        public const string Ge = "ka-GE";
    }
}
