// Stands in for the data classes of TheTVDB's client library TvdbLib and for TheTVDB's service.
using System;
using System.Collections.Generic;

namespace TvdbLib.Data
{
    /// <summary>
    /// A language, equal to another by its abbreviation.
    /// </summary>
    public class TvdbLanguage
    {
        /// <summary>
        /// German, the language the program asks for.
        /// </summary>
        public static readonly TvdbLanguage DefaultLanguage = new TvdbLanguage("de");

        public TvdbLanguage(string abbriviation)
        {
            Abbriviation = abbriviation;
        }

        public string Abbriviation { get; private set; }

        public static bool operator ==(TvdbLanguage left, TvdbLanguage right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(TvdbLanguage left, TvdbLanguage right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            var other = obj as TvdbLanguage;
            return !ReferenceEquals(other, null) && string.Equals(Abbriviation, other.Abbriviation, StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            return (Abbriviation ?? string.Empty).ToLowerInvariant().GetHashCode();
        }
    }

    public class TvdbSearchResult
    {
        public int Id { get; set; }
        public string SeriesName { get; set; }
        public TvdbLanguage Language { get; set; }
    }

    public class TvdbSeries
    {
        public int Id { get; set; }
        public string SeriesName { get; set; }
        public TvdbLanguage Language { get; set; }
        public List<TvdbEpisode> Episodes { get; set; }
    }

    /// <summary>
    /// An episode; DvdSeason and DvdEpisodeNumber are -1 when the file gives none.
    /// </summary>
    public class TvdbEpisode
    {
        public int Id { get; set; }
        public string EpisodeName { get; set; }
        public int SeasonNumber { get; set; }
        public int EpisodeNumber { get; set; }
        public int DvdSeason { get; set; }
        public double DvdEpisodeNumber { get; set; }
        public DateTime FirstAired { get; set; }
        public string BannerPath { get; set; }
        public TvdbLanguage Language { get; set; }
        public TvdbSeries Series { get; set; }
        public int Distance { get; set; }
    }
}
