/*
 * Text helpers for move strings: they normalize one half-move token, serialize rows of tokens,
 * split a line into half-moves and pad a token to a fixed width. Serialize2String passes each
 * token through NormalizeHalfMove unless normalize is false.
 */
using System.Collections.Generic;
using System.Text;

namespace IXVIRO.Common.PopeyeParsingEngine
{
    public static class PyUtil
    {
        public static string NormalizeHalfMove(string hm, out string fromMove, out string toMove)
        {
            fromMove = null;
            toMove = null;

            // The tokens "_" and ">" are returned unchanged, and both out values stay null.
            if (hm == "_" || hm == ">")
            {
                return hm;
            }

            var sRes = string.Empty;
            var s = hm;

            // Everything up to and including the first dot is kept as a prefix, so "1.e2-e4"
            // becomes "1.e4".
            if (s.Contains("."))
            {
                var i = s.IndexOf('.');
                sRes += s.Substring(0, i + 1);
                s = s.Substring(i + 1);
            }

            var isCapture = s.Contains("*");

            var parts = s.Split('*', '-');
            // Splitting on '*' or '-' must give exactly two parts. Tokens such as "0-0" (first
            // part "0") or tokens without a separator are returned unchanged, with both out values
            // still null.
            if (parts.Length != 2 || parts[0] == "0")
            {
                return hm;
            }

            fromMove = parts[0];
            toMove = parts[1];

            // An uppercase leading character is kept, and a lowercase one is kept only on
            // captures. For example, "Sg1-f3" gives "Sf3", "e4*d5" gives "exd5", and "e2-e4" gives
            // "e4".
            if (char.IsUpper(fromMove[0]))
            {
                sRes += fromMove[0];
            }
            else
                if (isCapture) sRes += fromMove[0];

            if (isCapture)
            {
                sRes += "x";
            }

            sRes += toMove;

            return sRes;
        }

        public static string Serialize2String(List<List<string>> rows, bool normalize = true)
        {
            var sb = new StringBuilder(string.Empty);

            foreach (var row in rows)
            {
                foreach (var col in row)
                {
                    string s = normalize ? PyUtil.NormalizeHalfMove(col, out _, out _) : col;

                    sb.Append(s + " ");
                }
                sb.Append("\n");
            }

            // Every uppercase S in the finished text becomes N, including any S inside tokens that
            // were left unchanged. Each token is followed by a space and each row ends with "\n".
            return sb.ToString().Replace("S", "N");
        }

        public static string[] GetHalfMoves(string line)
        {
            var s = string.Empty;
            for (int i = 0; i < line.Length; i++)
            {
                // A space followed by '!', '#' or '+' is dropped so the mark joins the token
                // before it. For example, "e4 + d5" becomes "e4+ d5" and splits into "e4+" and
                // "d5". Repeated spaces still produce empty entries.
                if (line[i] == ' ' && i + 1 < line.Length && (line[i + 1] == '!' || line[i + 1] == '#' || line[i + 1] == '+'))
                    continue;

                s += line[i];
            }

            return s.Split(' ');
        }

        public static string FormatHalfMove(string halfMove, int width)
        {
            // The token is padded with spaces and then cut to width, so longer tokens are
            // truncated. With width 4, "e4" becomes "e4  " and "Sxf3+" becomes "Sxf3".
            return (halfMove + new string(' ', width)).Substring(0, width);
        }
    }
}
