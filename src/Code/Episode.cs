/*
 * Groups the TV listing rows that belong to one episode and fills in season, episode number, title
 * and image from TheTVDB data. Update first tries to match the episode by name across the already
 * matched series. If rows are still pending and season, episode and year are known, it then tries
 * by season and episode number. UpdateByTvDbIds instead looks an episode up directly by stored
 * ids. Each route ends in UpdateRows, which writes the gathered values into every pending row and
 * moves a row to CompleteRows once HasEverything holds.
 */
#region Using Directives

using Garrovel.Xmltv.KissCon.Daten;
using Garrovel.Xmltv.KissCon.GUI;
using Garrovel.Xmltv.KissCon.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Collections.ObjectModel;
using System.Linq;
using TvdbLib;
using TvdbLib.Data;
using Garrovel.Xmltv.Levenshtein;

#endregion

namespace Garrovel.Xmltv.KissCon.Code {
    internal class Episode {
        private string _imagePath;

        private string _name;

        private string _nameSimple;

        /// <summary>
        /// Materializes the rows with ToList so Rows is a list that AddRows and UpdateRows can
        /// change; setting Name also computes the simplified name used for distance scoring.
        /// </summary>
        internal Episode(Series series, string name, IEnumerable<Daten.tvdatenDataSet.TVDatenRow> dataRows)
            : this(series, dataRows.ToList()) {
            Name = name;
        }

        /// <summary>
        /// The name comes from the first row with a non-blank Originaltitel; if no row has one,
        /// Name and the simplified name stay null.
        /// </summary>
        internal Episode(Series series, string year, int season, int episode, IEnumerable<Daten.tvdatenDataSet.TVDatenRow> dataRows)
            : this(series, dataRows.ToList()) {
            Year = year;
            SeasonNumber = season;
            EpisodeNumber = episode;
            var row = dataRows.FirstOrDefault(dataRow => !string.IsNullOrWhiteSpace(dataRow.Originaltitel));
            if (row != null)
            {
                Name = row.Originaltitel;
            }
            }

        /// <summary>
        /// -1 marks an unknown season or episode, and an empty Year keeps HasInfo false. The
        /// collection passed in is stored as Rows itself, so later adds and removals act on that
        /// same collection.
        /// </summary>
        internal Episode(Series series, ICollection<Daten.tvdatenDataSet.TVDatenRow> dataRows) {
            CompleteRows = new BindingList<Daten.tvdatenDataSet.TVDatenRow>();
            Rows = dataRows;
            Series = series;
            SeasonNumber = -1;
            EpisodeNumber = -1;
            Year = string.Empty;
        }

        /// <summary>
        /// With no rows, Complete is already true, so Update skips the lookup by season and
        /// episode.
        /// </summary>
        internal Episode()
            : this(default(Series), new Collection<Garrovel.Xmltv.KissCon.Daten.tvdatenDataSet.TVDatenRow>()) {
        }

        /// <summary>
        /// Rows holds only pending rows, because UpdateRows moves finished ones to CompleteRows; no
        /// pending rows means complete.
        /// </summary>
        public bool Complete {
            get { return !Rows.Any(); }
        }

        public int EpisodeNumber { get; set; }

        /// <summary>
        /// A path containing "/" is treated as a TheTVDB relative path and formatted into the
        /// configured image root; any other path is returned unchanged.
        /// </summary>
        public string FullImagePath {
            get {
                if (ImagePath == null)
                    return string.Empty;
                return ImagePath.Contains("/") ? string.Format(Settings.Default.TheTvDbImageRoot, ImagePath) : ImagePath;
            }
        }

        /// <summary>
        /// When TheTvDbImageFirst is set, an image path without "/" is not enough, so rows holding
        /// only such an image stay pending.
        /// </summary>
        public bool HasEverything {
            get {
                return
                    SeasonNumber > -1 &&
                    EpisodeNumber > -1 &&
                    !string.IsNullOrWhiteSpace(Name) &&
                    !NameIsForeign &&
                    !string.IsNullOrWhiteSpace(ImagePath) &&
                    (!Settings.Default.TheTvDbImageFirst || ImagePath.Contains("/"));
            }
        }

