/*
 * Extension methods for rows of the TV data set, for strings and for flags. The row helpers decide
 * from the Film flag, the keywords and the duration whether a programme is a film or a series, and
 * build a genre label and a lookup key from that decision. The string helpers quote text for XPath
 * queries, wrap categories in a configured character and count words. Small converters map between
 * bool, the JaNein enum and the image quality enum; like most helpers here, they log and rethrow
 * any exception.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Garrovel.Xmltv.KissCon.Daten;
using Garrovel.Xmltv.KissCon.Properties;

namespace Garrovel.Xmltv.KissCon.Code
{
    internal static class Extensions
    {
        internal static string GetExtendedGenre(this tvdatenDataSet.TVDatenRow row)
        {
            // IsSeries and IsFilm never both hold for one row, so the order of the two checks does
            // not change the label. A row that is neither keeps its bare genre, and "Krimi" with
            // series keywords becomes "Krimi (Serie)".
            return row.Genre
                   + (row.IsSeries() ?
                                         " (Serie)" :
                                                        row.IsFilm() ? " (Film)" : string.Empty);
        }

        internal static string GetKey(this tvdatenDataSet.TVDatenRow row)
        {
            // Rows with series info are keyed by season and episode, so season 2, episode 5 gives
            // "2#5". All other rows are keyed by their original title.
            return row.HatSerienInfo ?
                                         row.Staffel + "#" + row.Folge :
                                                                           row.Originaltitel;
        }

        internal static bool IsFilm(this tvdatenDataSet.TVDatenRow row)
        {
            // A REIHE keyword in any letter case makes the row a series and never a film, whatever
            // its duration.
            if (row.Keywords.ToUpper().Contains("REIHE"))
                return false;
            var length = -1;
            // TryParse sets length to 0 when the text is not a number, so an unreadable duration
            // counts as shorter than MinLength4Film.
            int.TryParse(row.Dauer.Replace(" min", string.Empty), out length);
            var film = row.Film || row.Keywords.ToUpper().Contains("FILM");
            var serie = row.Keywords.ToUpper().Contains("SERIE");
            // Only rows with both film and series signals are split by duration. With
            // MinLength4Film at 60, "95 min" makes a film and "45 min" a series. IsSeries uses the
            // complementary test, so exactly one of the two holds.
            return film && serie
                       ? length >= Settings.Default.MinLength4Film
                       : film;
        }

        internal static bool IsSeries(this tvdatenDataSet.TVDatenRow row)
        {
            if (row.Keywords.ToUpper().Contains("REIHE"))
                return true;
            var length = -1;
            int.TryParse(row.Dauer.Replace(" min", string.Empty), out length);
            var film = row.Film || row.Keywords.ToUpper().Contains("FILM");
            var serie = row.Keywords.ToUpper().Contains("SERIE");
            return film && serie
                       ? length < Settings.Default.MinLength4Film
                       : serie;
        }

        internal static bool Not(this bool value)
        {
            try
            {
                return !value;
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
                Console.WriteLine(ex);
                throw;
            }
        }

        internal static string SurroundCategory(this string category)
        {
            // With the setting on, blank or null categories come back unchanged, so an empty pair
            // of surround characters is never produced.
            if (!Settings.Default.SurroundCategory)
                return category;
            return string.IsNullOrWhiteSpace(category)
                       ? category
                       : Settings.Default.SurroundCategoryChar + category + Settings.Default.SurroundCategoryChar;
        }

        internal static bool ToBool(this Config.JaNein value)
        {
            try
            {
                // Only ja maps to true; nein and any other numeric enum value map to false.
                return value == Config.JaNein.ja;
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
                Console.WriteLine(ex);
                throw;
            }
        }

        internal static Config.JaNein ToJaNein(this bool value)
        {
            try
            {
                return value ? Config.JaNein.ja : Config.JaNein.nein;
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
                Console.WriteLine(ex);
                throw;
            }
        }

        internal static Config.TmdbImageQualities ToTmdbImageQuality(this string value)
        {
            try
            {
                // Matching is case-sensitive. A string that is neither a member name nor a number
                // throws, and that exception is logged and rethrown.
                return (Config.TmdbImageQualities)Enum.Parse(typeof(Config.TmdbImageQualities), value);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }
                Console.WriteLine(ex);
                throw;
            }
        }

        internal static string ToXPath(this string text)
        {
            // XPath 1.0 literals cannot escape their own quote character, so the text is wrapped
            // in whichever quote it lacks. Only text holding both kinds is rebuilt with concat(),
            // where each double quote becomes its own '"' literal.
            if (!text.Contains("\""))
                return "\"" + text + "\"";

            if (!text.Contains("'"))
                return "'" + text + "'";

            var sb = new StringBuilder();
            sb.Append("concat(");
            var substrings = text.Split('"');
            // Trace for a"b'c: the split gives "a" and "b'c", producing concat("a", '"', "b'c"). A
            // leading double quote yields an empty first piece, so the list then starts with '"'
            // and no comma.
            for (var i = 0; i < substrings.Length; i++)
            {
                // From the second piece on, a comma is owed even when the piece itself is empty,
                // so consecutive double quotes still come out comma-separated.
                bool needComma = i > 0;
                if (substrings[i] != string.Empty)
                {
                    if (i > 0)
                        sb.Append(", ");
                    sb.Append("\"");
                    sb.Append(substrings[i]);
                    sb.Append("\"");
                    needComma = true;
                }
                if (i < substrings.Length - 1)
                {
                    if (needComma)
                        sb.Append(", ");
                    sb.Append("'\"'");
                }
            }
            sb.Append(")");
            return sb.ToString();
        }

        internal static int WordCount(this string text)
        {
            // Only space, dot, comma and question mark separate words, and runs of them count
            // once. "Ja, nein?" counts 2, while "Ja!Nein" counts 1. A null text throws.
            return text.Split(new[] { ' ', '.', ',', '?' }, StringSplitOptions.RemoveEmptyEntries).Length;
        }
    }
}
