/*
 * Keeps a persistent XML cache of per-episode match results, keyed by series name and episode
 * name, so that GetSeriesInfo can fill episodes from earlier results. The constructor calls Load,
 * which reads the file, drops stale episodes and empty series, upgrades old-format files and
 * writes the result back through Save. UpdateEpisode records results into the in-memory tree,
 * GetSeriesInfo copies still-fresh entries onto incomplete Episode objects, and Initialize turns
 * the whole tree into sorted Series objects. Changes made after construction reach disk only when
 * Save is called again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Garrovel.Xmltv.KissCon.GUI;
using Garrovel.Xmltv.KissCon.Properties;
using Garrovel.Xmltv.KissCon.Tools;
using Garrovel.Xmltv.Levenshtein;

namespace Garrovel.Xmltv.KissCon.Code {
    internal class SeriesCache {
        /// <summary>
        /// Schema version written to the root's version attribute; Load treats a missing attribute
        /// as 0 and migrates any file below this value.
        /// </summary>
        private const int CacheVersion = 1;
        private readonly string _cachePath;
        /// <summary>
        /// Root seriesList element holding series/episodes/episode children; Load assigns it before
        /// Save runs, so it is non-null once the constructor returns.
        /// </summary>
        private XElement _seriesElement;

        public SeriesCache(string path) {
            _cachePath = path;
            // Constructing a cache therefore also prunes, migrates and rewrites the file on disk.
            Load();
        }

        ~SeriesCache() {
        }

        /// <summary>
        /// Assigned only by Initialize; null until Initialize has run.
        /// </summary>
        public BindingList<Series> Series { get; private set; }


        /// <summary>
        /// Fills incomplete episodes of the given series from cached entries with the same episode
        /// name and returns series.Complete afterwards. An entry is used only if it has a timestamp
        /// no older than SeriesCacheDecayTime days, all four match attributes and imagePath, a
        /// matchSeries that is empty or passes FormCon.IsMatch against the series name, and, when
        /// present, a matchDistance that EditDistance.IsValidDistance accepts for the episode name;
        /// otherwise the episode is left unchanged.
        /// </summary>
        internal bool GetSeriesInfo(Series series) {
            XElement seriesElement = _seriesElement
                .Elements("series")
                .FirstOrDefault(s => s.Attribute("name").Value == series.Name);

            // A series with no cached entry is returned as is, without touching its episodes.
            if (seriesElement == null) {
                return series.Complete;
            }

            // Only episodes not yet complete are considered, so values already on a complete
            // episode are not overwritten from the cache.
            List<Episode> incompleteEpisodes = series.Episodes.Where(episode => !episode.Complete).ToList();
            foreach (Episode episode in incompleteEpisodes) {
                try {
                    XElement episodeElement = seriesElement.Element("episodes")
                        .Elements("episode")
                        .FirstOrDefault(e => e.Attribute("name").Value == episode.Name);
                    if (episodeElement == null) {
                        continue;
                    }
                    XAttribute attTimestamp = episodeElement.Attribute("timestamp");
                    if (attTimestamp == null) {
                        continue;
                    }

                    DateTime timestamp = Convert.ToDateTime(attTimestamp.Value);
                    // Example: with SeriesCacheDecayTime at 30, a timestamp 31 days old gives
                    // TotalDays 31 > 30 and the entry is skipped; this check only ignores entries,
                    // while Load removes them under the separate SeriesCacheEpisodeTtl limit.
                    if (DateTime.Now.Subtract(timestamp).TotalDays > Settings.Default.SeriesCacheDecayTime) {
                        //timestamp too old
                        continue;
                    }

                    if (episodeElement.Attribute("matchSeries") == null) {
                        continue;
                    }

                    if (episodeElement.Attribute("matchSeriesId") == null) {
                        continue;
                    }

                    if (episodeElement.Attribute("matchEpisode") == null) {
                        continue;
                    }

                    if (episodeElement.Attribute("matchEpisodeId") == null) {
                        continue;
                    }

                    // An empty matchSeries passes this check; Load's version upgrade sets it to
                    // empty in older files.
                    if (!string.IsNullOrEmpty(episodeElement.Attribute("matchSeries").Value)
                        && !FormCon.IsMatch(episodeElement.Attribute("matchSeries").Value, series.Name)) {
                        continue;
                    }

                    if (episodeElement.Attribute("imagePath") == null) {
                        continue;
                    }

                    if (episodeElement.Attribute("matchDistance") != null) {
                        int distance = Convert.ToInt32(episodeElement.Attribute("matchDistance").Value);
                        if (!EditDistance.IsValidDistance(distance, episode.Name)) {
                            continue;
                        }
                    }

                    // seasonNumber and episodeNumber are read without a null check;
                    // UpdateEpisodeInternal writes both on every update, so entries it created
                    // carry them.
                    episode.SeasonNumber = Convert.ToInt32(episodeElement.Attribute("seasonNumber").Value);
                    episode.EpisodeNumber = Convert.ToInt32(episodeElement.Attribute("episodeNumber").Value);
                    episode.ImagePath = episodeElement.Attribute("imagePath").Value;
                    episode.TVDBSeries = episodeElement.Attribute("matchSeries").Value;
                    episode.TVDBEpisode = episodeElement.Attribute("matchEpisode").Value;
                    episode.TVDBSeriesId = Convert.ToInt32(episodeElement.Attribute("matchSeriesId").Value);
                    episode.TVDBEpisodeId = Convert.ToInt32(episodeElement.Attribute("matchEpisodeId").Value);
                    if (episodeElement.Attribute("matchDistance") != null) {
                        episode.MatchDistance = Convert.ToInt32(episodeElement.Attribute("matchDistance").Value);
                    }

                    // Called after every field is assigned, so UpdateRows sees the full set of
                    // copied values.
                    episode.UpdateRows();
                }
                catch (Exception ex) {
                    // Any parse or lookup failure aborts the whole loop: it is written to the
                    // console and rethrown to the caller.
                    if (Debugger.IsAttached) {
                        Debugger.Break();
                    }

                    Console.WriteLine(ex);
                    throw;
                }
            }

            return series.Complete;
        }

        /// <summary>
        /// Builds one Series per series element, with Episode objects carrying whichever cached
        /// attributes are present, sorts episodes and series by name, stores the list in Series and
        /// returns it. Unlike GetSeriesInfo, no freshness or match checks are applied here, so
        /// every entry left after Load's pruning is exposed.
        /// </summary>
        internal BindingList<Series> Initialize() {
            try {
                List<Series> serieslist = new List<Series>();

                IEnumerable<XElement> XseriesList = _seriesElement.Elements("series");
                foreach (XElement Xseries in XseriesList) {
                    Series series = new Series(Xseries.Attribute("name").Value);
                    List<Episode> episodeList = new List<Episode>();
                    // Each series element is expected to have an episodes child;
                    // UpdateEpisodeInternal creates one together with each new series.
                    foreach (XElement Xepisode in Xseries.Element("episodes").Elements("episode")) {
                        Episode episode = new Episode
                        {
                            Name = Xepisode.Attribute("name").Value,
                        };

                        XAttribute attSeasonNumber = Xepisode.Attribute("seasonNumber");
                        if (attSeasonNumber != null) {
                            episode.SeasonNumber = Convert.ToInt32(attSeasonNumber.Value);
                        }

                        XAttribute attEpisodeNumber = Xepisode.Attribute("episodeNumber");
                        if (attEpisodeNumber != null) {
                            episode.EpisodeNumber = Convert.ToInt32(attEpisodeNumber.Value);
                        }

                        XAttribute attImagePath = Xepisode.Attribute("imagePath");
                        if (attImagePath != null) {
                            episode.ImagePath = attImagePath.Value;
                        }

                        XAttribute attMatchSeries = Xepisode.Attribute("matchSeries");
                        if (attMatchSeries != null) {
                            episode.TVDBSeries = attMatchSeries.Value;
                        }

                        XAttribute attMatchSeriesId = Xepisode.Attribute("matchSeriesId");
                        if (attMatchSeriesId != null) {
                            episode.TVDBSeriesId = Convert.ToInt32(attMatchSeriesId.Value);
                        }

                        XAttribute attMatchEpisode = Xepisode.Attribute("matchEpisode");
                        if (attMatchEpisode != null) {
                            episode.TVDBEpisode = attMatchEpisode.Value;
                        }

                        XAttribute attMatchEpisodeId = Xepisode.Attribute("matchEpisodeId");
                        if (attMatchEpisodeId != null) {
                            episode.TVDBEpisodeId = Convert.ToInt32(attMatchEpisodeId.Value);
                        }

                        XAttribute attMatchDistance = Xepisode.Attribute("matchDistance");
                        if (attMatchDistance != null) {
                            episode.MatchDistance = Convert.ToInt32(attMatchDistance.Value);
                        }

                        episodeList.Add(episode);
                    }
                    series.Episodes = new SortableBindingList<Episode>(episodeList.OrderBy(episode => episode.Name).ToList());
                    serieslist.Add(series);
                }
                Series = new BindingList<Series>(serieslist.OrderBy(series => series.Name).ToList());
                return Series;
            }
            catch (Exception ex) {
                if (Debugger.IsAttached) {
                    Debugger.Break();
                }

                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// Reads the cache file if present, removes entries older than SeriesCacheEpisodeTtl days
        /// or without a timestamp, removes series left with no episodes, upgrades files below
        /// CacheVersion, then saves. A file that can't be read or processed is moved aside and
        /// replaced by an empty seriesList root, so the cache starts empty instead of failing.
        /// </summary>
        internal void Load() {
            try {
                if (File.Exists(_cachePath)) {
                    try {
                        _seriesElement = XElement.Load(_cachePath);
                        int version = _seriesElement.Attribute("version") == null ? 0 : Convert.ToInt32(_seriesElement.Attribute("version").Value);

                        IEnumerable<XElement> seriesElements = _seriesElement.Elements("series");
                        // ToList snapshots the children because Remove is called while iterating;
                        // removing nodes during a live LINQ to XML query can end the enumeration
                        // early.
                        foreach (XElement seriesElement in seriesElements.ToList()) {
                            XElement episodesElement = seriesElement.Element("episodes");
                            if (episodesElement == null) {
                                continue;
                            }
                            foreach (XElement episodeElement in episodesElement.Elements("episode").ToList()) {
                                try {
                                    XAttribute attrTimestamp = episodeElement.Attribute("timestamp");
                                    // Example: with SeriesCacheEpisodeTtl at 90, an entry stamped
                                    // 100 days ago gives TotalDays 100 > 90 and is removed.
                                    if (attrTimestamp == null
                                        || DateTime.Now.Subtract(Convert.ToDateTime(attrTimestamp.Value)).TotalDays >
                                        Settings.Default.SeriesCacheEpisodeTtl) {
                                        episodeElement.Remove();
                                    }
                                }
                                catch (Exception ex) {
                                    // A timestamp that can't be parsed is logged and that entry
                                    // kept; pruning continues with the next episode.
                                    if (Debugger.IsAttached) {
                                        Debugger.Break();
                                    }

                                    Console.WriteLine(ex);
                                    continue;
                                }
                            }
                            // A series whose episodes were all pruned is dropped; a series without
                            // an episodes element was skipped above and stays.
                            if (!episodesElement.HasElements) {
                                seriesElement.Remove();
                            }
                        }

                        // Upgrade to version 1: match names are cleared and both id attributes are
                        // added as 0, so GetSeriesInfo's attribute checks pass for these entries
                        // while UpdateEpisodeInternal can later set real ids, as it only writes
                        // ids above 0.
                        if (version < CacheVersion) {
                            foreach (XElement seriesElement in seriesElements) {
                                foreach (XElement episodeElement in seriesElement.Element("episodes").Elements("episode")) {
                                    XAttribute attMatchSeries = episodeElement.Attribute("matchSeries");
                                    if (attMatchSeries != null) {
                                        attMatchSeries.SetValue(string.Empty);
                                    }
                                    XAttribute attMatchEpisode = episodeElement.Attribute("matchEpisode");
                                    if (attMatchEpisode != null) {
                                        attMatchEpisode.SetValue(string.Empty);
                                    }
                                    episodeElement.Add(new XAttribute("matchSeriesId", 0));
                                    episodeElement.Add(new XAttribute("matchEpisodeId", 0));
                                }
                            }
                            version = CacheVersion;
                            // Recording the new version in the root means the upgrade runs only
                            // once, after Save below writes it out.
                            _seriesElement.SetAttributeValue("version", version);
                        }
                    }
                    catch (Exception ex) {
                        // Any failure while reading, pruning or upgrading lands here: the file is
                        // renamed to the cache path plus .err, replacing an older .err file, and
                        // _seriesElement is reset so a fresh root is created below.
                        if (Debugger.IsAttached) {
                            Debugger.Break();
                        }

                        Debug.WriteLine(ex);
                        _seriesElement = null;
                        string errFile = _cachePath + ".err";
                        if (File.Exists(errFile)) {
                            File.Delete(errFile);
                        }
                        File.Move(_cachePath, errFile);
                    }
                }
                if (_seriesElement == null) {
                    _seriesElement = new XElement("seriesList", new XAttribute("version", CacheVersion));
                }
                // Runs whether the file was loaded, missing or moved aside, writing the pruned and
                // upgraded tree, or the fresh empty root, back to the cache path.
                Save();
            }
            catch (Exception ex) {
                if (Debugger.IsAttached) {
                    Debugger.Break();
                }

                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// Writes the tree to a side file at the cache path plus .test, reloads that file to check
        /// it parses, and only then replaces the cache file with it and deletes the side file. A
        /// failure in the check or the replacement is written to the console and not rethrown; a
        /// failure while writing the side file is rethrown.
        /// </summary>
        internal void Save() {
            try {
                FileInfo tempFile = new FileInfo(_cachePath + ".test");
                _seriesElement.Save(tempFile.FullName);

                try {
                    XElement.Load(tempFile.FullName);
                    if (File.Exists(_cachePath)) {
                        File.Delete(_cachePath);
                    }
                    tempFile.CopyTo(_cachePath, true);
                    tempFile.Delete();
                }
                catch (Exception ex) {
                    if (Debugger.IsAttached) {
                        Debugger.Break();
                    }

                    Console.WriteLine(ex);
                }
            }
            catch (Exception ex) {
                if (Debugger.IsAttached) {
                    Debugger.Break();
                }

                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// Records a result for one episode in the in-memory tree only; Save must be called to
        /// persist it. Blank series or episode names are ignored, and null strings become empty so
        /// UpdateEpisodeInternal's blank checks leave the stored attributes alone.
        /// </summary>
        internal void UpdateEpisode(string seriesName, string episodeName,
            int seasonNumber, int episodeNumber,
            string matchSeriesName, int matchSeriesId, string matchEpisodeName, int matchEpisodeId,
            int matchDistance,
            string imagePath) {
            try {
                if (string.IsNullOrWhiteSpace(seriesName) || string.IsNullOrWhiteSpace(episodeName)) {
                    return;
                }

                UpdateEpisodeInternal(seriesName, episodeName,
                    seasonNumber, episodeNumber,
                    matchSeriesName ?? string.Empty, matchSeriesId, matchEpisodeName ?? string.Empty, matchEpisodeId,
                    matchDistance,
                    imagePath ?? string.Empty);
            }
            catch (Exception ex) {
                if (Debugger.IsAttached) {
                    Debugger.Break();
                }

                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// Finds or creates the series and episode elements, stamps the episode with the current
        /// time, writes season and episode numbers unconditionally, and writes the other values
        /// only when they carry information: non-blank names, ids above 0, a distance above -1 and
        /// a non-blank image path. Passing -1 as matchDistance or 0 as an id therefore keeps
        /// whatever the entry already holds.
        /// </summary>
        private void UpdateEpisodeInternal(string seriesName, string episodeName,
            int seasonNumber, int episodeNumber,
            string matchSeriesName, int matchSeriesId, string matchEpisodeName, int matchEpisodeId,
            int matchDistance,
            string imagePath) {
            try {
                // Names are passed through ToXPath before being placed in the predicate; a new
                // series gets an empty episodes element so the episode lookup below and Initialize
                // find one.
                XElement seriesElement = _seriesElement.XPathSelectElement("series[@name=" + seriesName.ToXPath() + "]");
                if (seriesElement == null) {
                    seriesElement = new XElement("series", new XAttribute("name", seriesName),
                        new XElement("episodes"));
                    _seriesElement.Add(seriesElement);
                }
                XElement episodeElement = seriesElement.XPathSelectElement("episodes/episode[@name=" + episodeName.ToXPath() + "]");
                if (episodeElement == null) {
                    episodeElement = new XElement("episode", new XAttribute("name", episodeName));
                    seriesElement.XPathSelectElement("episodes").Add(episodeElement);
                }

                // Refreshing the timestamp restarts both the decay check in GetSeriesInfo and the
                // TTL pruning in Load for this entry.
                episodeElement.SetAttributeValue("timestamp", DateTime.Now);
                episodeElement.SetAttributeValue("seasonNumber", seasonNumber);
                episodeElement.SetAttributeValue("episodeNumber", episodeNumber);

                if (!string.IsNullOrWhiteSpace(matchSeriesName)) {
                    episodeElement.SetAttributeValue("matchSeries", matchSeriesName);
                }

                if (matchSeriesId > 0) {
                    episodeElement.SetAttributeValue("matchSeriesId", matchSeriesId);
                }

                if (!string.IsNullOrWhiteSpace(matchEpisodeName)) {
                    episodeElement.SetAttributeValue("matchEpisode", matchEpisodeName);
                }

                if (matchEpisodeId > 0) {
                    episodeElement.SetAttributeValue("matchEpisodeId", matchEpisodeId);
                }


                if (matchDistance > -1) {
                    episodeElement.SetAttributeValue("matchDistance", matchDistance);
                }

                // Image rule: an empty stored path takes the new one; otherwise the new path
                // replaces it when TheTvDbImageFirst is set, or when it contains a '/'. Example:
                // with the setting off and a stored 'a.jpg', 'b.jpg' is ignored while 'x/b.jpg'
                // replaces it.
                if (string.IsNullOrWhiteSpace(imagePath)) {
                    return;
                }

                XAttribute attImagePath = episodeElement.Attribute("imagePath");
                if (attImagePath == null || string.IsNullOrWhiteSpace(attImagePath.Value)) {
                    episodeElement.SetAttributeValue("imagePath", imagePath);
                }
                else if (Settings.Default.TheTvDbImageFirst) {
                    episodeElement.SetAttributeValue("imagePath", imagePath);
                }
                else {
                    if (imagePath.Contains("/")) {
                        episodeElement.SetAttributeValue("imagePath", imagePath);
                    }
                }
            }
            catch (Exception ex) {
                if (Debugger.IsAttached) {
                    Debugger.Break();
                }

                Console.WriteLine(ex);
                throw;
            }
        }
    }
}
