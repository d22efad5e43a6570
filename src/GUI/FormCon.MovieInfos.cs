/*
 * Checks that every genre in the generated XMLTV file has a mapping, copies the file to its
 * configured target, and fills in poster and rating data for films from a local cache and
 * TheMovieDB. All three methods belong to the form's background transform work. They report
 * progress and errors through backgroundWorkerTransform, using -1 as the progress value for error
 * messages. They return false on failure instead of throwing. CheckDvbLinkMapping also loads the
 * XMLTV file into the shared _xmltvDocument field and refills _unmappedGenre. ExtendMovieInfos
 * changes movie rows in place and sets _movieInfo to the number of films still incomplete.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using Garrovel.Xmltv.KissCon.Code;
using Garrovel.Xmltv.KissCon.Daten;
using TMDbLib.Client;

namespace Garrovel.Xmltv.KissCon.GUI
{
    public partial class FormCon : Form
    {
        #region Methoden

        /// <summary>
        /// Collects every distinct category in the XMLTV file that has no keyword in the mapping
        /// file. Each such category is written to the unmapped file, including hidden ones. Only
        /// categories not listed in the hidden file are reported and added to _unmappedGenre.
        /// Returns false if the mapping file is missing or any step throws.
        /// </summary>
        private bool CheckDvbLinkMapping()
        {
            try
            {
                // The UseDvbLink setting decides whether the DVBLink mapping path or the local
                // mapping path is checked.
                string sXmlPath = Properties.Settings.Default.UseDvbLink ? MappingsPath : LocalMappingPath;
                if (!File.Exists(sXmlPath))
                {
                    backgroundWorkerTransform.ReportProgress(-1, string.Format("Mapping-Datei nicht gefunden! {0}", sXmlPath));
                    return false;
                }

                XmlDocument mappingDocument = new XmlDocument();
                mappingDocument.Load(sXmlPath);
                // Only keyword texts are compared, so a category counts as mapped when its exact
                // text appears in any keyword element. The comparison is case-sensitive.
                List<string> mappedCategories = mappingDocument.GetElementsByTagName("keyword").Cast<XmlNode>().Select(node => node.InnerText).Distinct().ToList();
                XmlDocument unmappedDocument = new XmlDocument();
                unmappedDocument.AppendChild(unmappedDocument.CreateElement("unmapped"));

                // Replaces the shared document with a fresh load of the XMLTV file, so later steps
                // see the current file contents.
                _xmltvDocument = new XmlDocument();
                _xmltvDocument.Load(XmltvFilePath);
                var categories = _xmltvDocument.GetElementsByTagName("category").Cast<XmlNode>().Select(node => node.InnerText).Distinct().OrderBy(genre => genre).ToList();

                // With no hidden file, the list stays empty and every unmapped category gets
                // reported.
                List<string> hidden = new List<string>();
                if (File.Exists(HiddenPath))
                {
                    XmlDocument hiddenDocument = new XmlDocument();
                    hiddenDocument.Load(HiddenPath);
                    hidden = hiddenDocument.GetElementsByTagName("keyword").Cast<XmlNode>().Select(node => node.InnerText).ToList();
                }

                // Cleared before each check, so the list holds only the result of the latest run.
                _unmappedGenre.Clear();
                foreach (string category in categories.Where(category => !mappedCategories.Contains(category)))
                {
                    unmappedDocument.DocumentElement.AppendChild(unmappedDocument.CreateElement("keyword")).InnerText = category;
                    if (!hidden.Contains(category))
                    {
                        backgroundWorkerTransform.ReportProgress(96, string.Format(" kein Mapping für Genre: {0}", category));
                        _unmappedGenre.Add(category);
                    }
                }

                // The old unmapped file is always removed. A new one is written only when at least
                // one category is unmapped, so an absent file means everything was mapped.
                if (File.Exists(UnmappedPath))
                    File.Delete(UnmappedPath);
                if (unmappedDocument.DocumentElement.HasChildNodes)
                    unmappedDocument.Save(UnmappedPath);
                return true;
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached)
                    Debugger.Break();
                backgroundWorkerTransform.ReportProgress(-1, e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Copies the XMLTV file into the configured directory under the configured file name,
        /// overwriting any existing file. The target directory is not created. If it is missing,
        /// the error message names where the file still lies.
        /// </summary>
        private bool CopyXmltv2Destination()
        {
            try
            {
                if (!Directory.Exists(Properties.Settings.Default.XmltvPath))
                {
                    backgroundWorkerTransform.ReportProgress(-1, string.Format("Zielverzeichnis '{0}' ist nicht vorhanden! Datei liegt unter '{1}'", Properties.Settings.Default.XmltvPath, XmltvFilePath));
                    return false;
                }

                File.Copy(XmltvFilePath, Path.Combine(Properties.Settings.Default.XmltvPath, Properties.Settings.Default.XmltvFileName), true);
                return true;
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached)
                    Debugger.Break();
                backgroundWorkerTransform.ReportProgress(-1, e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Completes films in three passes: first the local cache, then up to four TheMovieDB
        /// searches per remaining film, then an optional conversion of ratings. Matches are taken
        /// only when the chosen result has a poster. Matched rows get a poster URL and a negative
        /// rating, and are moved from Rows to CompleteRows. A null film list counts as success.
        /// </summary>
        private bool ExtendMovieInfos()
        {
            try
            {
                backgroundWorkerTransform.ReportProgress(65, "Liste der Filme einlesen...");
                var movies = GetAllMovies();
                if (movies == null)
                    return true;
                backgroundWorkerTransform.ReportProgress(65, $">> verbleibend -> Filme: {movies.Count(movie => !movie.Complete)}");

                backgroundWorkerTransform.ReportProgress(60, "Filminfos aus lokalem Cache auslesen...");
                // Cache hits are applied first, so only films the cache could not complete are
                // queried online.
                Movie.LocalMovieCache.GetMovieInfos(movies);
                backgroundWorkerTransform.ReportProgress(65, $">> verbleibend -> Filme: {movies.Count(movie => !movie.Complete)}");

                backgroundWorkerTransform.ReportProgress(65, "Filminfos von TheMovieDB.com abfragen...");
                IWebProxy proxy;
                if (Properties.Settings.Default.UseProxy)
                {
                    proxy = WebRequest.DefaultWebProxy;
                    // With a proxy enabled, the system default proxy is used with the credentials
                    // of the current Windows user.
                    proxy.Credentials = CredentialCache.DefaultCredentials;
                }
                else
                    proxy = null;
                var tmdbClient = new TMDbClient("YOUR_TMDB_API_KEY", false, "api.themoviedb.org", null, proxy)
                {
                    DefaultLanguage = "de"
                };

                // Simple rate limit: at most 30 searches per 10-second window. For example, the
                // 31st search waits until 10 seconds have passed since lastReset, then counts as
                // the first search of a new window. The same block is repeated before each of the
                // four searches.
                int queryCounter = 0;
                DateTime lastReset = DateTime.Now;
                foreach (var movie in movies.Where(movie => !movie.Complete))
                {
                    if (++queryCounter > 30)
                    {
                        backgroundWorkerTransform.ReportProgress(65, "Warten bis neue Anfragen an TheMovieDB gestellt werden können...");
                        while (DateTime.Now.Subtract(lastReset).TotalSeconds < 10)
                        {
                            // Keeps the message loop running while this thread polls every 50 ms.
                            Application.DoEvents();
                            Thread.Sleep(50);
                        }
                        queryCounter = 1;
                        lastReset = DateTime.Now;
                    }
                    // Suche auf Film-Name
                    bool primaryLanguage = true;
                    TMDbLib.Objects.General.SearchContainer<TMDbLib.Objects.Search.SearchMovie> queryResult = null;
                    try
                    {
                        var task = tmdbClient.SearchMovieAsync(movie.Name, "de");
                        // If the wait times out, queryResult stays null and the film is reported
                        // as failed. An exception from the search, whether raised directly or
                        // wrapped by Wait, skips the film.
                        if (task.Wait(Properties.Settings.Default.TmDbWaitAsync))
                            queryResult = task.Result;
                    }
                    catch (Exception ex)
                    {
                        backgroundWorkerTransform.ReportProgress(-1, $"Fehler beim Abfragen der Filmdaten von '{movie.Name}'!" + Environment.NewLine + ex);
                        continue;
                    }

                    if (queryResult == null)
                    {
                        backgroundWorkerTransform.ReportProgress(-1, $"Fehler beim Abfragen der Filmdaten von '{movie.Name}'");
                        continue;
                    }

                    // Falls back to the original title only when the German search found nothing
                    // usable (no results, or none with a poster) and an original title exists.
                    if ((queryResult.Results == null || !queryResult.Results.Any() || queryResult.Results.All(result => string.IsNullOrWhiteSpace(result.PosterPath))) && !string.IsNullOrWhiteSpace(movie.OriginalName))
                    {
                        // Suche auf Original-Name
                        if (++queryCounter > 30)
                        {
                            backgroundWorkerTransform.ReportProgress(65, "Warten bis neue Anfragen an TheMovieDB gestellt werden können...");
                            while (DateTime.Now.Subtract(lastReset).TotalSeconds < 10)
                            {
                                Application.DoEvents();
                                Thread.Sleep(50);
                            }
                            queryCounter = 1;
                            lastReset = DateTime.Now;
                        }
                        try
                        {
                            var task = tmdbClient.SearchMovieAsync(movie.OriginalName, "de");
                            // On a timeout, the earlier German result is kept in queryResult and
                            // is checked again below.
                            if (task.Wait(Properties.Settings.Default.TmDbWaitAsync))
                                queryResult = task.Result;
                        }
                        catch (Exception ex)
                        {
                            backgroundWorkerTransform.ReportProgress(-1, $"Fehler beim Abfragen der Filmdaten von '{movie.OriginalName}'!" + Environment.NewLine + ex);
                            continue;
                        }
                        if (queryResult == null || queryResult.Results == null || !queryResult.Results.Any() || queryResult.Results.All(result => string.IsNullOrWhiteSpace(result.PosterPath)))
                        {
                            // Suche auf Original-Name (primaerSprache=en)
                            if (++queryCounter > 30)
                            {
                                backgroundWorkerTransform.ReportProgress(65, "Warten bis neue Anfragen an TheMovieDB gestellt werden können...");
                                while (DateTime.Now.Subtract(lastReset).TotalSeconds < 10)
                                {
                                    Application.DoEvents();
                                    Thread.Sleep(50);
                                }
                                queryCounter = 1;
                                lastReset = DateTime.Now;
                            }
                            try
                            {
                                // Last original-title attempt, in English. primaryLanguage becomes
                                // false only when this search completes, and such matches are not
                                // written to the cache.
                                var task = tmdbClient.SearchMovieAsync(movie.OriginalName, "en");
                                if (task.Wait(Properties.Settings.Default.TmDbWaitAsync))
                                {
                                    queryResult = task.Result;
                                    primaryLanguage = false;
                                }
                            }
                            catch (Exception ex)
                            {
                                backgroundWorkerTransform.ReportProgress(-1, $"Fehler beim Abfragen der Filmdaten von '{movie.OriginalName}'!" + Environment.NewLine + ex);
                                continue;
                            }
                        }
                    }
                    if (queryResult == null || queryResult.Results == null || !queryResult.Results.Any() || queryResult.Results.All(result => string.IsNullOrWhiteSpace(result.PosterPath)))
                    {
                        // Suche auf Split-Name
                        string splitName = Properties.Settings.Default.SeriesNameSplitPatterns.OfType<string>().Where(pattern => movie.Name.Contains(pattern)).Aggregate(movie.Name, (current, pattern) => current.Replace(pattern, " "));
                        if (movie.Name != splitName)
                        {
                            if (++queryCounter > 30)
                            {
                                backgroundWorkerTransform.ReportProgress(65, "Warten bis neue Anfragen an TheMovieDB gestellt werden können...");
                                while (DateTime.Now.Subtract(lastReset).TotalSeconds < 10)
                                {
                                    Application.DoEvents();
                                    Thread.Sleep(50);
                                }
                                queryCounter = 1;
                                lastReset = DateTime.Now;
                            }
                            try
                            {
                                var task = tmdbClient.SearchMovieAsync(splitName, "de");
                                if (task.Wait(Properties.Settings.Default.TmDbWaitAsync))
                                {
                                    queryResult = task.Result;
                                    // A result from the split name counts as German again, so it
                                    // may be cached even after an English attempt.
                                    primaryLanguage = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                backgroundWorkerTransform.ReportProgress(-1, $"Fehler beim Abfragen der Filmdaten von '{splitName}'!" + Environment.NewLine + ex);
                                continue;
                            }
                        }
                    }

                    // Results without posters still pass here. The poster check is made per year
                    // group below.
                    if (queryResult == null || queryResult.Results == null || !queryResult.Results.Any())
                        continue;
                    // Rows are grouped by production year so that each year can pick its own
                    // closest search result. GroupBy reads all rows before yielding the first
                    // group, so rows can be removed from movie.Rows inside the loop.
                    foreach (var group in movie.Rows.GroupBy(row => row.Herstellungsjahr))
                    {
                        // An empty year is treated as the current year. A non-numeric year throws,
                        // and the outer catch ends the whole method with false.
                        int movieYear = string.IsNullOrWhiteSpace(group.Key) ? DateTime.Now.Year : Convert.ToInt32(group.Key);
                        List<TMDbLib.Objects.Search.SearchMovie> queryResults;
                        try
                        {
                            // Orders results by distance to the production year. A missing release
                            // date counts as year 0, so such results sort near the end. For
                            // example, with year 1999, a 2001 result (distance 2) comes before a
                            // 1990 result (distance 9). Equal distances keep TheMovieDB's order.
                            queryResults = queryResult.Results.OrderBy(result => Math.Abs(movieYear - (result.ReleaseDate?.Year ?? 0))).ToList();
                        }
                        catch (Exception ex)
                        {
                            if (Debugger.IsAttached)
                                Debugger.Break();
                            Debug.WriteLine(ex);
                            throw;
                        }
                        if (!queryResults.Any())
                            continue;
                        var firstSearchResult = queryResults.First();
                        if (string.IsNullOrWhiteSpace(firstSearchResult.PosterPath))
                            continue;
                        if (primaryLanguage)
                            try
                            {
                                // Cached under the broadcast name and year, with "-" standing in
                                // for an empty year. A missing release year is stored as -1. A
                                // cache failure is only reported, and the rows are still
                                // completed.
                                Movie.LocalMovieCache.UpdateMovie(movie.Name, string.IsNullOrWhiteSpace(group.Key) ? "-" : group.Key, firstSearchResult.Title, firstSearchResult.ReleaseDate?.Year ?? -1, 0, firstSearchResult.PosterPath, firstSearchResult.VoteAverage, firstSearchResult.VoteCount);
                            }
                            catch (Exception ex)
                            {
                                if (Debugger.IsAttached)
                                    Debugger.Break();
                                Console.WriteLine(ex);
                                _backgroundWorkerTransform.ReportProgress(-1, $"Beim Aktualisieren des Caches ist ein Fehler aufgetreten! Film: {movie.Name} ({group.Key})");
                            }
                        foreach (var row in group)
                        {
                            // The poster replaces an existing image only when TmDbImageFirst is
                            // set. Otherwise, only rows without an image get the poster.
                            // TmDbImageRoot receives the quality as placeholder 0 and the poster
                            // path as placeholder 1.
                            if (!string.IsNullOrWhiteSpace(firstSearchResult.PosterPath) && (Properties.Settings.Default.TmDbImageFirst || string.IsNullOrWhiteSpace(row.Bilddateiname)))
                                row.Bilddateiname = string.Format(Properties.Settings.Default.TmDbImageRoot, Properties.Settings.Default.TmDbImageQuality, firstSearchResult.PosterPath);

                            if (Properties.Settings.Default.TmDbUseVote && firstSearchResult.VoteCount >= Properties.Settings.Default.TmDbMinVoteCount)
                                row.Interessant = -Convert.ToInt32(firstSearchResult.VoteAverage * 10);
                            movie.Rows.Remove(row);
                            movie.CompleteRows.Add(row);
                        }
                    }
                    // Whatever is left in Rows found no usable match, and is listed for each year.
                    foreach (var group in movie.Rows.GroupBy(row => row.Herstellungsjahr))
                        backgroundWorkerTransform.ReportProgress(65, string.Format("  [!] ({0}) Film: '{1}' [{2}] auf {3}", group.Key, group.First().Sendung, group.First().Herstellungsland, group.First().SenderKennung));
                }
                // Saved once after all queries, so new cache entries are written even when some
                // films failed.
                Movie.LocalMovieCache.Save();
                _movieInfo = movies.Count(movie => !movie.Complete);
                if (Properties.Settings.Default.TmDbVoteConvert2Wmc)
                {
                    // Vereinheitliche Einträge mit Vote-Bewertung W-MC
                    foreach (var row in movies.SelectMany(movie => movie.CompleteRows).Where(row => row.Interessant < 0))
                    {
                        // Reverses the scaling: -73 gives 7.3. The first threshold that the value
                        // falls below picks the step. A value at or above TmDbVoteMin40 gives -80.
                        double dVote = row.Interessant * -0.1;
                        if (dVote < Properties.Settings.Default.TmDbVoteMin05) row.Interessant = 0;
                        else if (dVote < Properties.Settings.Default.TmDbVoteMin10) row.Interessant = -10;
                        else if (dVote < Properties.Settings.Default.TmDbVoteMin15) row.Interessant = -20;
                        else if (dVote < Properties.Settings.Default.TmDbVoteMin20) row.Interessant = -30;
                        else if (dVote < Properties.Settings.Default.TmDbVoteMin25) row.Interessant = -40;
                        else if (dVote < Properties.Settings.Default.TmDbVoteMin30) row.Interessant = -50;
                        else if (dVote < Properties.Settings.Default.TmDbVoteMin35) row.Interessant = -60;
                        else if (dVote < Properties.Settings.Default.TmDbVoteMin40) row.Interessant = -70;
                        else row.Interessant = -80;
                    }
                }
                backgroundWorkerTransform.ReportProgress(65, $">> verbleibend -> Filme: {movies.Count(movie => !movie.Complete)}");
                return true;
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached)
                    Debugger.Break();
                backgroundWorkerTransform.ReportProgress(-1, e.ToString());
                return false;
            }
        }
        #endregion
    }
}
