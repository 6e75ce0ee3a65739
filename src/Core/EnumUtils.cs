/*
 * Enum helpers.
 */
using System;

namespace Core
{
    public static class EnumUtils
    {
        /// <summary>
        /// Parses a member name (or number) of the enum T; false and default(T) when it names none.
        /// </summary>
        public static bool TryParse<T>(string value, bool ignoreCase, out T result) where T : struct
        {
            return Enum.TryParse<T>(value, ignoreCase, out result);
        }
    }
}