        public bool HasInfo {
            get { return SeasonNumber > -1 && EpisodeNumber > -1 && !string.IsNullOrWhiteSpace(Year); }
        }

        public bool HasMatch {
            get { return EditDistance.IsValidDistance(MatchDistance, Name); }
        }

        /// <summary>
        /// Needs both ids to be positive and the current MatchDistance to pass the same validity
        /// test that HasMatch uses.
        /// </summary>
        public bool HasTvDbIds {
            get { return TVDBSeriesId > 0 && TVDBEpisodeId > 0 && EditDistance.IsValidDistance(MatchDistance, Name); }
        }

        public string ImagePath {
            get { return _imagePath; }

            // Blank values are ignored, and the first non-blank value is kept. A later value
            // replaces it only when TheTvDbImageFirst is on and the value contains "/". Example:
            // "cover.jpg" followed by "episodes/1/2.jpg" ends as the second path only with the
            // setting on; a later local path never replaces an earlier one.
            set {
                if(!string.IsNullOrWhiteSpace(value) &&
                    (string.IsNullOrWhiteSpace(_imagePath) || (Settings.Default.TheTvDbImageFirst && value.Contains("/")))) {
                    _imagePath = value;
                }
            }
        }
        public int MatchDistance { get; set; }

        public string Name {
            get { return _name; }

            set {
                // Keeps _nameSimple in step with Name, because CalculateDistance compares TheTVDB
                // titles against the simplified form.
                _name = value;
                _nameSimple = EditDistance.Simplify(value, Settings.Default.EpisodeMatchingIgnoredWords);
            }
        }

        /// <summary>
        /// Set only by UpdateByInfo, and never reset; while true, HasEverything fails and rows stay
        /// pending.
        /// </summary>
        public bool NameIsForeign { get; private set; }

        public bool OnlyImageMissing {
            get { return SeasonNumber > -1 && EpisodeNumber > -1 && !string.IsNullOrWhiteSpace(Name) && !NameIsForeign && string.IsNullOrWhiteSpace(ImagePath); }
        }

        public string OriginalName { get; set; }

        public int SeasonNumber { get; set; }

        public Series Series { get; private set; }

        public string TVDBEpisode { get; set; }

        public int TVDBEpisodeId { get; set; }

        public string TVDBSeries { get; set; }

        public int TVDBSeriesId { get; set; }

        public string Year { get; set; }

        internal ICollection<Daten.tvdatenDataSet.TVDatenRow> CompleteRows { get; set; }

        internal ICollection<Daten.tvdatenDataSet.TVDatenRow> Rows { get; set; }

        private int YearAsInteger {
            get {
                int result;
                // A missing or non-numeric Year gives 1, so the year ranking in UpdateByInfo still
                // has a number to compare against.
                return int.TryParse(Year, out result) ? result : 1;
            }
        }

        public void AddRows(IEnumerable<Daten.tvdatenDataSet.TVDatenRow> dataRows) {
            foreach(var dataRow in dataRows) {
                Rows.Add(dataRow);
            }
        }

        /// <summary>
        /// Loads the series by TVDBSeriesId and picks the episode whose Id equals TVDBEpisodeId.
        /// Name and each row's Originaltitel are filled only when Name is blank. UpdateRows runs
        /// even if no episode matched, and exceptions are logged and rethrown.
        /// </summary>
        public void UpdateByTvDbIds(TvdbHandler tvHandler)
        {
            try {
                var tvSeries = tvHandler.GetSeries(TVDBSeriesId, TvdbLanguage.DefaultLanguage, true, false, false, true);
                if (tvSeries == null) {
                    return;
                }

                var targetEpisode = tvSeries.Episodes.FirstOrDefault(episode => episode.Id == TVDBEpisodeId);

                if (targetEpisode != null) {
                    if (string.IsNullOrWhiteSpace(Name)) {
                        Name = targetEpisode.EpisodeName;
                        foreach(var dataRow in Rows) {
                            dataRow.Originaltitel = Name;
                        }
                    }

                    ImagePath = targetEpisode.BannerPath;
                }

                UpdateRows();
            } catch(Exception ex) {
                if(Debugger.IsAttached) Debugger.Break();
                Console.WriteLine(ex);
                throw;
            }
        }

