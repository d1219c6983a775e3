/*
 * Expands spin text by replacing each innermost brace group with one of its bar-separated options,
 * picked by RandomHelper.GetInt.
 */
using System;
using System.Text.RegularExpressions;

namespace GarlaZa.Common
{
    class SpinHelper
    {
        internal static string Apply(string str)
        {
            string regex = "{[^{}]*}";
            // Each pass rescans, so nested groups resolve inside out, e.g. {Hi|{Hey|Yo}} → {Hi|Yo}
            // → Yo.
            for (Match m = Regex.Match(str, regex); m.Success; m = Regex.Match(str, regex))
            {
                var tokens = str.Substring(m.Index + 1, m.Length - 2).Split('|');
                str = str.Substring(0, m.Index) + tokens[RandomHelper.GetInt(tokens.Length)] + str.Substring(m.Index + m.Length);
            }
            return str;
        }
    }
}
