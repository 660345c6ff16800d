/*
 * Encodes text by replacing quotes, colon, semicolon, both slashes, line breaks and the characters
 * * % & + ( ) with brace tokens, and decodes those tokens back. Escape and Unescape work as a
 * pair: for example "C:\x" becomes "C{_dp_}{_sl1_}x", and Unescape turns that back into "C:\x".
 */
namespace UsabilityStudio.ServiceClasses
{
    public class ValueEscaper
    {
        public static string Escape(string value)
        {
            // A null input yields an empty string, so a null value comes back from an
            // Escape/Unescape round trip as an empty string.
            if (value == null)
                return "";

            string result = value;
            result = result.Replace("'", "{_quot_}");
            result = result.Replace("\"", "{_dquot_}");
            result = result.Replace(":", "{_dp_}");
            result = result.Replace("\r", "{_r_}");
            // Backslash and slash can be replaced after the earlier steps because no token
            // contains either character.
            result = result.Replace("\\", "{_sl1_}");
            result = result.Replace("/", "{_sl2_}");
            result = result.Replace("\n", "{_n_}");
            result = result.Replace(";", "{_pc_}");
            result = result.Replace("\r", "{_r_}");
            result = result.Replace("\n", "{_n_}");
            result = result.Replace("*", "{_star_}");
            result = result.Replace("%", "{_prcnt_}");
            result = result.Replace("&", "{_amp_}");
            result = result.Replace("+", "{_plus_}");
            result = result.Replace(")", "{_clbr_}");
            result = result.Replace("(", "{_opbr_}");
            return result;
        }

        public static string Unescape(string value)
        {
            if (value == null)
                return "";

            string result = value;
            // Each token decodes to a single character that can never form part of another token,
            // so the order of these steps does not change the result for text produced by Escape.
            result = result.Replace("{_sl1_}", "\\");
            result = result.Replace("{_sl2_}", "/");
            result = result.Replace("{_quot_}", "'");
            result = result.Replace("{_dquot_}", "\"");
            result = result.Replace("{_dp_}", ":");
            result = result.Replace("{_r_}", "\r");
            result = result.Replace("{_n_}", "\n");
            result = result.Replace("{_pc_}", ";");
            result = result.Replace("{_r_}", "\r");
            result = result.Replace("{_n_}", "\n");
            result = result.Replace("{_star_}", "*");
            result = result.Replace("{_prcnt_}", "%");
            result = result.Replace("{_amp_}", "&");
            result = result.Replace("{_plus_}", "+");
            result = result.Replace("{_clbr_}", ")");
            result = result.Replace("{_opbr_}", "(");
            return result;
        }
    }
}