        public void UpdateRows() {
            // Works on a snapshot because rows are removed from Rows inside the loop. Every
            // pending row gets the current values; only when HasEverything holds is it moved.
            foreach(var dataRow in Rows.ToList()) {
                dataRow.Staffel = SeasonNumber;
                dataRow.Folge = EpisodeNumber;
                dataRow.HatSerienInfo = true;
                dataRow.Bilddateiname = FullImagePath;

                if (!HasEverything) continue;
                Rows.Remove(dataRow);
                CompleteRows.Add(dataRow);
            }
        }

        /// <summary>
        /// Each step has its own try block, so a failure in name matching still lets the season and
        /// episode lookup run; errors are swallowed. The second step runs only if rows remain
        /// pending after the first.
        /// </summary>
        internal void Update(TvdbHandler tvHandler, IEnumerable<TvdbSeries> matchedSeries) {
            try {
                if(!string.IsNullOrWhiteSpace(Name)) {
                    UpdateByName(tvHandler, matchedSeries);
                }
            } catch(Exception ex) {
                if(Debugger.IsAttached) Debugger.Break();
                Debug.WriteLine(ex);
            }

            try {
                if(!Complete && HasInfo) {
                    UpdateByInfo(tvHandler, matchedSeries);
                }
            } catch(Exception ex) {
                if(Debugger.IsAttached) Debugger.Break();
                Debug.WriteLine(ex);
            }
        }

        private void UpdateByInfo(TvdbHandler tvHandler, IEnumerable<TvdbSeries> matchedSeries) {
            try {
                var episodes = new List<TvdbEpisode>();
                foreach(var series in matchedSeries) {
                    if (series == null) continue;
                    // Uses DVD numbering where TheTVDB gives it, meaning a non-negative value, and
                    // falls back to aired numbering. Example: DvdSeason -1 compares SeasonNumber,
                    // while DvdSeason 2 must equal SeasonNumber itself. At most one candidate is
                    // taken per series.
                    var targetEpisode = series.Episodes.OrderByDescending(episode => episode.DvdSeason).ThenByDescending(episode => episode.DvdEpisodeNumber).FirstOrDefault(episode => ((episode.DvdSeason < 0 ? episode.SeasonNumber == SeasonNumber : episode.DvdSeason == SeasonNumber) && (episode.DvdEpisodeNumber < 0 ? episode.EpisodeNumber == EpisodeNumber : Convert.ToInt32(episode.DvdEpisodeNumber) == EpisodeNumber)));
                    if (targetEpisode == null) continue;
                    targetEpisode.Series = series;
                    episodes.Add(targetEpisode);
                }

                // Prefers default-language candidates whose first-aired year is closest to Year.
                // Example: with Year "2005" and candidates aired 2003 and 2006, the differences
                // are 2 and 1, so 2006 is chosen.
                var matchingEpisode = episodes.Where(
                    episode => episode.Language == TvdbLanguage.DefaultLanguage).OrderBy(episode => Math.Abs(
                        episode.FirstAired.Year - YearAsInteger)).FirstOrDefault();

                if (matchingEpisode == null) {
                    matchingEpisode = episodes.Where(
                        episode => episode.Language != TvdbLanguage.DefaultLanguage).OrderBy(episode => Math.Abs(
                            episode.FirstAired.Year - YearAsInteger)).FirstOrDefault();
                    // Set whenever no default-language candidate exists, even if the
                    // foreign-language search also finds nothing.
                    NameIsForeign = true;
                }

                if(matchingEpisode != null) {
                    if(string.IsNullOrWhiteSpace(Name)) {
                        Name = matchingEpisode.EpisodeName;
                        foreach(var dataRow in Rows) {
                            dataRow.Originaltitel = Name;
                        }
                    }

                    ImagePath = matchingEpisode.BannerPath;

                    UpdateRows();
                }
            } catch(Exception ex) {
                if(Debugger.IsAttached) Debugger.Break();
                Console.WriteLine(ex);
                // Wraps the error with the series and episode names so the failing episode can be
                // identified.
                throw new Exception(string.Format("Fehler in 'Episode.UpdateByInfo' bei Serie '{0}' Episode '{1}'!", Series.Name, Name), ex);
            }
        }

