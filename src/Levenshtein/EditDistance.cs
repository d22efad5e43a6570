using System;
using System.Collections.Specialized;
using System.Linq;
using System.Text;

namespace Garrovel.Xmltv.Levenshtein
{
    /// <summary>
    /// Edit distance of titles, used to decide whether two names stand for the same series, episode
    /// or film.
    /// </summary>
    internal static class EditDistance
    {
        /// <summary>
        /// The comparable form of a title: lower case, punctuation dropped, the ignored words removed
        /// as whole words, white space folded to single spaces. Null gives an empty string.
        /// </summary>
        internal static string Simplify(string text, StringCollection ignoredWords)
        {
            if (string.IsNullOrWhiteSpace(text)) return string.Empty;
            var letters = new StringBuilder(text.Length);
            foreach (var c in text.ToLower().Where(c => !char.IsPunctuation(c) && !char.IsSymbol(c)))
                letters.Append(c);
            var ignored = ignoredWords?.Cast<string>().Select(word => word.ToLower()).ToList();
            var words = letters.ToString().Split((char[])null, StringSplitOptions.RemoveEmptyEntries)
                .Where(word => ignored == null || !ignored.Contains(word));
            return string.Join(" ", words);
        }

        /// <summary>
        /// Levenshtein distance: the fewest inserts, deletes and replacements that turn a into b.
        /// </summary>
        internal static int YetiLevenshtein(string a, string b)
        {
            a = a ?? string.Empty;
            b = b ?? string.Empty;
            var previous = Enumerable.Range(0, b.Length + 1).ToArray();
            for (var i = 1; i <= a.Length; i++)
            {
                var current = new int[b.Length + 1];
                current[0] = i;
                for (var j = 1; j <= b.Length; j++)
                    current[j] = Math.Min(Math.Min(current[j - 1] + 1, previous[j] + 1),
                        previous[j - 1] + (a[i - 1] == b[j - 1] ? 0 : 1));
                previous = current;
            }
            return previous[b.Length];
        }

        /// <summary>
        /// A distance counts as the same title when it is not negative and allows at most one edit
        /// in five characters of the name; a blank name never matches.
        /// </summary>
        internal static bool IsValidDistance(int distance, string name)
        {
            if (string.IsNullOrWhiteSpace(name) || distance < 0) return false;
            return distance <= name.Length / 5;
        }
    }
}
