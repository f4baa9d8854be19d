/*
 * Lists the application languages with explicit ids from 1 to 33 and no gaps. Nothing is 0, so
 * default(ApplicationLanguage) names no language.
 */
namespace CustomerPanel.Data.Infrastructure.Languages.Const
{
    public enum ApplicationLanguage
    {
        /// <summary>
        /// Because every id is explicit, inserting or reordering members does not shift existing
        /// values.
        /// </summary>
        Polish = 1,
        English = 2,
        German = 3,
        Ukrainian = 4,
        French = 5,
        Czech = 6,
        Slovak = 7,
        Russian = 8,
        Bulgarian = 9,
        Danish = 10,
        Greek = 11,
        Spanish = 12,
        Finnish = 13,
        Italian = 14,
        Norwegian = 15,
        Dutch = 16,
        Portuguese = 17,
        Romanian = 18,
        Croatian = 19,
        Estonian = 20,
        Belorussian = 21,
        Icelandic = 22,
        Swedish = 23,
        Lithuanian = 24,
        Latvian = 25,
        Hungarian = 26,
        Serbian = 27,
        Slovene = 28,
        Macedonian = 29,
        Turkish = 30,
        Japanese = 31,
        Albanian = 32,
        Georgian = 33
    }
}