        private bool EpisodeMatches(TvdbEpisode episode)
        {
            // Requires a non-blank TheTVDB title that FormCon.IsMatch accepts against the current
            // Name.
            return episode != null &&
                   !string.IsNullOrWhiteSpace(episode.EpisodeName) &&
                   FormCon.IsMatch(episode.EpisodeName, Name);
        }

        private int CalculateDistance(TvdbEpisode episode)
        {
            // A direct match of the simplified titles scores 0; otherwise the score is the
            // Levenshtein distance between the simplified strings.
            return FormCon.IsDirectMatch(EditDistance.Simplify(episode.EpisodeName, Settings.Default.EpisodeMatchingIgnoredWords), _nameSimple)
                ? 0
                : EditDistance.YetiLevenshtein(
                    EditDistance.Simplify(episode.EpisodeName, Settings.Default.EpisodeMatchingIgnoredWords), _nameSimple);
        }

        private void UpdateByName(TvdbHandler tvHandler, IEnumerable<TvdbSeries> matchedSeries)
        {
            try {
                var matchingEpisode = default(TvdbEpisode);
                foreach(var series in matchedSeries.ToList()) {
                    if (series == null) continue;

                    try {
                        // Candidates are ranked by distance, then by language abbreviation. The
                        // first series with any candidate wins, and the break means later series
                        // are not examined.
                        var matchedEpisodes = (from item in series.Episodes.Where(EpisodeMatches) select new { Episode = item, Distance = CalculateDistance(item) } into result orderby result.Distance, result.Episode.Language.Abbriviation select result).ToList();

                        if (!matchedEpisodes.Any()) continue;
                        var match = matchedEpisodes.First();
                        matchingEpisode = match.Episode;
                        matchingEpisode.Series = series;
                        matchingEpisode.Distance = match.Distance;
                        break;
                    } catch (Exception ex) {
                        if(Debugger.IsAttached) Debugger.Break();
                        Console.WriteLine(ex);
                    }
                }

                if(matchingEpisode != null) {
                    // Season and episode come from the match while Name stays the listing's own
                    // title; ImagePath still follows the setter's replacement rule.
                    SeasonNumber = matchingEpisode.SeasonNumber;
                    EpisodeNumber = matchingEpisode.EpisodeNumber;
                    ImagePath = matchingEpisode.BannerPath;
                    // Records the match in the local series cache under the listing's series and
                    // episode names, with TheTVDB names, ids, distance and image path.
                    Code.Series.LocalSeriesCache.UpdateEpisode(Series.Name, Name, SeasonNumber, EpisodeNumber,
                        matchingEpisode.Series.SeriesName, matchingEpisode.Series.Id, matchingEpisode.EpisodeName,
                        matchingEpisode.Id, matchingEpisode.Distance, ImagePath);

                    UpdateRows();
                }
            } catch (Exception ex) {
                if(Debugger.IsAttached) Debugger.Break();
                Console.WriteLine(ex);
                throw new Exception(string.Format("Fehler in 'Episode.UpdateByName' bei Serie '{0}' Episode '{1}'!", Series.Name, Name), ex);
            }
        }
    }
}
