using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Garrovel.Xmltv.KissCon.Daten;
using Garrovel.Xmltv.KissCon.GUI;
using Garrovel.Xmltv.KissCon.Properties;
using Garrovel.Xmltv.KissCon.Tools;
using TvdbLib;
using TvdbLib.Cache;
using TvdbLib.Data;

namespace Garrovel.Xmltv.KissCon.Code
{
    /// <summary>
    /// A series of the guide with its episodes, completed from the local series cache and
    /// TheTVDB. Complete once every episode is complete.
    /// </summary>
    internal class Series
    {
        private static TvdbHandler _tvDb;
        private static SeriesCache _localSeriesCache;

        #region ctor

        internal Series(string name)
        {
            Name = name;
            Episodes = new SortableBindingList<Episode>();
        }

        /// <summary>
        /// Rows are grouped by GetKey: rows with series info by season and episode, the others
        /// by original title.
        /// </summary>
        internal Series(string name, IEnumerable<tvdatenDataSet.TVDatenRow> rows)
            : this(name)
        {
            foreach (var group in rows.GroupBy(row => row.GetKey()))
            {
                var first = group.First();
                Episodes.Add(first.HatSerienInfo
                    ? new Episode(this, first.Herstellungsjahr, first.Staffel, first.Folge, group)
                    : new Episode(this, first.Originaltitel, group));
            }
        }

        #endregion ctor

        #region Properties

        /// <summary>
        /// Created once over the folder "TheTVDB" in the KissCon data folder.
        /// </summary>
        internal static TvdbHandler TvDb
        {
            get
            {
                if (_tvDb == null)
                {
                    _tvDb = new TvdbHandler(new XmlCacheProvider(Path.Combine(FormCon.ApplicationDataInfo.FullName, "TheTVDB")), "YOUR_TVDB_API_KEY");
                    _tvDb.InitCache();
                }
                return _tvDb;
            }
        }

        internal static SeriesCache LocalSeriesCache
        {
            get { return _localSeriesCache ?? (_localSeriesCache = new SeriesCache(FormCon.SeriesCachePath)); }
        }

        /// <summary>
        /// TV-Movie-Name -&gt; TheTVDB-Name; the settings grid edits this list.
        /// </summary>
        internal static List<Pair> NameReplacements { get; } = new List<Pair>();

        public string Name { get; private set; }

        public SortableBindingList<Episode> Episodes { get; set; }

        public bool Complete
        {
            get { return Episodes.All(episode => episode.Complete); }
        }

        public bool AllEpisodesHaveMatches
        {
            get { return Episodes.All(episode => episode.HasMatch); }
        }

        /// <summary>
        /// Episodes with a match of all episodes, e.g. "3/4".
        /// </summary>
        public string MatchRate
        {
            get { return Episodes.Count(episode => episode.HasMatch) + "/" + Episodes.Count; }
        }

        #endregion Properties

        /// <summary>
        /// Adds the pairs of the file &lt;seriesMapping&gt;&lt;pair search="…" replace="…" /&gt;
        /// whose Search is not listed yet. A missing file adds nothing.
        /// </summary>
        internal static void LoadNameReplacements(string path)
        {
            if (!File.Exists(path))
                return;
            foreach (var element in XElement.Load(path).Elements("pair"))
            {
                var search = (string)element.Attribute("search");
                if (NameReplacements.All(pair => pair.Search != search))
                    NameReplacements.Add(new Pair { Search = search, Replace = (string)element.Attribute("replace") });
            }
        }

        internal static void SaveNameReplacements(string path)
        {
            new XElement("seriesMapping",
                NameReplacements.Select(pair => new XElement("pair",
                    new XAttribute("search", pair.Search ?? string.Empty),
                    new XAttribute("replace", pair.Replace ?? string.Empty)))).Save(path);
        }

        /// <summary>
        /// Local cache first, then TheTVDB (when UpdateWithTheTvDb): by the cached ids, else by
        /// name or season and episode in the matching series. What stays missing is reported.
        /// </summary>
        internal void Update()
        {
            try
            {
                LocalSeriesCache.GetSeriesInfo(this);
                if (Settings.Default.UpdateWithTheTvDb && !Complete)
                {
                    foreach (var episode in Episodes.Where(episode => !episode.Complete && episode.HasTvDbIds))
                        episode.UpdateByTvDbIds(TvDb);

                    var open = Episodes.Where(episode => !episode.Complete).ToList();
                    if (open.Any())
                    {
                        var matchedSeries = GetMatchedSeries();
                        foreach (var episode in open)
                            episode.Update(TvDb, matchedSeries);
                    }
                }

                foreach (var episode in Episodes.Where(episode => !episode.Complete))
                    FormCon.BackgroundWorkerTransform?.ReportProgress(60, $"  [!] ({(episode.SeasonNumber > -1 ? $"S{episode.SeasonNumber}E{episode.EpisodeNumber}" : "-")}) Folge: '{episode.Name}' Serie: '{Name}'");
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Console.WriteLine(ex);
                throw new Exception($"Fehler in 'Series.Update' bei Serie '{Name}'!", ex);
            }
        }

        /// <summary>
        /// The TheTVDB series for the name after NameReplacements: the ids of the TheTVDB mapping
        /// file, else the search results that IsMatch accepts (only German ones when
        /// TheTvDbOnlyGerman).
        /// </summary>
        private List<TvdbSeries> GetMatchedSeries()
        {
            var name = NameReplacements.FirstOrDefault(pair => pair.Search == Name)?.Replace ?? Name;
            var ids = LoadTheTvDbMapping()
                .Where(mapping => mapping.Name == Name || mapping.Name == name)
                .Select(mapping => mapping.Id)
                .ToList();
            if (!ids.Any())
                ids = TvDb.SearchSeries(name)
                    .Where(result => FormCon.IsMatch(result.SeriesName, name) &&
                                     (!Settings.Default.TheTvDbOnlyGerman || result.Language.Abbriviation == "de"))
                    .Select(result => result.Id)
                    .ToList();
            return ids.Distinct()
                .Select(id => TvDb.GetSeries(id, TvdbLanguage.DefaultLanguage, true, false, false, true))
                .Where(series => series != null)
                .ToList();
        }

        /// <summary>
        /// Reads &lt;theTvDbMapping&gt;&lt;series name="TV-Movie-Name" id="TheTVDB-Id" /&gt; from
        /// FormCon.TheTvDbMappingPath; a missing file gives none.
        /// </summary>
        private static List<SeriesMapping> LoadTheTvDbMapping()
        {
            if (!File.Exists(FormCon.TheTvDbMappingPath))
                return new List<SeriesMapping>();
            return XElement.Load(FormCon.TheTvDbMappingPath).Elements("series")
                .Select(element => new SeriesMapping { Name = (string)element.Attribute("name"), Id = (int)element.Attribute("id") })
                .ToList();
        }
    }
}
