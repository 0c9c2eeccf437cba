// Arabic Support stand-in (ArabicSupport.ArabicFixer), own code from the Unicode tables: each Arabic
// letter takes its isolated, final, initial or medial presentation form (U+FE80 to U+FEFC) by
// whether its neighbours join; lam-alef become their ligature; the Arabic runs of a line are
// reversed for left-to-right drawing while other runs (digits, Latin, {0}) keep their order.
using System.Collections.Generic;
using System.Text;

namespace ArabicSupport
{
    public static class ArabicFixer
    {
        // How many presentation forms each letter has, U+0621 to U+063A then U+0641 to U+064A:
        // 1 joins nothing, 2 joins only the letter before it, 4 joins both sides. Their isolated
        // forms follow each other from U+FE80 in this order.
        const string FormCounts = "12222424244444222244444444" + "4444444224";
        const char Tatweel = '\u0640', Lam = '\u0644';
        const string Alefs = "\u0622\u0623\u0625\u0627";

        static int Index(char c)
        {
            if (c >= '\u0621' && c <= '\u063A') return c - '\u0621';
            if (c >= '\u0641' && c <= '\u064A') return c - '\u0641' + 26;
            return -1;
        }

        static int Forms(char c) { int i = Index(c); return i < 0 ? (c == Tatweel ? 4 : 0) : FormCounts[i] - '0'; }

        static int Isolated(char c)
        {
            int code = 0xFE80, index = Index(c);
            for (int i = 0; i < index; i++) code += FormCounts[i] - '0';
            return code;
        }

        static bool IsHaraka(char c) { return c >= '\u064B' && c <= '\u0652'; }
        static bool IsArabic(char c)
        {
            return (c >= '\u0600' && c <= '\u06FF' && (c < '\u0660' || c > '\u0669')) || (c >= '\uFE70' && c <= '\uFEFF');
        }

        public static string Fix(string str, bool showTashkeel, bool useHinduNumbers)
        {
            var letters = new List<char>();
            foreach (char c in str)
                if (showTashkeel || !IsHaraka(c))
                    letters.Add(useHinduNumbers && c >= '0' && c <= '9' ? (char)('\u0660' + c - '0') : c);

            var shaped = new List<char>();
            bool anyArabic = false, joinsBefore = false;
            for (int i = 0; i < letters.Count; i++)
            {
                char c = letters[i];
                int forms = Forms(c), n = i + 1;
                anyArabic |= IsArabic(c);
                if (IsHaraka(c) || forms == 0 || c == Tatweel)
                {
                    shaped.Add(c);
                    joinsBefore = IsHaraka(c) ? joinsBefore : c == Tatweel;
                    continue;
                }
                while (n < letters.Count && IsHaraka(letters[n])) n++;
                if (c == Lam && n < letters.Count && Alefs.IndexOf(letters[n]) >= 0)
                {
                    shaped.Add((char)(0xFEF5 + 2 * Alefs.IndexOf(letters[n]) + (joinsBefore ? 1 : 0)));
                    letters.RemoveAt(n);
                    joinsBefore = false;
                    continue;
                }
                bool joinsAfter = forms == 4 && n < letters.Count && Forms(letters[n]) >= 2;
                int form = forms == 1 ? 0 : joinsBefore && joinsAfter ? 3 : joinsAfter ? 2 : joinsBefore ? 1 : 0;
                shaped.Add((char)(Isolated(c) + form));
                joinsBefore = forms == 4;
            }
            if (!anyArabic) return new string(shaped.ToArray());

            // Right to left: the whole line is reversed, then each run that is neither Arabic nor
            // space is turned back to its own order.
            shaped.Reverse();
            var result = new StringBuilder();
            var run = new StringBuilder();
            foreach (char c in shaped)
            {
                if (!IsArabic(c) && !char.IsWhiteSpace(c)) { run.Insert(0, c); continue; }
                result.Append(run).Append(c);
                run.Clear();
            }
            return result.Append(run).ToString();
        }
    }
}
