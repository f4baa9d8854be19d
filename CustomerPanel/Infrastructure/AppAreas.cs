/*
 * Integer identifiers for the panel's application areas, numbered from zero; as const fields their
 * values are compiled into each caller.
 */
using System.Web;

namespace CustomerPanel.Infrastructure
{
    public static class AppAreas
    {
        public const int Common = 0;
        public const int Login = 1;
        public const int Frame = 2;
        public const int Settings = 3;
        public const int Items = 4;
        public const int Production = 5;
        public const int Service = 6;
        public const int Reports = 7;
    }
}
