/*
 * Groups the TV data rows belonging to one title and carries the lookup results for it: name,
 * year, series and episode numbers, image path, match distance and star rating. Rows still open
 * sit in Rows; MovieCache moves each row it completes into CompleteRows, so Complete turns true
 * once Rows is empty. Setting Name also refreshes a simplified form used for edit-distance
 * matching. One MovieCache, shared by all movies, is created on first access.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Garrovel.Xmltv.KissCon.Daten;
using Garrovel.Xmltv.KissCon.GUI;
using Garrovel.Xmltv.Levenshtein;
using TvdbLib.Data;
using DataRow = Garrovel.Xmltv.KissCon.Daten.tvdatenDataSet.TVDatenRow;
using Settings = Garrovel.Xmltv.KissCon.Properties.Settings;

// ReSharper disable InconsistentNaming

namespace Garrovel.Xmltv.KissCon.Code
{
    internal class Movie
    {
        private string _name;
        private string _nameSimple;

        private static MovieCache _localMovieCache;

        #region ctor

        internal Movie(string name, string year)
            : this(name)
        {
            Year = year;
        }

        internal Movie(string name)
        {
            Name = name;
            // Every constructor chains here, so CompleteRows always starts as an empty list. Rows
            // is set only by the three-argument constructor, and Complete needs it set.
            CompleteRows = new BindingList<DataRow>();
        }

        internal Movie(string name, string originalName, IEnumerable<DataRow> dataRows)
            : this(name)
        {
            OriginalName = originalName;
            // ToList copies the rows, so later removals from Rows, such as those
            // MovieCache.ExtendMovie makes, leave the caller's sequence untouched.
            Rows = dataRows.ToList();
        }

        #endregion ctor

        #region Properties

        internal static MovieCache LocalMovieCache
        {
            get
            {
                // The cache is created on first access and then shared. Creating it reads the
                // cache file at FormCon.MovieCachePath and may also write that file.
                return _localMovieCache ?? (_localMovieCache = new MovieCache(FormCon.MovieCachePath));
            }
        }

        /// <summary>
        /// Ist vollständig, wenn keine offenen Zeilen mehr vorhanden sind.
        /// </summary>
        public bool Complete
        {
            get
            {
                return !Rows.Any();
            }
        }

        /// <summary>
        /// Nummer der Folge in der Serie, die hier fehlen.
        /// </summary>
        public int EpisodeNumber { get; set; }

        public bool HasMatch
        {
            get
            {
                // Whether the stored distance counts as a match is left to EditDistance, judged
                // against the current Name. MatchDistance is 0 until it is set.
                return EditDistance.IsValidDistance(MatchDistance, Name);
            }
        }

        public string ImagePath { get; set; }

        public int MatchDistance { get; set; }

        public TvdbEpisode MatchEpisode { get; private set; }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                // The simplified name is recomputed on every assignment, so it cannot fall out of
                // step with Name.
                _nameSimple = EditDistance.Simplify(value, Settings.Default.EpisodeMatchingIgnoredWords);
            }
        }

        public string OriginalName { get; set; }

        /// <summary>
        /// Staffel der Folge in der Serie, die hier fehlen.
        /// </summary>
        public int SeasonNumber { get; set; }

        public string TVDBEpisode { get; set; }

        public string TVDBSeries { get; set; }

        public string Year { get; set; }

        public double StarRating { get; set; }

        public int StarRatingCount { get; set; }

        /// <summary>
        /// Bereits vollständige Daten, dass sind die, die in TV-Movie schon komplett sind.
        /// </summary>
        internal ICollection<DataRow> CompleteRows { get; set; }
        internal ICollection<DataRow> Rows { get; set; }

        #endregion Properties
    }
}
