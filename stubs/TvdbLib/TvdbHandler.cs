// Stands in for TheTVDB's client library TvdbLib and for TheTVDB's service: it reads series and
// episodes from XML files (one per series) in the folder of its cache provider.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TvdbLib.Cache;
using TvdbLib.Data;

namespace TvdbLib.Cache
{
    /// <summary>
    /// The folder with the series files.
    /// </summary>
    public class XmlCacheProvider
    {
        public XmlCacheProvider(string rootFolder)
        {
            RootFolder = rootFolder;
        }

        public string RootFolder { get; private set; }
    }
}

namespace TvdbLib
{
    /// <summary>
    /// Answers searches and series requests from the files &lt;series id="…" name="…"
    /// language="de"&gt;&lt;episode id="…" name="…" season="…" number="…" dvdSeason="…"
    /// dvdNumber="…" firstAired="yyyy-MM-dd" banner="…" language="de"/&gt;&lt;/series&gt;.
    /// </summary>
    public class TvdbHandler
    {
        private readonly XmlCacheProvider _cache;

        public TvdbHandler(XmlCacheProvider cache, string apiKey)
        {
            _cache = cache;
        }

        public bool IsCacheInitialised { get; private set; }

        public void InitCache()
        {
            Directory.CreateDirectory(_cache.RootFolder);
            IsCacheInitialised = true;
        }

        /// <summary>
        /// Only marks the cache closed: the files are read on every request anyway.
        /// </summary>
        public void CloseCache()
        {
            IsCacheInitialised = false;
        }

        /// <summary>
        /// Series whose name contains the given one, ignoring case.
        /// </summary>
        public List<TvdbSearchResult> SearchSeries(string name)
        {
            return LoadAll()
                .Where(series => series.SeriesName.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0)
                .Select(series => new TvdbSearchResult { Id = series.Id, SeriesName = series.SeriesName, Language = series.Language })
                .ToList();
        }

        /// <summary>
        /// The series with that id in the language of its file, or null.
        /// </summary>
        public TvdbSeries GetSeries(int seriesId, TvdbLanguage language, bool loadEpisodes, bool loadActors, bool loadBanners, bool useZipped)
        {
            var result = LoadAll().FirstOrDefault(series => series.Id == seriesId);
            if (result != null && !loadEpisodes)
                result.Episodes.Clear();
            return result;
        }

        private IEnumerable<TvdbSeries> LoadAll()
        {
            if (!Directory.Exists(_cache.RootFolder))
                return Enumerable.Empty<TvdbSeries>();
            return Directory.GetFiles(_cache.RootFolder, "*.xml")
                .Select(XElement.Load)
                .Where(root => root.Name == "series")
                .Select(Parse)
                .ToList();
        }

        private static TvdbSeries Parse(XElement root)
        {
            var series = new TvdbSeries
            {
                Id = (int)root.Attribute("id"),
                SeriesName = (string)root.Attribute("name"),
                Language = new TvdbLanguage((string)root.Attribute("language") ?? TvdbLanguage.DefaultLanguage.Abbriviation)
            };
            series.Episodes = root.Elements("episode").Select(element => new TvdbEpisode
            {
                Id = (int)element.Attribute("id"),
                EpisodeName = (string)element.Attribute("name"),
                SeasonNumber = (int?)element.Attribute("season") ?? -1,
                EpisodeNumber = (int?)element.Attribute("number") ?? -1,
                DvdSeason = (int?)element.Attribute("dvdSeason") ?? -1,
                DvdEpisodeNumber = (double?)element.Attribute("dvdNumber") ?? -1,
                FirstAired = element.Attribute("firstAired") == null
                    ? DateTime.MinValue
                    : DateTime.ParseExact(element.Attribute("firstAired").Value, "yyyy-MM-dd", CultureInfo.InvariantCulture),
                BannerPath = (string)element.Attribute("banner"),
                Language = element.Attribute("language") == null ? series.Language : new TvdbLanguage(element.Attribute("language").Value)
            }).ToList();
            return series;
        }
    }
}
