/*
 * Small string and value helpers shared by the parser, the configuration wrapper and the database
 * classes.
 */
using System;

namespace De.Torderel.CPWS.Framework.Utils
{
    public static class HelperRoutines
    {
        /// <summary>
        /// True when c is one of the characters of str; a null str holds none.
        /// </summary>
        public static bool IsCharInString(char c, string str)
        {
            return str != null && str.IndexOf(c) >= 0;
        }

        /// <summary>
        /// Appends sep and part to str, but only when part is not empty.
        /// </summary>
        public static string AppendWithSep(string str, string sep, string part)
        {
            if (string.IsNullOrEmpty(part))
            {
                return str;
            }
            return str + sep + part;
        }

        /// <summary>
        /// A scalar or a version string as int; null, DBNull and empty give 0.
        /// </summary>
        public static int GetIntValue(object value)
        {
            if (value == null || value == DBNull.Value || value.ToString().Trim().Length == 0)
            {
                return 0;
            }
            return Convert.ToInt32(value);
        }

        /// <summary>
        /// Puts prefix in front of name unless name already starts with it.
        /// </summary>
        public static string EnsurePrefix(string prefix, string name)
        {
            if (string.IsNullOrEmpty(prefix) || name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                return name;
            }
            return prefix + name;
        }
    }
}
