/*
 * Runs one conversion of an MDB TV-guide database into an XMLTV file and maintains the mapping
 * files around it. GenerateXmltv starts a BackgroundWorker whose DoWork calls the steps in a fixed
 * order: reset, optional external update, DataSet fill, series and movie details, optional EIT
 * genre swap, XML export, XSLT transform, DTD check, copy to the target folder and genre mapping
 * check. Each step reports through ReportProgress, which feeds the bound message list, the trace
 * log, a final summary and optional mails. Other internal methods load and save the genre, EIT and
 * TheTVDB settings, sharing the static Category.AllShows list with the run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Xsl;
using Garrovel.Xmltv.KissCon.Daten;
using Garrovel.Xmltv.KissCon.Daten.tvdatenDataSetTableAdapters;
using Garrovel.Xmltv.KissCon.Properties;
using Garrovel.Xmltv.KissCon.Tools;
using Microsoft.Win32;
using TMDbLib.Client;
using Application = System.Windows.Forms.Application;

namespace Garrovel.Xmltv.KissCon.Code
{
    /// <summary>
    /// Holds the typed DataSet, the worker and the per-run results (error text, unmapped genres,
    /// counters); these results stay on the instance until the next Initialize or mapping check
    /// replaces them.
    /// </summary>
    public class KissContext
    {

        /// <summary>
        /// Registry key read for two values: DBDatei, the database file FillDataSet opens, and
        /// ProgrammPath, the folder UpdateClickFinder looks in first for the updater.
        /// </summary>
        private const string TvmRegistryKey =
            @"HKEY_CURRENT_USER\software\classes\virtualstore\machine\software\wow6432node\ewe\tvghost\gemeinsames";

        /// <summary>
        /// Static although assigned in each constructor, so the worker of the most recently created
        /// instance is the one BackgroundWorkerTransform exposes and the one every step reports
        /// through.
        /// </summary>
        private static BackgroundWorker _backgroundWorkerTransform;
        private static string _defaultSeriesMappingPath;
        /// <summary>
        /// Collects the text of error messages during a run; ReportProgress puts it at the top of
        /// the final summary and uses its length to choose between the error and the success mail.
        /// Initialize clears it.
        /// </summary>
        private readonly StringBuilder _errorMessage = new StringBuilder();

        private readonly bool _isHidden;
        private readonly SenderTableAdapter senderTableAdapter;
        private readonly tvdatenDataSet tvdatenDataSet;
        private readonly TVDatenTableAdapter tVDatenTableAdapter;

        /// <summary>
        /// Genres found in the XMLTV file without a mapping and not hidden; filled by
        /// CheckDvbLinkMapping, listed in the summary and used for the unmapped-genre mail.
        /// </summary>
        private readonly List<string> _unmappedGenre = new List<string>();
        /// <summary>
        /// Trace source named KissCon; where its messages end up depends on the listeners
        /// configured for that name.
        /// </summary>
        internal static TraceSource Log { get; } = new TraceSource("KissCon");

        private List<Category> _categories = new List<Category>();
        /// <summary>
        /// These counters start at -1 and keep it when their step does not run or fails before
        /// counting, so the summary then shows -1 for them.
        /// </summary>
        private int _episodesWithoutInfo = -1;
        private int _episodesWithoutPicture = -1;
        private string _logMessages = string.Empty;
        private int _movieInfo = -1;
        private int _seriesWithoutInfo = -1;

        /// <summary>
        /// Last XMLTV document loaded; CheckDvbLinkMapping, ValidateXmltv and InitializeMappings
        /// each reload it from disk before use.
        /// </summary>
        private XmlDocument _xmltvDocument;
        private TableAdapterManager tableAdapterManager;

        /// <summary>
        /// Wires the worker's three events to this instance and creates the DataSet and adapters;
        /// connection strings are set later by FillDataSet. The data folder is created here, so the
        /// path properties below point into an existing folder after construction.
        /// </summary>
        public KissContext()
        {
            // WorkerReportsProgress must be true, otherwise every ReportProgress call in the steps
            // throws InvalidOperationException.
            _backgroundWorkerTransform = new BackgroundWorker {WorkerReportsProgress = true};
            _backgroundWorkerTransform.DoWork += backgroundWorkerTransform_DoWork;
            _backgroundWorkerTransform.ProgressChanged += backgroundWorkerTransform_ProgressChanged;
            _backgroundWorkerTransform.RunWorkerCompleted += backgroundWorkerTransform_RunWorkerCompleted;
            tvdatenDataSet = new tvdatenDataSet();
            tableAdapterManager = new TableAdapterManager();
            tVDatenTableAdapter = new TVDatenTableAdapter();
            senderTableAdapter = new SenderTableAdapter();
            tvdatenDataSet.DataSetName = "tvdatenDataSet";
            tvdatenDataSet.SchemaSerializationMode = SchemaSerializationMode.IncludeSchema;
            CheckDirectory(ApplicationDataInfo.FullName);
        }

        /// <summary>
        /// Built anew on each access from the machine-wide application data folder plus KissCon;
        /// every cache, mapping and output path below is combined from it.
        /// </summary>
        internal static DirectoryInfo ApplicationDataInfo => new DirectoryInfo(
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "KissCon"));

        internal static BackgroundWorker BackgroundWorkerTransform => _backgroundWorkerTransform;

        /// <summary>
        /// The cache and mapping paths below all lie in the data folder under file names taken from
        /// the settings.
        /// </summary>
        internal static string MovieCachePath => Path.Combine(ApplicationDataInfo.FullName,
            Settings.Default.MovieInfoFileName);

        internal static string SeriesCachePath => Path.Combine(ApplicationDataInfo.FullName,
            Settings.Default.SeriesInfoFileName);

        internal static string TheTvDbMappingPath => Path.Combine(ApplicationDataInfo.FullName,
            Settings.Default.TheTvDbMappingFileName);

        internal static string SeriesMappingPath => Path.Combine(ApplicationDataInfo.FullName,
            Settings.Default.SeriesMappingFileName);

        /// <summary>
        /// Resolves the bundled series mapping file next to the running assembly on first use and
        /// keeps it in the static field; later calls return the cached path.
        /// </summary>
        internal static string DefaultSeriesMappingPath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_defaultSeriesMappingPath))
                {
                    var executableInfo = new FileInfo(Assembly.GetExecutingAssembly().Location);
                    _defaultSeriesMappingPath = Path.Combine(executableInfo.Directory.FullName,
                        Settings.Default.SeriesMappingFileName);
                }

                return _defaultSeriesMappingPath;

            }
        }
        /// <summary>
        /// Finds the folder holding the MDB file: a custom folder wins when it contains the file;
        /// otherwise the copies under the roaming application data folder and the program files
        /// folder are compared and the folder of the newer one is returned.
        /// </summary>
        private DirectoryInfo ClickFinderInfo
        {
            get
            {
                try
                {
                    var clickFinderTvDataFile = Path.Combine(Settings.Default.CustomClickfinderPath,
                        Settings.Default.MdbName);
                    if (!string.IsNullOrWhiteSpace(Settings.Default.CustomClickfinderPath) &&
                        File.Exists(clickFinderTvDataFile)) return new DirectoryInfo(Settings.Default.CustomClickfinderPath);

                    var availableFiles = new List<FileInfo>();
                    clickFinderTvDataFile = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                        Settings.Default.ClickFinderSubTree,
                        Settings.Default.MdbName);
                    if (File.Exists(clickFinderTvDataFile)) availableFiles.Add(new FileInfo(clickFinderTvDataFile));
                    clickFinderTvDataFile = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                        Settings.Default.ClickFinderSubTree, Settings.Default.MdbName);
                    if (File.Exists(clickFinderTvDataFile)) availableFiles.Add(new FileInfo(clickFinderTvDataFile));

                    // Ordering by last write time and taking the last element picks the newer
                    // candidate; with no candidate latestFile is null, the next line throws, and
                    // the catch rethrows after breaking into an attached debugger.
                    var latestFile = availableFiles.OrderBy(info => info.LastWriteTimeUtc).LastOrDefault();
                    return latestFile.Directory;
                }
                catch (Exception e)
                {
                    if (Debugger.IsAttached) Debugger.Break();
                    Debug.WriteLine(e);
                    throw;
                }
            }
        }

        /// <summary>
        /// Bound to the UI; Write2Progress appends each reported message whose progress is -1 or
        /// higher.
        /// </summary>
        public BindingList<ProgressMessage> ProgressMessages { get; } = new BindingList<ProgressMessage>();

        internal List<Category> Categories => _categories;

        /// <summary>
        /// Genres listed in this file are still written to the unmapped file but are neither
        /// reported nor counted.
        /// </summary>
        internal string HiddenPath => Path.Combine(ApplicationDataInfo.FullName, Settings.Default.HiddenFileName);

        internal string EitPath => Path.Combine(ApplicationDataInfo.FullName, Settings.Default.EitMappingFileName);

        internal string LocalMappingPath => Path.Combine(ApplicationDataInfo.FullName,
            Settings.Default.MappingsFileName);

        internal FileInfo LogFileInfo => new FileInfo(Path.Combine(ApplicationDataInfo.FullName, @"KissCon.log"));

        /// <summary>
        /// Combines the configured subtree and file name; when the result is not rooted it is
        /// placed under the 32-bit program files folder, and a rooted setting is used as is. With
        /// UseDvbLink this path is checked instead of LocalMappingPath.
        /// </summary>
        internal string MappingsPath
        {
            get
            {
                var mappingSubPath = Path.Combine(Settings.Default.MappingsPathSubTree,
                    Settings.Default.MappingsFileName);
                if (!Path.IsPathRooted(mappingSubPath))
                    mappingSubPath = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
                        mappingSubPath);
                return mappingSubPath;
            }
        }

        internal BindingList<TvmCategory> TvmCategories { get; } = new BindingList<TvmCategory>();

        private string TheTvDbConfigPath => Path.Combine(ApplicationDataInfo.FullName,
            Settings.Default.TheTvDbConfigFileName);

        /// <summary>
        /// Intermediate XML written by WriteDataSet2Xml and read as input by Transform2Xmltv.
        /// </summary>
        private string TvdatenXmlPath => Path.Combine(ApplicationDataInfo.FullName,
            Settings.Default.RawXmlFileName);

        private string UnmappedPath =>
            Path.Combine(ApplicationDataInfo.FullName, Settings.Default.UnmappedFileName);

        /// <summary>
        /// XMLTV output in the data folder; copied to XmltvPath near the end of a run and read by
        /// the mapping check and InitializeMappings.
        /// </summary>
        private string XmltvFilePath =>
            Path.Combine(ApplicationDataInfo.FullName, Settings.Default.XmltvFileName);

        /// <summary>
        /// Adds one allow or deny rule to the folder's access list with container and object
        /// inheritance, so subfolders and files created later get the same right. Any failure only
        /// goes to debug output, and the caller continues without the rule.
        /// </summary>
        private static void AddDirectorySecurity(string FileName, string Account, FileSystemRights Rights,
            AccessControlType ControlType)
        {
            try
            {
                var info = new DirectoryInfo(FileName);
                var directorySecurity = info.GetAccessControl();
                directorySecurity.AddAccessRule(new FileSystemAccessRule(Account, Rights,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None,
                    ControlType));
                info.SetAccessControl(directorySecurity);
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Debug.WriteLine(e);
            }
        }

        /// <summary>
        /// Ensures the folder exists and grants the built-in Users group Modify on it, so cache and
        /// output files can be written later under other accounts.
        /// </summary>
        private void CheckDirectory(string path)
        {
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
            try
            {
                // The group is named through its well-known SID and translated to an account name,
                // because the localized name of the Users group differs between Windows language
                // versions.
                var sid = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
                var ntAccount = sid.Translate(typeof(NTAccount));
                AddDirectorySecurity(path, ntAccount.ToString(), FileSystemRights.Modify, AccessControlType.Allow);
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Debug.WriteLine(e);
            }
        }

        /// <summary>
        /// Writes an information event to the trace source; a failing listener is swallowed so
        /// logging never stops a run.
        /// </summary>
        internal static void Write2Log(string message)
        {
            try
            {
                Log.TraceEvent(TraceEventType.Information, 0, message);
            }
            catch (Exception)
            {
                if (Debugger.IsAttached) Debugger.Break();
            }
        }

        /// <summary>
        /// Copies the EIT genre template from the program folder into the data folder when no copy
        /// exists there or overwrite is true. A missing template or a copy error is shown in a
        /// message box instead of being thrown.
        /// </summary>
        internal void LoadDefaultEitMapping(bool overwrite = false)
        {
            try
            {
                var eitPathTemplate = Path.Combine(Application.StartupPath, Settings.Default.EitMappingFileName);
                if (File.Exists(eitPathTemplate))
                {
                    // Overwrite is also passed to File.Copy, so an existing target is only
                    // replaced when it was requested.
                    if (!File.Exists(EitPath) | overwrite)
                    {
                        File.Copy(eitPathTemplate, EitPath, overwrite);
                        // With SurroundCategory each name attribute gets the surround character on
                        // both sides, e.g. Krimi with # becomes #Krimi#, matching the surrounded
                        // category names that LoadEit and MapTvmGenre2EitGenre compare against.
                        // This only happens at copy time, so an existing copy is left as it is.
                        if (Settings.Default.SurroundCategory)
                        {
                            var eitMapping = XDocument.Load(EitPath);
                            foreach (
                                var attribute in
                                    eitMapping.Descendants("tvmGenre")
                                        .Select(genre => genre.Attribute("name")))
                                attribute.Value =
                                    $"{Settings.Default.SurroundCategoryChar}{attribute.Value}{Settings.Default.SurroundCategoryChar}";
                            eitMapping.Save(EitPath);
                        }
                    }
                }
                else
                {
                    MessageBox.Show(@"Kein Template für EIT-Genres gefunden!" + Environment.NewLine +
                                    eitPathTemplate);
                }
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached) Debugger.Break();
                MessageBox.Show($@"EIT-Template-Datei konnte nicht kopiert werden!{Environment.NewLine}{e}");
            }

        }

        /// <summary>
        /// Compares the genres used in the generated XMLTV file with the keyword elements of the
        /// mapping file. Every unmapped genre goes into the unmapped file; only those not in the
        /// hidden file are reported and kept in _unmappedGenre. Returns false when the mapping file
        /// is missing or anything fails, which ends the run as aborted.
        /// </summary>
        private bool CheckDvbLinkMapping()
        {
            try
            {
                // With UseDvbLink the shared mappings file is checked, otherwise the local one;
                // DoWork calls this only when one of the two applies.
                var mappingPath = Settings.Default.UseDvbLink ? MappingsPath : LocalMappingPath;
                if (!File.Exists(mappingPath))
                {
                    _backgroundWorkerTransform.ReportProgress(-1,
                        $@"Mapping-Datei nicht gefunden! {mappingPath}");
                    return false;
                }
                var mappings = new XmlDocument();
                mappings.Load(mappingPath);
                var mappedCategories =
                    mappings.GetElementsByTagName("keyword").Cast<XmlNode>().Select(node => node.InnerText).Distinct()
                        .ToList();
                var unmappedDocument = new XmlDocument();
                unmappedDocument.AppendChild(unmappedDocument.CreateElement("unmapped"));
                // Reads the XMLTV file that Transform2Xmltv wrote, so the check reflects the final
                // output.
                _xmltvDocument = new XmlDocument();
                _xmltvDocument.Load(XmltvFilePath);
                var xmlCategories =
                    _xmltvDocument.GetElementsByTagName("category").Cast<XmlNode>().Select(node => node.InnerText)
                        .Distinct()
                        .OrderBy(genre => genre)
                        .ToList();
                var hiddenGenres = new List<string>();
                if (File.Exists(HiddenPath))
                {
                    var hiddenDocument = new XmlDocument();
                    hiddenDocument.Load(HiddenPath);
                    hiddenGenres =
                        hiddenDocument.GetElementsByTagName("keyword").Cast<XmlNode>().Select(node => node.InnerText)
                            .ToList();
                }
                // Cleared per check so the summary and the unmapped-genre mail only list genres of
                // the current file.
                _unmappedGenre.Clear();
                foreach (var category in xmlCategories.Where(category => !mappedCategories.Contains(category)))
                {
                    // Example: categories Krimi and Sport with only Krimi mapped and Sport hidden:
                    // Sport is written to the unmapped file but not reported and not added to
                    // _unmappedGenre.
                    unmappedDocument.DocumentElement.AppendChild(unmappedDocument.CreateElement("keyword")).InnerText =
                        category;
                    if (!hiddenGenres.Contains(category))
                    {
                        _backgroundWorkerTransform.ReportProgress(96,
                            $@" kein Mapping für Genre: {category}");
                        _unmappedGenre.Add(category);
                    }
                }
                // The old unmapped file is always removed and only written again when at least one
                // genre is unmapped, so a missing file means every genre is mapped.
                if (File.Exists(UnmappedPath)) File.Delete(UnmappedPath);
                if (unmappedDocument.DocumentElement.HasChildNodes) unmappedDocument.Save(UnmappedPath);
                return true;
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                _backgroundWorkerTransform.ReportProgress(-1, ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Copies the XMLTV file into the configured target folder, replacing an existing file; a
        /// missing folder is reported with the local file location and returns false, which ends
        /// the run before the mapping check.
        /// </summary>
        private bool CopyXmltv2Destination()
        {
            try
            {
                if (!Directory.Exists(Settings.Default.XmltvPath))
                {
                    _backgroundWorkerTransform.ReportProgress(-1,
                        $"Zielverzeichnis '{Settings.Default.XmltvPath}' ist nicht vorhanden! Datei liegt unter '{XmltvFilePath}'");
                    return false;
                }
                File.Copy(XmltvFilePath, Path.Combine(Settings.Default.XmltvPath, Settings.Default.XmltvFileName),
                    true);
                return true;
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                _backgroundWorkerTransform.ReportProgress(-1, ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Adds poster and vote details to movie rows. Movies are filled from the local cache
        /// first, then each still incomplete one is searched on TheMovieDB with up to four queries,
        /// each fallback used while no result has a poster. Matches update the cache and the rows,
        /// and matched rows move from Rows to CompleteRows. Returns false only on an unexpected
        /// error, which DoWork reports without stopping the run.
        /// </summary>
        private bool ExtendMovieInfos()
        {
            try
            {
                _backgroundWorkerTransform.ReportProgress(65, "Liste der Filme einlesen...");
                var allMovies = GetAllMovies();
                if (allMovies == null) return true;
                _backgroundWorkerTransform.ReportProgress(65, $">> verbleibend -> Filme: {allMovies.Count(movie => !movie.Complete)}");
                _backgroundWorkerTransform.ReportProgress(60, "Filminfos aus lokalem Cache auslesen...");
                Movie.LocalMovieCache.GetMovieInfos(allMovies);
                _backgroundWorkerTransform.ReportProgress(65, $">> verbleibend -> Filme: {allMovies.Count(movie => !movie.Complete)}");
                _backgroundWorkerTransform.ReportProgress(65, "Filminfos von TheMovieDB.com abfragen...");
                // The system default proxy is used only when UseProxy is set, authenticated with
                // the current user's credentials; otherwise the client gets no proxy.
                var proxy2Use = Settings.Default.UseProxy ? WebRequest.DefaultWebProxy : null;
                if (proxy2Use != null) proxy2Use.Credentials = CredentialCache.DefaultCredentials;
                var tmDbApiClient = new TMDbClient("YOUR_TMDB_API_KEY", proxy: proxy2Use)
                {DefaultLanguage = "de"};
                // downloadCounter and lastDownloadCycleStart form a window limiting requests to 30
                // per 10 seconds, shared by all four query kinds below.
                var downloadCounter = 0;
                var lastDownloadCycleStart = DateTime.Now;

                foreach (var movie in allMovies.Where(movie => !movie.Complete))
                {
                    #region Limitierung der Abrufe von TMDB

                    // Counted before each request: the 31st request waits until 10 seconds after
                    // the window start, then opens a new window counting itself as request 1.
                    // Example: 31 requests within 4 seconds make the 31st wait about 6 seconds,
                    // polling every 50 ms.
                    if (++downloadCounter > 30)
                    {
                        _backgroundWorkerTransform.ReportProgress(65,
                            "Warten bis neue Anfragen an TheMovieDB gestellt werden können...");
                        while (DateTime.Now.Subtract(lastDownloadCycleStart).TotalSeconds < 10)
                        {
                            Application.DoEvents();
                            Thread.Sleep(50);
                        }
                        downloadCounter = 1;
                        lastDownloadCycleStart = DateTime.Now;
                    }

                    #endregion

                    // Decides whether the local cache is updated; only a completed English search
                    // clears it, so results found that way change the rows but not the cache.
                    var useMovieName = true;
                    TMDbLib.Objects.General.SearchContainer<TMDbLib.Objects.Search.SearchMovie> movieSearch = null;
                    try
                    {
                        var searchTask = tmDbApiClient.SearchMovieAsync(movie.Name, "de");
                        // Wait returns false once the TmDbWaitAsync timeout passes without a
                        // result; movieSearch then stays null and the movie is skipped with an
                        // error message.
                        if (searchTask.Wait(Settings.Default.TmDbWaitAsync)) movieSearch = searchTask.Result;
                    }
                    catch (Exception searchException)
                    {
                        _backgroundWorkerTransform.ReportProgress(-1,
                            "Fehler beim Abfragen der Filmdaten von '" + movie.Name + "'!" + Environment.NewLine + searchException);
                        // An exception ends the work for this movie only; the loop goes on with
                        // the next one.
                        continue;
                    }

                    if (movieSearch == null)
                    {
                        _backgroundWorkerTransform.ReportProgress(-1, $"Fehler beim Abfragen der Filmdaten von '{movie.Name}'");
                        continue;
                    }

                    // ggf. Suche mit dem Original-Titel versuchen
                    if ((movieSearch == null || movieSearch.Results == null ||
                        !movieSearch.Results.Any() || movieSearch.Results.All(result => String.IsNullOrWhiteSpace(result.PosterPath))) &&
                        !string.IsNullOrWhiteSpace(movie.OriginalName))
                    {
                        #region Limitierung der Abrufe von TMDB

                        // This second query runs when the search by title found no results or none
                        // with a poster, and an original title exists; it searches the original
                        // title in German.
                        if (++downloadCounter > 30)
                        {
                            _backgroundWorkerTransform.ReportProgress(65,
                                "Warten bis neue Anfragen an TheMovieDB gestellt werden können...");
                            while (DateTime.Now.Subtract(lastDownloadCycleStart).TotalSeconds < 10)
                            {
                                Application.DoEvents();
                                Thread.Sleep(50);
                            }
                            downloadCounter = 1;
                            lastDownloadCycleStart = DateTime.Now;
                        }

                        #endregion

                        try
                        {
                            var searchTask = tmDbApiClient.SearchMovieAsync(movie.OriginalName, "de");
                            // On a timeout movieSearch keeps the result of the first search, so
                            // the checks below still see that earlier set.
                            if (searchTask.Wait(Settings.Default.TmDbWaitAsync)) movieSearch = searchTask.Result;
                        }
                        catch (Exception searchException)
                        {
                            _backgroundWorkerTransform.ReportProgress(-1,
                                "Fehler beim Abfragen der Filmdaten von '" + movie.OriginalName + "'!" + Environment.NewLine + searchException);
                            continue;
                        }

                        // wenn immer noch kein Ergebnis, dann englischen Titel versuchen
                        if (movieSearch  == null || movieSearch.Results == null || !movieSearch.Results.Any() ||
                            movieSearch.Results.All(result => String.IsNullOrWhiteSpace(result.PosterPath)))
                        {
                            #region Limitierung der Abrufe von TMDB

                            // Third query: when the original title in German also gave nothing
                            // with a poster, the original title is searched in English.
                            if (++downloadCounter > 30)
                            {
                                _backgroundWorkerTransform.ReportProgress(65,
                                    "Warten bis neue Anfragen an TheMovieDB gestellt werden können...");
                                while (DateTime.Now.Subtract(lastDownloadCycleStart).TotalSeconds < 10)
                                {
                                    Application.DoEvents();
                                    Thread.Sleep(50);
                                }
                                downloadCounter = 1;
                                lastDownloadCycleStart = DateTime.Now;
                            }

                            #endregion                            

                            try
                            {
                                var searchTask = tmDbApiClient.SearchMovieAsync(movie.OriginalName, "en");
                                if (searchTask.Wait(Settings.Default.TmDbWaitAsync))
                                {
                                    movieSearch = searchTask.Result;
                                    // Only a completed English search replaces the result and
                                    // clears useMovieName; a timeout keeps the previous result and
                                    // flag.
                                    useMovieName = false;
                                }
                            }
                            catch (Exception searchException)
                            {
                                _backgroundWorkerTransform.ReportProgress(-1,
                                    "Fehler beim Abfragen der Filmdaten von '" + movie.OriginalName + "'!" + Environment.NewLine + searchException);
                                continue;
                            }
                        }
                    }

                    // The title split below runs whenever the current result set still has no
                    // poster, whether or not the fallbacks above ran.
                    if (movieSearch == null || movieSearch.Results == null || !movieSearch.Results.Any() ||
                        movieSearch.Results.All(result => String.IsNullOrWhiteSpace(result.PosterPath)))
                    {
                        // wenn immer noch kein Ergebnis, den Titel anhand der Clickfinder-Formatierung splitten und wandeln
                        var shortName =
                            Settings.Default.SeriesNameSplitPatterns.OfType<string>()
                                .Where(pattern => movie.Name.Contains(pattern))
                                .Aggregate(movie.Name, (current, pattern) => current.Replace(pattern, " "));

                        // shortName replaces each configured split pattern found in the title by a
                        // space; with a pattern ' - ', 'Name - Teil 2' becomes 'Name Teil 2'. Only
                        // a changed title is searched, in German, and a completed search sets
                        // useMovieName back to true.
                        if (movie.Name != shortName)
                        {
                            #region Limitierung der Abrufe von TMDB

                            if (++downloadCounter > 30)
                            {
                                _backgroundWorkerTransform.ReportProgress(65,
                                    "Warten bis neue Anfragen an TheMovieDB gestellt werden können...");
                                while (DateTime.Now.Subtract(lastDownloadCycleStart).TotalSeconds < 10)
                                {
                                    Application.DoEvents();
                                    Thread.Sleep(50);
                                }
                                downloadCounter = 1;
                                lastDownloadCycleStart = DateTime.Now;
                            }

                            #endregion                        
                
                            try
                            {
                                var searchTask = tmDbApiClient.SearchMovieAsync(shortName, "de");
                                if (searchTask.Wait(Settings.Default.TmDbWaitAsync))
                                {
                                    movieSearch = searchTask.Result;
                                    useMovieName = true;
                                }
                            }
                            catch (Exception searchException)
                            {
                                _backgroundWorkerTransform.ReportProgress(-1,
                                    "Fehler beim Abfragen der Filmdaten von '" + shortName + "'!" + Environment.NewLine + searchException);
                                continue;
                            }
                        }
                    }
                    // Unlike the checks above, a set whose results all lack posters still passes
                    // here; such sets are then skipped per year group because the best result has
                    // no PosterPath.
                    if (movieSearch == null || movieSearch.Results == null || !movieSearch.Results.Any()) continue;

                    // Rows are handled per production year, so one title broadcast as different
                    // productions can match different results.
                    foreach (var yearGroup in movie.Rows.GroupBy(row => row.Herstellungsjahr))
                    {
                        // An empty year is compared as the current year; a non-numeric year makes
                        // Convert throw outside the inner try, so the outer catch ends the whole
                        // movie step with false.
                        var movieYear = string.IsNullOrWhiteSpace(yearGroup.Key)
                            ? DateTime.Now.Year
                            : Convert.ToInt32(yearGroup.Key);
                        List<TMDbLib.Objects.Search.SearchMovie> searchResults;
                        try
                        {
                            // Results are ordered by the distance between production and release
                            // year, a missing release date counting as year 0. Example: year 1999
                            // with results from 2001, 1998 and one undated gives 1998 (1), 2001
                            // (2), then the undated one (1999).
                            searchResults =
                                movieSearch.Results.OrderBy(
                                    result => Math.Abs(movieYear - (result.ReleaseDate.HasValue ? result.ReleaseDate.Value.Year :  0))).ToList();
                        }
                        catch (Exception e)
                        {
                            if (Debugger.IsAttached) Debugger.Break();
                            Debug.WriteLine(e);
                            throw;
                        }

                        if (!searchResults.Any())
                        {
                            continue;
                        }
                        // Only the closest result is used; if it has no poster the group stays in
                        // Rows, even when a farther result has one.
                        var bestSearchResult = searchResults.First();
                        if (string.IsNullOrWhiteSpace(bestSearchResult.PosterPath))
                        {
                            continue;
                        }
                        if (useMovieName)
                        {
                            try
                            {
                                // The cache entry is keyed by broadcast name and year, with - for
                                // an empty year; a missing release date is stored as -1.
                                Movie.LocalMovieCache.UpdateMovie(movie.Name,
                                    string.IsNullOrWhiteSpace(yearGroup.Key) ? "-" : yearGroup.Key,
                                    bestSearchResult.Title, bestSearchResult.ReleaseDate.HasValue ? bestSearchResult.ReleaseDate.Value.Year : -1
                                    , 0, bestSearchResult.PosterPath, bestSearchResult.VoteAverage,
                                    bestSearchResult.VoteCount);
                            }
                            catch (Exception e)
                            {
                                if (Debugger.IsAttached) Debugger.Break();
                                Console.WriteLine(e);
                                _backgroundWorkerTransform.ReportProgress(-1, "Beim Aktualisieren des Caches ist ein Fehler aufgetreten! Film: " + movie.Name + " (" + yearGroup.Key + ")");
                            }
                        }
                        // Each row gets the poster when TmDbImageFirst is set or it has none, and
                        // the vote when TmDbUseVote is set and at least TmDbMinVoteCount votes
                        // exist. Example: VoteAverage 7.3 gives 73 and Interessant -73, the
                        // negative value marking a vote for the band conversion below.
                        foreach (var row in yearGroup)
                        {
                            // Originalbild überschreiben, nur wenn kein Bild vorhanden
                            if (!string.IsNullOrWhiteSpace(bestSearchResult.PosterPath) &&
                                (Settings.Default.TmDbImageFirst ||
                                 string.IsNullOrWhiteSpace(row.Bilddateiname)
                                ))
                                row.Bilddateiname = string.Format(Settings.Default.TmDbImageRoot,
                                    Settings.Default.TmDbImageQuality,
                                    bestSearchResult.PosterPath);

                            // Interessant überschreiben, nur wenn min. Bewertungen vorhanden
                            if (Settings.Default.TmDbUseVote &&
                                bestSearchResult.VoteCount >= Settings.Default.TmDbMinVoteCount)
                                row.Interessant = -Convert.ToInt32(bestSearchResult.VoteAverage*10.0);
                            // Moving the row marks it as done; rows left in Rows are the ones
                            // reported with [!] below.
                            movie.Rows.Remove(row);
                            movie.CompleteRows.Add(row);
                        }
                    }
                    // Reports the rows still unmatched once per year, naming the first row's
                    // title, country and channel.
                    foreach (var yearGroup in movie.Rows.GroupBy(row => row.Herstellungsjahr))
                        _backgroundWorkerTransform.ReportProgress(65,
                            $"  [!] ({yearGroup.Key}) Film: '{yearGroup.First().Sendung}' [{yearGroup.First().Herstellungsland}] auf {yearGroup.First().SenderKennung}");
                }
                // The cache is saved once after all movies, so an exception before this point
                // leaves the cache unsaved.
                Movie.LocalMovieCache.Save();
                // Stored for the summary line about movies without pictures.
                _movieInfo = allMovies.Count(movie => !movie.Complete);

                #region Vote normalisieren auf WMC

                // Only the complete rows with a TMDb rating (a negative Interessant) go through
                // the bands; the others keep their Interessant.
                if (Settings.Default.TmDbVoteConvert2Wmc)
                    foreach (var row in
                        allMovies.SelectMany(movie => movie.CompleteRows).Where(row => row.Interessant < 0))
                    {
                        // Turns Interessant back into the vote and maps it into nine bands by the
                        // TmDbVoteMin thresholds: below TmDbVoteMin05 gives 0, each further
                        // threshold one more step of -10, and TmDbVoteMin40 or more gives -80.
                        // Example: -73 gives 7.3; lying between TmDbVoteMin25 and TmDbVoteMin30 it
                        // becomes -50. Transform2Xmltv passes 8 as maxStarRating in this mode.
                        var votedRating = row.Interessant * -0.1;
                        if (votedRating < Settings.Default.TmDbVoteMin05)
                            row.Interessant = 0;
                        else if (votedRating < Settings.Default.TmDbVoteMin10)
                            row.Interessant = -10;
                        else if (votedRating < Settings.Default.TmDbVoteMin15)
                            row.Interessant = -20;
                        else if (votedRating < Settings.Default.TmDbVoteMin20)
                            row.Interessant = -30;
                        else if (votedRating < Settings.Default.TmDbVoteMin25)
                            row.Interessant = -40;
                        else if (votedRating < Settings.Default.TmDbVoteMin30)
                            row.Interessant = -50;
                        else if (votedRating < Settings.Default.TmDbVoteMin35)
                            row.Interessant = -60;
                        else if (votedRating < Settings.Default.TmDbVoteMin40)
                            row.Interessant = -70;
                        else
                            row.Interessant = -80;
                    }

                #endregion

                _backgroundWorkerTransform.ReportProgress(65, $">> verbleibend -> Filme: {allMovies.Count(movie => !movie.Complete)}");
                return true;
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                _backgroundWorkerTransform.ReportProgress(-1, ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Adds series details: when TheTVDB updates are on its cache is prepared first, then every
        /// incomplete series from GetAllSeries is updated, the local series cache is saved and the
        /// remaining counts are stored for the summary. Without the TheTVDB config GetAllSeries
        /// returns null and the step returns true without work.
        /// </summary>
        private bool ExtendSeriesInfos()
        {
            try
            {
                if (Settings.Default.UpdateWithTheTvDb)
                {
                    // Reading IsCacheInitialised is done only to trigger the TheTVDB cache setup
                    // before the series are updated. The value itself is not used. The cache is
                    // closed again after the updates, also after an error.
                    _ = Series.TvDb.IsCacheInitialised;
                }
                _backgroundWorkerTransform.ReportProgress(55, "Liste der Serien und Folgen einlesen...");
                var allSeries = GetAllSeries();
                if (allSeries == null) return true;
                _backgroundWorkerTransform.ReportProgress(60, $">> verbleibend -> Serien: {allSeries.Count(series => !series.Complete)} Info:{allSeries.Sum(series => series.Episodes.Count(episode => !episode.Complete && !episode.OnlyImageMissing))} Bild:{allSeries.Sum(series => series.Episodes.Count(episode => !episode.Complete && episode.OnlyImageMissing))}");
                // Series.Update does the lookups per series; an exception stops the loop, skips
                // the save and returns false through the catch.
                foreach (var series in allSeries.Where(series => !series.Complete)) series.Update();
                Series.LocalSeriesCache.Save();

                // Episodes are counted in two groups: those missing information and those where
                // only the image is missing.
                _seriesWithoutInfo = allSeries.Count(series => !series.Complete);
                _episodesWithoutInfo = allSeries.Sum(series => series.Episodes.Count(episode => !episode.Complete && !episode.OnlyImageMissing));
                _episodesWithoutPicture = allSeries.Sum(series => series.Episodes.Count(episode => !episode.Complete && episode.OnlyImageMissing));
                _backgroundWorkerTransform.ReportProgress(60, $">> verbleibend -> Serien: {allSeries.Count(series => !series.Complete)} Info:{allSeries.Sum(series => series.Episodes.Count(episode => !episode.Complete && !episode.OnlyImageMissing))} Bild:{allSeries.Sum(series => series.Episodes.Count(episode => !episode.Complete && episode.OnlyImageMissing))}");
                return true;
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                _backgroundWorkerTransform.ReportProgress(-1, ex.ToString());
                return false;
            }
            finally
            {
                if (Settings.Default.UpdateWithTheTvDb) Series.TvDb.CloseCache();
            }
        }

        /// <summary>
        /// Loads the MDB into the DataSet and normalizes it: image names are cleared or reduced to
        /// a picture number, season and episode are parsed from descriptions and titles, and with
        /// MergeComedy2Viva two channels are merged. Returns false on any error, which ends the
        /// run.
        /// </summary>
        internal bool FillDataSet()
        {
            try
            {
                // The registry value wins when its file exists; GetValue gives null for a missing
                // key and the empty default for a missing value, and both lead to the
                // ClickFinderInfo lookup.
                var tvDataDb = Registry.GetValue(TvmRegistryKey, "DBDatei", string.Empty);
                if (tvDataDb == null || !File.Exists(tvDataDb.ToString()))
                    tvDataDb = Path.Combine(ClickFinderInfo.FullName, Settings.Default.MdbName);
                // Jet 4.0 OLE DB connection string with the file path inserted at {0}; both
                // adapters read the same file.
                const string tvDataPattern = @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0};Persist Security Info=True";
                var tvDataSource = string.Format(tvDataPattern, tvDataDb);
                tVDatenTableAdapter.Connection.ConnectionString = tvDataSource;
                senderTableAdapter.Connection.ConnectionString = tvDataSource;
                // Both tables are filled before the channel merge below, which reads TVDaten and
                // Sender.
                tVDatenTableAdapter.Fill(tvdatenDataSet.TVDaten);
                senderTableAdapter.Fill(tvdatenDataSet.Sender);
                // With RemoveClickfinderImages every image name is cleared, leaving posters to the
                // movie and series steps.
                if (Settings.Default.RemoveClickfinderImages)
                {
                    foreach (var row in tvdatenDataSet.TVDaten.Where(row => !string.IsNullOrWhiteSpace(row.Bilddateiname))) row.Bilddateiname = string.Empty;
                }
                else
                {
                    var rows = tvdatenDataSet.TVDaten.Where(row => !string.IsNullOrWhiteSpace(row.Bilddateiname) && row.Bilddateiname.Contains("-"));
                    foreach (var row in rows)
                    {
                        // Keeps the text after the last dash without .jpg; a number above 1000000
                        // becomes D1_ plus the number plus .jpg, anything else clears the name.
                        // Example: x-1234567.jpg gives D1_1234567.jpg, x-42.jpg gives an empty
                        // name.
                        var pictureName = row.Bilddateiname.Substring(row.Bilddateiname.LastIndexOf("-", StringComparison.Ordinal) + 1).Replace(".jpg", string.Empty);
                        int pictureNumber;
                        row.Bilddateiname = int.TryParse(pictureName, out pictureNumber) && pictureNumber > 1000000 ? @"D1_" + pictureName + ".jpg" : string.Empty;
                    }
                }
                
                // Runs before the merge, so series numbers are parsed on all rows, including those
                // whose channel is renamed below.
                GetAllSeriesInfoFromClickfinder();
                if (Settings.Default.MergeComedy2Viva)
                {
                    // Each pause row of the channel compared case-insensitively is removed, and
                    // that channel's row ending when the pause begins is extended by two minutes.
                    // ToList takes a snapshot first because rows are removed while iterating.
                    foreach (var noShow in 
                                            tvdatenDataSet.TVDaten.Where(
                                                row =>
                                                    row.SenderKennung.Equals("Viva", StringComparison.CurrentCultureIgnoreCase) &&
                                                    row.Sendung == "Sendepause").ToList())
                    {
                        var vivaRow = tvdatenDataSet.TVDaten.FirstOrDefault(
                            row => row.SenderKennung.Equals("Viva", StringComparison.CurrentCultureIgnoreCase) &&
                                  row.Ende == noShow.Beginn);
                        if (vivaRow != null) vivaRow.Ende = vivaRow.Ende.AddMinutes(2);
                        tvdatenDataSet.TVDaten.RemoveTVDatenRow(noShow);
                    }

                    // Pause rows of the second channel are removed without extending anything;
                    // this comparison is exact and case-sensitive.
                    foreach (var row in tvdatenDataSet.TVDaten.Where(row => row.SenderKennung == "Comedy Central" && row.Sendung == "Sendepause").ToList())
                        tvdatenDataSet.TVDaten.RemoveTVDatenRow(row);

                    // Rows of the second channel are renamed to the first channel's key only when
                    // the Sender table lists the first channel, so they never move to a channel
                    // missing from that table.
                    if (tvdatenDataSet.Sender.Any(sender => sender.SenderKennung.Equals("Viva", StringComparison.CurrentCultureIgnoreCase)))
                    {
                        foreach (var row in tvdatenDataSet.TVDaten.Where(row => row.SenderKennung == "Comedy Central")) row.SenderKennung = "VIVA";
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                _backgroundWorkerTransform.ReportProgress(-1, ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Starts the run on the worker and returns at once; RunCompleted signals the end.
        /// BackgroundWorker throws InvalidOperationException when a run is still busy.
        /// </summary>
        internal void GenerateXmltv()
        {
            _backgroundWorkerTransform.RunWorkerAsync();
        }

        /// <summary>
        /// Builds one Movie per title and channel from rows marked as film, skipping channels
        /// listed in TmDbExcludeChannels (separated by semicolons, compared case-insensitively) and
        /// rows without a title. A title on two channels yields two Movie objects; the list is
        /// sorted by name.
        /// </summary>
        private ICollection<Movie> GetAllMovies()
        {
            try
            {
                var movies = new List<Movie>();

                var channelGroups =
                    tvdatenDataSet.TVDaten.GroupBy(row => row.SenderKennung);
                foreach (var channelGroup in
                    channelGroups.Where(
                        group =>
                            !Settings.Default.TmDbExcludeChannels.ToUpper().Split(';').Contains(group.Key.ToUpper())))
                {
                    var channelSelection =
                        channelGroup.Where(row => (row.Film || row.IsFilm()) && !string.IsNullOrWhiteSpace(row.Sendung));
                    var movieGroups =
                        channelSelection.GroupBy(row => row.Sendung);
                    // Originaltitel comes from the first row of each group, so rows of one title
                    // with different original titles all use the first one's.
                    var singleMovies = movieGroups.Select(movieGroup => new Movie(movieGroup.Key, movieGroup.First().Originaltitel, movieGroup));
                    movies.AddRange(singleMovies);
                }

                return movies.OrderBy(newmovie => newmovie.Name).ToList();
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Console.WriteLine(e);
                throw;
            }
        }

        /// <summary>
        /// Parses season and episode numbers from the description and original title of every row
        /// and, with UpdateWithClickfinder, records each found episode in the local series cache,
        /// saved once at the end. A title match sets numbers only when the description gave none.
        /// </summary>
        private void GetAllSeriesInfoFromClickfinder()
        {
            try
            {
                // Title pattern: S02E05 Pilot gives season 2, episode 5 and title Pilot after
                // trimming.
                var regTitle = new Regex(@"^S(?<season>\d+)E(?<episode>\d+)(?<title>.*)");
                // Example: 3. Staffel, Folge 12: Text gives season 3, episode 12 and description
                // Text.
                var regStaffel = new Regex(@"^(?<season>\d+)\. Staffel, Folge (?<episode>\d+):(?<description>.*)");
                // The two <br><br> patterns strip a closing sentence naming episode and season, or
                // the episode only, from the description.
                var regEpisodeSaison = new Regex(@"^(?<description>.*)<br><br>Dies ist die (?<episode>\d+)\. Episode der (?<season>\d+)\. Staffel\.$");
                var regEpisode = new Regex(@"^(?<description>.*)<br><br>Dies ist die (?<episode>\d+)\. Episode\.$");
                foreach (var row in tvdatenDataSet.TVDaten)
                {
                    try
                    {
                        var description = row.Beschreibung;
                        if (!string.IsNullOrWhiteSpace(description))
                        {
                            // Tried in order: episode with season, episode only, then the prefix
                            // form of regStaffel; the first success is used.
                            var match = regEpisodeSaison.Match(description);
                            if (!match.Success)
                                match = regEpisode.Match(description);
                            if (!match.Success)
                                match = regStaffel.Match(description);
                            if (match.Success)
                            {
                                var seasonGroup = match.Groups["season"];
                                // regEpisode has no season group, so its matches get season 1.
                                row.Staffel = seasonGroup.Success ? Convert.ToInt32(seasonGroup.Value) : 1;
                                row.Folge = Convert.ToInt32(match.Groups["episode"].Value);
                                // The description is replaced by the text without the episode
                                // sentence or prefix.
                                row.Beschreibung = match.Groups["description"].Value.Trim();
                                row.HatSerienInfo = true;
                                // The cache entry gets only name, original title, numbers and
                                // image; the other values are passed as empty, 0 or -1.
                                if (Settings.Default.UpdateWithClickfinder)
                                    Series.LocalSeriesCache.UpdateEpisode(row.Sendung, row.Originaltitel,
                                        row.Staffel, row.Folge, string.Empty, 0, string.Empty, 0, -1,
                                        row.Bilddateiname);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        if (Debugger.IsAttached) Debugger.Break();
                        Console.WriteLine(e);
                        // Any parsing error, such as a number too large for Int32, is rethrown,
                        // stops the whole method and makes FillDataSet return false.
                        throw;
                    }
                    try
                    {
                        var title = row.Originaltitel;
                        if (!string.IsNullOrWhiteSpace(title))
                        {
                            var match = regTitle.Match(title);
                            if (match.Success)
                            {
                                // Numbers from the description win; the title loses its SxxEyy
                                // prefix either way.
                                if (!row.HatSerienInfo)
                                {
                                    row.Staffel = Convert.ToInt32(match.Groups["season"].Value);
                                    row.Folge = Convert.ToInt32(match.Groups["episode"].Value);
                                    row.HatSerienInfo = true;
                                }
                                row.Originaltitel = match.Groups["title"].Value.Trim();
                                if (Settings.Default.UpdateWithClickfinder)
                                    Series.LocalSeriesCache.UpdateEpisode(row.Sendung, row.Originaltitel,
                                        row.Staffel, row.Folge, string.Empty, 0, string.Empty, 0, -1,
                                        row.Bilddateiname);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        if (Debugger.IsAttached) Debugger.Break();
                        Console.WriteLine(e);
                        throw;
                    }
                }
                Series.LocalSeriesCache.Save();
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Console.WriteLine(e);
                throw;
            }
        }

        /// <summary>
        /// Prepares a run: makes sure the data folder exists and clears the collected log text and
        /// error messages.
        /// </summary>
        private bool Initialize()
        {
            try
            {
                ApplicationDataInfo.Create();
                _logMessages = string.Empty;
                _errorMessage.Clear();

                return true;
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                _backgroundWorkerTransform.ReportProgress(-1, ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Rebuilds the shared Category.AllShows list from the DataSet and returns one Category per
        /// distinct surrounded extended genre. Rows with an empty genre still create shows but no
        /// category, and a show seen under several genres collects each of those categories.
        /// </summary>
        private List<Category> LoadShows()
        {
            try
            {
                using (Clock.Measure("Sendungen einlesen"))
                {
                    Category.AllShows.Clear();

                    var categories =
                        tvdatenDataSet.TVDaten
                            .Where(row => !string.IsNullOrWhiteSpace(row.Genre))
                            .Select(row => Extensions.SurroundCategory(row.GetExtendedGenre()))
                            .Distinct()
                            .Select(cat => new Category(cat))
                            .ToList();

                    // Distinct on the anonymous type compares all four values, so one title
                    // appears once per genre and movie/series flag combination.
                    var showItems = tvdatenDataSet.TVDaten
                        .Select(row => new {row.Sendung, Category = row.GetExtendedGenre().SurroundCategory(), IsMovie = row.IsFilm(), IsSeries = row.IsSeries()})
                        .Distinct()
                        .OrderBy(x => x.Sendung)
                        .ToList();
                    #region Sendungen anlegen

                    using (Clock.Measure("Shows anlegen"))
                    {
                        foreach (var showItem in showItems)
                        {
                            try
                            {
                                Category category = null;
                                //ggf. Kategorie holen
                                try
                                {
                                    // First throws for a genre without a category, which happens
                                    // for rows with an empty genre; the exception is only printed
                                    // and the show gets a null category.
                                    category = categories.First(x => x.Name == showItem.Category);
                                }
                                catch (Exception e)
                                {
                                    Console.WriteLine(e);
                                }
                                // Shows are matched by name and the two flags; a new one is added
                                // with its category, an existing one only gains categories it does
                                // not have yet.
                                var show = Category.AllShows.FirstOrDefault(x => x.IsMatch(showItem.Sendung, showItem.IsMovie, showItem.IsSeries));

                                if (show == null)
                                {
                                    show = new Show(showItem.Sendung, showItem.IsMovie, showItem.IsSeries, category);
                                    Category.AllShows.Add(show);
                                }
                                else
                                {
                                    if (category != null && !show.Categories.Contains(category))
                                        show.Categories.Add(category);
                                }
                            }
                            catch (Exception e)
                            {
                                if (Debugger.IsAttached) Debugger.Break();
                                Console.WriteLine(e);
                                throw;
                            }
                        }
                    }

                    #endregion

                    return categories;
                }
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Console.WriteLine(e);
                throw;
            }
        }

        /// <summary>
        /// Applies the saved TheTVDB settings: listed genres are marked TheTVDB, added when
        /// missing, and listed shows get TheTvDb false or true, added to Category.AllShows when
        /// unknown. False entries are applied before true ones, so a show listed in both ends up
        /// true. A missing file changes nothing.
        /// </summary>
        private void LoadTheTvDbConfig(string path, List<Category> categories)
        {
            try
            {
                if (!File.Exists(path)) return;
                var theTvDbConfig = new XmlDocument();
                theTvDbConfig.Load(path);
                var xmlCategories =
                    theTvDbConfig.GetElementsByTagName("genre").Cast<XmlNode>().Select(node => node.InnerText)
                        .Distinct()
                        .ToList();
                foreach (var genre in xmlCategories)
                {
                    var cat = categories.FirstOrDefault(c => c.Name == genre);
                    if (cat == null)
                    {
                        cat = new Category(genre);
                        categories.Add(cat);
                    }
                    cat.TheTVDB = true;
                }

                // isMovie and isSeries are read with bool.Parse; a missing attribute or a value
                // other than True or False throws and is rethrown.
                foreach (var showFalse in theTvDbConfig.DocumentElement.SelectNodes("seriesFalse/serie").Cast<XmlNode>()
                    .Select(node => new Show(node.InnerText, bool.Parse(node.Attributes["isMovie"].Value), bool.Parse(node.Attributes["isSeries"].Value), false)))
                {
                    if (Category.AllShows.Any(x => x.IsMatch(showFalse))) Category.AllShows.First(x => x.IsMatch(showFalse)).TheTvDb = false;
                    else Category.AllShows.Add(showFalse);
                }
                foreach (var showTrue in theTvDbConfig.DocumentElement.SelectNodes("seriesTrue/serie").Cast<XmlNode>()
                    .Select(node => new Show(node.InnerText, bool.Parse(node.Attributes["isMovie"].Value), bool.Parse(node.Attributes["isSeries"].Value), true)))
                {
                    if (Category.AllShows.Any(x => x.IsMatch(showTrue))) Category.AllShows.First(x => x.IsMatch(showTrue)).TheTvDb = true;
                    else Category.AllShows.Add(showTrue);
                }
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Debug.WriteLine(e);
                throw;
            }
        }

        /// <summary>
        /// Writes each category's name and chosen EIT genre value to the EIT mapping file in the
        /// format LoadEit reads. The old file is removed first and nothing is written when there
        /// are no categories. Errors are shown in a message box and then rethrown.
        /// </summary>
        internal void SaveEitMapping()
        {
            try
            {
                var eitMapping = new XmlDocument();
                var eitRoot = eitMapping.AppendChild(eitMapping.CreateElement("mapping"));
                foreach (var cat in Categories)
                {
                    var genreNode = eitRoot.AppendChild(eitMapping.CreateElement("tvmGenre"));
                    genreNode.Attributes.Append(eitMapping.CreateAttribute("name")).Value = cat.Name;
                    genreNode.InnerText = cat.EitGenre.ValueMember;
                }

                if (File.Exists(EitPath)) File.Delete(EitPath);
                if (eitRoot.HasChildNodes) eitMapping.Save(EitPath);
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached) Debugger.Break();
                MessageBox.Show(@"Beim Speichern des Dokumentes ist ein Fehler aufgetreten!" + Environment.NewLine + e,
                    @"Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Console.WriteLine(e);
                throw;
            }
        }

        /// <summary>
        /// Runs the XSLT from the program folder over the XML written by WriteDataSet2Xml, passing
        /// the output options from the settings as parameters, and writes the XMLTV file to
        /// XmltvFilePath. Returns false on any error, which ends the run.
        /// </summary>
        private bool Transform2Xmltv()
        {
            try
            {
                // The true argument turns on debugging support for the compiled stylesheet.
                var xmlTransformer = new XslCompiledTransform(true);
                xmlTransformer.Load(Path.Combine(Application.StartupPath, Settings.Default.XslFileName));
                var xmlParameters = new XsltArgumentList();
                // Images are referenced from the local database folder as a file URI unless a web
                // address is set; that address is trimmed of spaces and of slashes at both ends.
                var imagesRootPath = string.IsNullOrWhiteSpace(Settings.Default.WebServiceAddress4Images)
                    ? $"file://{ClickFinderInfo.FullName}"
                    : Settings.Default.WebServiceAddress4Images.Trim().Trim('/');
                xmlParameters.AddParam("imagesRootPath", string.Empty, imagesRootPath);
                xmlParameters.AddParam("channelPostfix", string.Empty, Settings.Default.ChannelPostfix);
                xmlParameters.AddParam("generationDateTime", string.Empty,
                    DateTime.Now.ToString("dd.MM HH:mm"));
                xmlParameters.AddParam("surroundCategoryChar", string.Empty,
                    Settings.Default.SurroundCategoryChar);
                xmlParameters.AddParam("creditsWriter", string.Empty, Settings.Default.CreditsWriter);
                xmlParameters.AddParam("creditsAdapter", string.Empty, Settings.Default.CreditsAdapter);
                xmlParameters.AddParam("creditsProducer", string.Empty, Settings.Default.CreditsProducer);
                xmlParameters.AddParam("creditsComposer", string.Empty, Settings.Default.CreditsComposer);
                xmlParameters.AddParam("creditsEditor", string.Empty, Settings.Default.CreditsEditor);
                xmlParameters.AddParam("creditsPresenter", string.Empty, Settings.Default.CreditsPresenter);
                xmlParameters.AddParam("creditsCommentator", string.Empty, Settings.Default.CreditsCommentator);
                xmlParameters.AddParam("creditsGuest", string.Empty, Settings.Default.CreditsGuest);
                xmlParameters.AddParam("creditsDirector", string.Empty, Settings.Default.CreditsDirector);
                xmlParameters.AddParam("creditsNoUser", string.Empty, Settings.Default.CreditsNoUse);
                xmlParameters.AddParam("convertFSK", string.Empty, Settings.Default.ConvertFSK);
                xmlParameters.AddParam("fskTo", string.Empty, Settings.Default.FSKto);
                xmlParameters.AddParam("fsk0To", string.Empty, Settings.Default.FSK0to);
                xmlParameters.AddParam("fsk6To", string.Empty, Settings.Default.FSK6to);
                xmlParameters.AddParam("fsk12To", string.Empty, Settings.Default.FSK12to);
                xmlParameters.AddParam("fsk16To", string.Empty, Settings.Default.FSK16to);
                xmlParameters.AddParam("fsk18To", string.Empty, Settings.Default.FSK18to);
                xmlParameters.AddParam("withPictures", string.Empty, Settings.Default.WithPictures);
                xmlParameters.AddParam("macroXmltvSubTitle", string.Empty, Settings.Default.MacroXmltvSubTitle);
                xmlParameters.AddParam("macroXmltvTitle", string.Empty, Settings.Default.MacroXmltvTitle);
                xmlParameters.AddParam("macroXmltvDesc", string.Empty, Settings.Default.MacroXmltvDesc);
                xmlParameters.AddParam("macroXmltvCategory", string.Empty, Settings.Default.MacroXmltvCategory);
                xmlParameters.AddParam("macroFskFormat", string.Empty, Settings.Default.MacroFskFormat);
                xmlParameters.AddParam("macroLandFormat", string.Empty, Settings.Default.MacroLandFormat);
                xmlParameters.AddParam("macroJahrFormat", string.Empty, Settings.Default.MacroJahrFormat);
                xmlParameters.AddParam("macroInteressantFormat", string.Empty,
                    Settings.Default.MacroInteressantFormat);
                xmlParameters.AddParam("macroFskMin", string.Empty, Settings.Default.MacroFskMin);
                xmlParameters.AddParam("macroBewertungenFormat", string.Empty,
                    Settings.Default.MacroBewertungenFormat);
                xmlParameters.AddParam("macroStaffelFormat", string.Empty, Settings.Default.MacroStaffelFormat);
                xmlParameters.AddParam("macroFolgeFormat", string.Empty, Settings.Default.MacroFolgeFormat);
                xmlParameters.AddParam("macroGenreFormat", string.Empty, Settings.Default.MacroGenreFormat);
                xmlParameters.AddParam("macroReplacePattern", string.Empty, Settings.Default.MacroReplacePattern);
                xmlParameters.AddParam("xmltvStarBarTrue", string.Empty,
                    Settings.Default.XmltvStarBarTrue);
                xmlParameters.AddParam("xmltvStarBarFalse", string.Empty,
                    Settings.Default.XmltvStarBarFalse);
                // 8 matches the eight vote bands down to -80 used when TmDbVoteConvert2Wmc is set;
                // otherwise votes run up to 10.
                xmlParameters.AddParam("maxStarRating", string.Empty,
                    Settings.Default.TmDbVoteConvert2Wmc ? 8 : 10);
                xmlParameters.AddParam("useEitGenre", string.Empty,
                    Settings.Default.MapGenre2Eit);

                // Encode4Windows is the UTF8Encoding constructor argument that decides whether a
                // byte order mark is written.
                var xmlSettings = new XmlWriterSettings
                {
                    Indent = true,
                    OmitXmlDeclaration = false,
                    Encoding = new UTF8Encoding(Settings.Default.Encode4Windows)
                };
                // Disposing the writer flushes the output, so the file is complete before the
                // method returns true.
                using (var xmlWriter = XmlWriter.Create(XmltvFilePath, xmlSettings))
                    xmlTransformer.Transform(TvdatenXmlPath, xmlParameters, xmlWriter); //XmlTVschreiben
                return true;
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                _backgroundWorkerTransform.ReportProgress(-1, ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Runs the external updater and waits for it. The executable is looked for in order: the
        /// registry ProgrammPath folder, CustomUpdaterPath as a file or as a folder holding
        /// UpdaterName, the roaming application data subtree, then the program files subtree.
        /// Returns false on timeout, a non-zero exit code or any exception, such as starting a file
        /// that does not exist.
        /// </summary>
        private bool UpdateClickFinder()
        {
            try
            {
                var registryValue = Registry.GetValue(TvmRegistryKey, "ProgrammPath", string.Empty);
                var tvmExePath = registryValue == null ? null : Path.Combine(registryValue.ToString(), Settings.Default.UpdaterName);
                if (tvmExePath == null || !File.Exists(tvmExePath))
                {
                    tvmExePath = Settings.Default.CustomUpdaterPath;
                    // A custom path that is not an existing file is treated as a folder and
                    // combined with UpdaterName; an empty custom path falls through because
                    // File.Exists returns false for it.
                    if (!string.IsNullOrWhiteSpace(tvmExePath))
                        if (!File.Exists(tvmExePath))
                            tvmExePath = Path.Combine(Settings.Default.CustomUpdaterPath,
                                Settings.Default.UpdaterName);
                }
                if (!File.Exists(tvmExePath))
                    tvmExePath = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                        Settings.Default.ClickFinderSubTree,
                        Settings.Default.UpdaterName);
                if (!File.Exists(tvmExePath))
                    tvmExePath = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                        Settings.Default.ClickFinderSubTree,
                        Settings.Default.UpdaterName);
                var pUpdater = new Process
                {
                    StartInfo =
                    {
                        FileName = tvmExePath,
                        UseShellExecute = false,
                        CreateNoWindow = true,
                        WindowStyle = ProcessWindowStyle.Hidden,
                        Arguments = (_isHidden ? "/hidden" : string.Empty)
                    }
                };
                _backgroundWorkerTransform.ReportProgress(26, $" Pfad zum TVM-Updater: {tvmExePath}");
                pUpdater.Start();
                // UpdaterTimeout is in minutes; 5, for example, waits 300000 ms. A process still
                // running then is killed.
                if (!pUpdater.WaitForExit(Settings.Default.UpdaterTimeout*60000))
                {
                    if (!pUpdater.HasExited) pUpdater.Kill();
                    _backgroundWorkerTransform.ReportProgress(-1,
                        $"TV-Movie-Updater hat sich nicht innerhalb von {Settings.Default.UpdaterTimeout} beendet und wurde daher abgebrochen!");
                    return false;
                }
                if (pUpdater.ExitCode != 0)
                {
                    _backgroundWorkerTransform.ReportProgress(-1,
                        $"TV-Movie-Updater hat sich mit Fehler beendet. FehlerCode: {pUpdater.ExitCode}");
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                _backgroundWorkerTransform.ReportProgress(-1, ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Checks the XMLTV file against the DTD: the DTD is copied into the data folder, a DOCTYPE
        /// naming it is inserted, the document is saved as DtdTest.xml beside it and read with DTD
        /// validation. Each validation message is reported as an error, and true is returned only
        /// when none came; DoWork decides whether false stops the run.
        /// </summary>
        private bool ValidateXmltv()
        {
            _backgroundWorkerTransform.ReportProgress(85, "DTD-Validierung von XmlTV...");
            try
            {
                var hasErrors = false;
                // The DOCTYPE names only the DTD file, which the resolver looks up relative to
                // DtdTest.xml, so the DTD has to sit in the same folder.
                File.Copy(Path.Combine(Application.StartupPath, Settings.Default.DtdFileName),
                    Path.Combine(ApplicationDataInfo.FullName, Settings.Default.DtdFileName), true);
                _xmltvDocument = new XmlDocument();
                _xmltvDocument.Load(XmltvFilePath);
                _xmltvDocument.InsertBefore(
                    _xmltvDocument.CreateDocumentType("tv", null, Settings.Default.DtdFileName, null),
                    _xmltvDocument.DocumentElement);
                var path = Path.Combine(ApplicationDataInfo.FullName, "DtdTest.xml");
                _xmltvDocument.Save(path);
                // XmlUrlResolver and DtdProcessing.Parse let the reader load the external DTD;
                // ReportValidationWarnings also sends warnings through the handler, which counts
                // them as errors.
                var settings = new XmlReaderSettings
                {
                    XmlResolver = new XmlUrlResolver(),
                    DtdProcessing = DtdProcessing.Parse,
                    ValidationType = ValidationType.DTD,
                    ValidationFlags = XmlSchemaValidationFlags.ReportValidationWarnings
                };
                settings.ValidationEventHandler += (sender, args) =>
                {
                    hasErrors = true;
                    _backgroundWorkerTransform.ReportProgress(-1, $"DTD-Fehler: {args.Message}");
                };
                // If reading throws, the reader is closed and DtdTest.xml is not deleted.
                using (var reader = XmlReader.Create(path, settings))
                    while (reader.Read())
                    {
                    }
                File.Delete(path);
                return !hasErrors;
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached) Debugger.Break();
                _backgroundWorkerTransform.ReportProgress(-1, e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Called from ReportProgress inside the worker's ProgressChanged handler, so the bound
        /// list changes on the thread the worker posts progress to.
        /// </summary>
        private void Write2Progress(ProgressMessage message)
        {
            try
            {
                ProgressMessages.Add(message);
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Console.WriteLine(e);
                throw;
            }
        }

        /// <summary>
        /// Writes the DataSet, including all changes of the earlier steps, as XML for the
        /// transform; the default WriteXml mode writes data without the schema.
        /// </summary>
        private bool WriteDataSet2Xml()
        {
            try
            {
                tvdatenDataSet.WriteXml(TvdatenXmlPath);
                return true;
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                _backgroundWorkerTransform.ReportProgress(-1, ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Runs the pipeline on the worker thread. Failures of FillDataSet, WriteDataSet2Xml,
        /// Transform2Xmltv, CopyXmltv2Destination and the mapping check end the run; failures of
        /// the series, movie and EIT steps are only reported and the run goes on. ValidateXmltv
        /// ends it only with DtdValidationCanCancel.
        /// </summary>
        private void backgroundWorkerTransform_DoWork(object sender, DoWorkEventArgs e)
        {
            // exit stays true on every early return and on an exception, so the finally block
            // reports 0 Abgebrochen; only a full pass reports 100 Fertig, which triggers the final
            // summary and mail.
            var exit = true;
            try
            {
                _backgroundWorkerTransform.ReportProgress(25, @"Anwendung initialisieren... " + Application.ProductVersion);
                if (!Initialize()) return;
                _backgroundWorkerTransform.ReportProgress(25,
                    $"TV Movie aktualisieren... {(Settings.Default.UpdateMdb ? string.Empty : "[deaktiviert]")}");
                if (Settings.Default.UpdateMdb && !UpdateClickFinder()) return;

                _backgroundWorkerTransform.ReportProgress(45, "MDB wird in DataSet geladen...");
                if (!FillDataSet()) return;

                _backgroundWorkerTransform.ReportProgress(55, "**************************************************");
                _backgroundWorkerTransform.ReportProgress(55, "Serieninfos ergänzen...");
                if (!ExtendSeriesInfos())
                    _backgroundWorkerTransform.ReportProgress(-1,
                        "Beim Ergänzen von Serieninfos sind schwerwiegende Fehler aufgetreten. Die Ergänzung wurde abgebrochen!");
                
                _backgroundWorkerTransform.ReportProgress(65, "**************************************************");
                _backgroundWorkerTransform.ReportProgress(65,
                    $"Filminfos ergänzen...{(Settings.Default.UpdateWithTmDb ? string.Empty : "[deaktiviert]")}");
                if (Settings.Default.UpdateWithTmDb && !ExtendMovieInfos())
                    _backgroundWorkerTransform.ReportProgress(-1,
                        "Beim Ergänzen von Filminfos sind schwerwiegende Fehler aufgetreten. Die Ergänzung wurde abgebrochen!");

                _backgroundWorkerTransform.ReportProgress(67, "**************************************************");
                _backgroundWorkerTransform.ReportProgress(67,
                    $"TVM-Genres durch EIT-Genres tauschen...{(Settings.Default.MapGenre2Eit ? string.Empty : @"[deaktiviert]")}");
                if (Settings.Default.MapGenre2Eit && !MapTvmGenre2EitGenre())
                    _backgroundWorkerTransform.ReportProgress(-1, "Beim Tauschen der TVM-Genre durch EIT-Genre sind schwerwiegende Fehler aufgetreten. Der Austausch wurde abgebrochen!");

                _backgroundWorkerTransform.ReportProgress(70, "**************************************************");
                _backgroundWorkerTransform.ReportProgress(70, "DataSet schreibt Daten in XML...");
                if (!WriteDataSet2Xml()) return;

                _backgroundWorkerTransform.ReportProgress(75, "XML nach XmlTV transformieren...");
                if (!Transform2Xmltv()) return;

                // When DtdValidationCanCancel is off, validation errors are reported but do not
                // stop the run.
                if (!ValidateXmltv() && Settings.Default.DtdValidationCanCancel) return;

                _backgroundWorkerTransform.ReportProgress(90, "XmlTV ins Zielverzeichnis kopieren");
                if (!CopyXmltv2Destination()) return;

                _backgroundWorkerTransform.ReportProgress(95, "DVBLink-Mapping abgleichen");
                // The mapping check reads the XMLTV file written above, so it has to run after the
                // transform. Without DVBLink it checks against a local mapping file, if there is one.
                if ((Settings.Default.UseDvbLink || File.Exists(LocalMappingPath)) && !CheckDvbLinkMapping()) return;

                exit = false;
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                _backgroundWorkerTransform.ReportProgress(-1, $"unerwarteter Fehler: {ex}");
                // Rethrowing hands the exception to the worker, which passes it to
                // RunWorkerCompleted; the finally block still reports the abort first.
                throw;
            }
            finally
            {
                if (exit)
                    _backgroundWorkerTransform.ReportProgress(0, "Abgebrochen");
                else
                    _backgroundWorkerTransform.ReportProgress(100, "Fertig");
            }
        }

        /// <summary>
        /// Sets KodiGenre on every row to the EIT genre mapped for its extended genre, read fresh
        /// from the EIT mapping file. A genre without an entry gets the first known EIT genre; rows
        /// keep their value only when no EIT genres are known at all.
        /// </summary>
        private bool MapTvmGenre2EitGenre()
        {
            try
            {
                var categories = new List<Category>();
                LoadEit(EitPath, categories);
                foreach (var genreGroup in tvdatenDataSet.TVDaten.GroupBy(row => row.GetExtendedGenre()))
                {
                    // Names in the mapping file are surrounded, so the row genre is surrounded the
                    // same way before comparing.
                    var eitGenre = categories.FirstOrDefault(category => category.Name == genreGroup.Key.SurroundCategory())?.EitGenre ??
                                   Category.EitGenres.FirstOrDefault();
                    if (eitGenre != null)
                    {
                        foreach (var row in genreGroup) row.KodiGenre = eitGenre.ValueMember;
                        _backgroundWorkerTransform.ReportProgress(67,
                            $@" TVM-Genre '{genreGroup.Key}' durch EIT-Genre '{eitGenre.ValueMember}' ersetzt");
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Console.WriteLine(e);
                throw;
            }
        }

        /// <summary>
        /// Forwards the worker's percentage and message text to ReportProgress on the thread the
        /// worker reports to.
        /// </summary>
        private void backgroundWorkerTransform_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                ReportProgress(e.ProgressPercentage, e.UserState.ToString());
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// Rebuilds TvmCategories from the DataSet: one entry per combination of Genre,
        /// Kategorietext and Keywords, each holding one row per show title ordered by title, all
        /// sorted by genre. The three values are joined with | for grouping and split again at that
        /// separator.
        /// </summary>
        internal void GetCategories()
        {
            var allTvmCats = tvdatenDataSet.TVDaten
                .GroupBy(row => row.Genre + "|" + row.Kategorietext + "|" + row.Keywords)
                .Distinct()
                .Select(categoryGroup =>
                    new TvmCategory(
                        categoryGroup.Key.Split('|')[0],
                        categoryGroup.Key.Split('|')[1],
                        categoryGroup.Key.Split('|')[2],
                        categoryGroup.GroupBy(show => show.Sendung).Select(showGroup => showGroup.First())
                            .OrderBy(show => show.Sendung).ToList()))
                .ToList();
            // The bound list is cleared and refilled in place, so bindings to this instance keep
            // working.
            TvmCategories.Clear();
            foreach (
                var tvmCat in
                    allTvmCats.OrderBy(genre => genre.Genre))
                TvmCategories.Add(tvmCat);
        }

        /// <summary>
        /// Drops categories no show in Category.AllShows refers to; iterating a copy allows
        /// removing from Categories inside the loop.
        /// </summary>
        internal void RemoveUnusedGenres()
        {
            foreach (var category in Categories.ToList())
            {
                if (!Category.AllShows.Any(show => show.Categories.Contains(category))) Categories.Remove(category);
            }
        }

        /// <summary>
        /// Raised after success, abort and exception alike; handlers get no result or error
        /// information.
        /// </summary>
        private void backgroundWorkerTransform_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            RunCompleted?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler RunCompleted;

        /// <summary>
        /// Saves the TheTVDB settings in the format LoadTheTvDbConfig and GetAllSeries read: genres
        /// marked TheTVDB, and shows with TheTvDb true or false together with their movie and
        /// series flags. Shows without a TheTvDb value are left out.
        /// </summary>
        internal void SaveTheTVDBConfig()
        {
            try
            {
                var reportDoc = new XmlDocument();
                var reportRoot = reportDoc.AppendChild(reportDoc.CreateElement("thetvdb"));
                var genreRoot = reportRoot.AppendChild(reportDoc.CreateElement("genres"));
                var showTrueRoot = reportRoot.AppendChild(reportDoc.CreateElement("seriesTrue"));
                var showFalseRoot = reportRoot.AppendChild(reportDoc.CreateElement("seriesFalse"));

                foreach (
                    var category in Categories.Where(category => category.TheTVDB))
                    genreRoot.AppendChild(reportDoc.CreateElement("genre")).InnerText = category.Name;

                foreach (var show in Category.AllShows)
                {
                    if (!show.TheTvDb.HasValue) continue;
                    if (show.TheTvDb.Value)
                    {
                        var entryNode = showTrueRoot.AppendChild(reportDoc.CreateElement("serie"));
                        entryNode.InnerText = show.Name;
                        entryNode.Attributes.Append(reportDoc.CreateAttribute("isMovie")).Value = show.IsMovie.ToString();
                        entryNode.Attributes.Append(reportDoc.CreateAttribute("isSeries")).Value = show.IsSeries.ToString();
                    }
                    else
                    {
                        var entryNode = showFalseRoot.AppendChild(reportDoc.CreateElement("serie"));
                        entryNode.InnerText = show.Name;
                        entryNode.Attributes.Append(reportDoc.CreateAttribute("isMovie")).Value = show.IsMovie.ToString();
                        entryNode.Attributes.Append(reportDoc.CreateAttribute("isSeries")).Value = show.IsSeries.ToString();
                    }
                }

                // The root always holds its three section elements, so after deleting the old file
                // a new one is always saved, with empty sections when nothing is set.
                if (File.Exists(TheTvDbConfigPath)) File.Delete(TheTvDbConfigPath);
                if (reportDoc.DocumentElement.HasChildNodes) reportDoc.Save(TheTvDbConfigPath);
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Debug.WriteLine(e);
                throw;
            }
        }

        /// <summary>
        /// Raised from ReportProgress with the percentage of every message at 0 or above.
        /// </summary>
        public event EventHandler<int> ProgressChanged;

        /// <summary>
        /// Central sink for all progress: raises ProgressChanged for values 0 and up, records error
        /// text, appends to the run's log text, adds messages at -1 and above to the bound list and
        /// writes every message to the trace log. For -1, an error, and 100, the finished run, it
        /// also builds a summary, copies the log file and sends the mails the settings ask for.
        /// </summary>
        private void ReportProgress(int progress, string text)
        {
            try
            {
                if (progress >= 0) ProgressChanged?.Invoke(this, progress);
                var progressMessage = new ProgressMessage {Text = text, Progress = progress, Timestamp = DateTime.Now};
                // IsError and Message come from ProgressMessage; messages counted as errors are
                // collected for the summary and the mail choice.
                if (progressMessage.IsError)
                {
                    _errorMessage.AppendLine(progressMessage.Message);
                }
                _logMessages += progressMessage.Message + Environment.NewLine;
                // Values below -1 only reach the log text and the trace, not the UI list.
                if (progress >= -1) Write2Progress(progressMessage);

                Write2Log(progressMessage.Message);

                if (progress != -1 && progress != 100) return;
                try
                {
                    var sb = new StringBuilder();
                    // Collected errors head the summary only at the end of a run, not in the mails
                    // sent per error.
                    if (progress == 100 && _errorMessage.Length > 0)
                    {
                        sb.AppendLine(_errorMessage.ToString());
                        sb.AppendLine();
                    }
                    sb.AppendLine("----------------------------------");
                    sb.Append(@"[ungemappte Genre: ");
                    sb.Append(_unmappedGenre.Count);
                    sb.AppendLine(@"]");
                    sb.AppendLine();
                    foreach (var unmapped in _unmappedGenre) sb.AppendLine(unmapped);
                    sb.AppendLine("----------------------------------");
                    sb.Append(@"[Filme ohne Bilder: ");
                    sb.Append(_movieInfo);
                    sb.AppendLine(@"]");
                    sb.AppendLine("----------------------------------");
                    sb.Append(@"[Serien ohne Infos: ");
                    sb.Append(_seriesWithoutInfo);
                    sb.AppendLine(@"]");
                    sb.Append(@"[Episoden ohne Infos: ");
                    sb.Append(_episodesWithoutInfo);
                    sb.AppendLine(@"]");
                    sb.Append(@"[Episoden ohne Bilder: ");
                    sb.Append(_episodesWithoutPicture);
                    sb.AppendLine(@"]");

                    sb.AppendLine("----------------------------------");

                    // Lists each channel with its latest programme start, earliest first, showing
                    // how far the data reaches per channel.
                    var lastTime =
                        tvdatenDataSet.TVDaten.GroupBy(row => row.SenderKennung)
                        .Select(channel => new {Name = channel.Key, LastBegin = channel.Max(row => row.Beginn)})
                            .ToList();
                    foreach (var channel in lastTime.OrderBy(channel => channel.LastBegin))
                    {
                        sb.Append("[");
                        sb.Append(channel.LastBegin);
                        sb.Append(" -> ");
                        sb.Append(channel.Name);
                        sb.AppendLine("]");
                    }

                    #region LOG

                    // With SmtpLogInBody the whole log text of the run is appended to the mail
                    // body.
                    if (Settings.Default.SmtpLogInBody)
                    {
                        sb.AppendLine("----------------------------------");
                        sb.Append(_logMessages);
                    }
                    // The log is copied to LOG.txt for the attachment, the old copy deleted first;
                    // a failing delete is only printed and the copy still tries to overwrite.
                    var logCopyPath = Path.Combine(ApplicationDataInfo.FullName, "LOG.txt");
                    try
                    {
                        if (File.Exists(logCopyPath)) File.Delete(logCopyPath);
                    }
                    catch (Exception e)
                    {
                        if (Debugger.IsAttached) Debugger.Break();
                        Console.WriteLine(e);
                    }
                    if (LogFileInfo.Exists) LogFileInfo.CopyTo(logCopyPath, true);

                    #endregion

                    // Three mails: at 100 with errors when SmtpOnError; at 100 without errors when
                    // SmtpOnSuccess, or SmtpOnUnmapped with unmapped genres; and on every -1 when
                    // SmtpOnEveryError. SendMailIf gets the condition as its first argument.
                    Email.SendMailIf(
                        progress == 100 && _errorMessage.Length > 0 &&
                        Settings.Default.SmtpOnError, Settings.Default.SmtpTo,
                        Settings.Default.SmtpFrom,
                        @"KissCon - Fehler :-(", sb.ToString(), new List<string> {logCopyPath});
                    Email.SendMailIf(
                        progress == 100 && _errorMessage.Length == 0 &&
                        (Settings.Default.SmtpOnSuccess ||
                         Settings.Default.SmtpOnUnmapped && _unmappedGenre.Any()), Settings.Default.SmtpTo,
                        Settings.Default.SmtpFrom,
                        @"KissCon - Erfolg :-)", sb.ToString(), new List<string> {logCopyPath});
                    Email.SendMailIf(
                        progress == -1 && Settings.Default.SmtpOnEveryError,
                        Settings.Default.SmtpTo,
                        Settings.Default.SmtpFrom,
                        @"KissCon - Fehler :-(", sb.ToString(), new List<string> {logCopyPath});
                }
                catch (Exception e)
                {
                    if (Debugger.IsAttached) Debugger.Break();
                    Console.WriteLine(e);
                }
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Console.WriteLine(e);
                throw;
            }
        }

        /// <summary>
        /// Reads the EIT mapping file into categories: each tvmGenre name finds or adds a category,
        /// which gets the EIT genre whose ValueMember equals the trimmed element text, or the first
        /// known EIT genre when none does. A missing file leaves the list unchanged.
        /// </summary>
        private void LoadEit(string path, List<Category> categories)
        {
            try
            {
                if (!File.Exists(path)) return;
                var eitMapping = new XmlDocument();
                eitMapping.Load(path);
                
                foreach (var tvmGenre in eitMapping.GetElementsByTagName("tvmGenre").Cast<XmlNode>())
                {
                    var cat =
                        categories.FirstOrDefault(
                            c => c.Name == tvmGenre.Attributes["name"].Value);
                    if (cat != null)
                    {
                        cat.EitGenre = Category.EitGenres.FirstOrDefault(genre => genre.ValueMember == tvmGenre.InnerText.Trim()) ?? Category.EitGenres.FirstOrDefault();
                    }
                    else
                    {
                        cat = new Category(tvmGenre.Attributes["name"].Value)
                        {
                            EitGenre =
                                Category.EitGenres.FirstOrDefault(
                                    genre => genre.ValueMember == tvmGenre.InnerText.Trim()) ?? Category.EitGenres.FirstOrDefault()
                        };
                        categories.Add(cat);
                    }
                }
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Console.WriteLine(e);
                throw;
            }
        }

        /// <summary>
        /// Loads what the mapping editors show: EIT genres are initialized first because LoadEit
        /// falls back to the first of them, then shows and categories come from the DataSet,
        /// followed by the EIT and TheTVDB settings. Without a generated XMLTV file nothing is
        /// loaded.
        /// </summary>
        internal void InitializeMappings()
        {
            try
            {
                if (!File.Exists(XmltvFilePath)) return;
                Category.InitializeEitGenres();
                _xmltvDocument = new XmlDocument();
                _xmltvDocument.Load(XmltvFilePath);
                
                // LoadShows reads the DataSet, not the XMLTV document, so FillDataSet must have
                // run for any categories to appear.
                var categories = LoadShows();
            
                LoadEit(EitPath, categories);
                LoadTheTvDbConfig(TheTvDbConfigPath, categories);
            
                _categories = categories.OrderBy(c => c.Name).ToList();

                
                // When the import flag is set the current settings are written once and the flag
                // reset, so later calls do not save again.
                if (Category.ImportSerialAsTheTvDb)
                {
                    SaveTheTVDBConfig();
                    Category.ImportSerialAsTheTvDb = false;
                }
            
            
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Console.WriteLine(e);
                throw;
            }
        }

        /// <summary>
        /// Selects the rows to update through TheTVDB and groups them into Series objects by title.
        /// A row qualifies when its extended genre is a listed genre, it is in neither seriesFalse
        /// nor seriesTrue, and it has a title and a key; seriesTrue shows are added whatever their
        /// genre. Returns null without the config file.
        /// </summary>
        private ICollection<Series> GetAllSeries()
        {
            try
            {
                if (!File.Exists(TheTvDbConfigPath)) return null;

                var doc = new XmlDocument();
                doc.Load(TheTvDbConfigPath);
                // Stored genre names are surrounded; splitting at the surround character and
                // taking the first part gives the bare name, e.g. #Krimi# with # gives Krimi,
                // which is compared with GetExtendedGenre.
                var genres =
                    doc.DocumentElement.SelectNodes("genres/genre").Cast<XmlNode>()
                        .Select(n => n.InnerText.Split(new[] {Settings.Default.SurroundCategoryChar}, StringSplitOptions.RemoveEmptyEntries)[0])
                        .Distinct().ToList();
                var seriesFalse =
                    doc.DocumentElement.SelectNodes("seriesFalse/serie")
                        .Cast<XmlNode>()
                        .Select(node => new Show(node.InnerText, bool.Parse(node.Attributes["isMovie"].Value), bool.Parse(node.Attributes["isSeries"].Value)))
                        .ToList();
                var seriesTrue =
                    doc.DocumentElement.SelectNodes("seriesTrue/serie")
                        .Cast<XmlNode>()
                        .Select(node => new Show(node.InnerText, bool.Parse(node.Attributes["isMovie"].Value), bool.Parse(node.Attributes["isSeries"].Value)))
                        .ToList();
                var validShows =
                    tvdatenDataSet.TVDaten.Where(
                        row =>
                            genres.Contains(row.GetExtendedGenre()) &&
                            !seriesFalse.Any(series => series.IsMatch(row)) &&
                            !seriesTrue.Any(series => series.IsMatch(row)) && !string.IsNullOrWhiteSpace(row.Sendung) &&
                          !string.IsNullOrWhiteSpace(row.GetKey()))
                        .Select(row => new Show(row.Sendung, row.IsFilm(), row.IsSeries())).Distinct().ToList();
                validShows.AddRange(seriesTrue);
                // Row groups are keyed by an S:, M: or I: prefix for series, film or other plus
                // the title, and kept when a selected show has the same Key.
                var showGroups = tvdatenDataSet.TVDaten.GroupBy(row => (row.IsSeries() ? "S:" : row.IsFilm() ? "M:" : "I:") + row.Sendung);
                var selectedRows = showGroups.Where(group => validShows.Any(show => group.Key == show.Key)).SelectMany(group => group);
                // Kept rows are regrouped by title alone, so a series and a film with the same
                // title end up in one Series.
                var rowGroups =
                    selectedRows.GroupBy(row => row.Sendung);
                return rowGroups.Select(seriesGroup => new Series(seriesGroup.Key, seriesGroup)).OrderBy(newSeries => newSeries.Name).ToList();
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Console.WriteLine(e);
                throw;
            }
        }
    }
}
