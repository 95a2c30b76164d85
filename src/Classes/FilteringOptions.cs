/*
 * Shared, process-wide filter state read by the server list filtering.
 */
using System;

namespace ValraTo.Classes
{
    public static class FilteringOptions
    {
        public static bool favoritesOnly = false;
        public static String tag = "";
        public static String search = "";
    }
}
