/*
 * Loads the clickfinder TV database into the local dataset, rewrites its picture names and can
 * merge the Comedy Central and Viva airings into one channel. It then builds movie lists and
 * extends series info, sending progress text to the background worker. The form's grids of
 * categories and shows are refiltered from checkboxes and text boxes. Closing is guarded while the
 * worker is busy, and loading either starts generation at once in batch mode or prepares the GUI.
 * The data steps report errors as progress -1 and return false, while the UI handlers write the
 * exception and rethrow it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows.Forms;
using Garrovel.Xmltv.KissCon.Code;
using Garrovel.Xmltv.KissCon.Tools;
using Garrovel.Xmltv.Levenshtein;
using Microsoft.Win32;
using TMDbLib.Client;
using TMDbLib.Objects.Search;
using TvdbLib.Data;
using Category = Garrovel.Xmltv.KissCon.Code.Category;
using Movie = Garrovel.Xmltv.KissCon.Code.Movie;
using Series = Garrovel.Xmltv.KissCon.Code.Series;
using Show = Garrovel.Xmltv.KissCon.Code.Show;

namespace Garrovel.Xmltv.KissCon.GUI
{
    public partial class FormCon : Form
    {
        #region eventhandler

        /// <summary>
        /// Ermittlung...
        /// </summary>
        private bool ExtendSeriesInfos()
        {
            // Returns true on success, including when there are no series at all, and false after
            // any exception has been reported with progress -1 and its full text.
            try
            {
                if (Properties.Settings.Default.UpdateWithTheTvDb)
                {
                    // The value is discarded, so the property is read only for what its getter
                    // does; the finally block closes the cache under the same setting.
                    _ = Series.TvDb.IsCacheInitialised;
                }
                backgroundWorkerTransform.ReportProgress(55, "Liste der Serien und Folgen einlesen...");
                // A null list counts as success and returns at once, so the local cache is not
                // saved in that case.
                var allSerien = GetAllSeries();
                if (allSerien == null)
                    return true;

                // Info counts incomplete episodes that lack more than a picture, and Bild counts
                // incomplete episodes that lack only their picture. For example, a series with one
                // complete episode, one lacking info and one lacking only its image adds 1 to Info
                // and 1 to Bild.
                backgroundWorkerTransform.ReportProgress(60, $">> verbleibend -> Serien: {allSerien.Count(series => !series.Complete)} Info:{allSerien.Sum(series => series.Episodes.Count(episode => !episode.Complete && !episode.OnlyImageMissing))} Bild:{allSerien.Sum(series => series.Episodes.Count(episode => !episode.Complete && episode.OnlyImageMissing))}");

                // Only series not yet complete are updated; all counts below are recomputed
                // afterwards, so they reflect what the updates changed.
                foreach (var series in allSerien.Where(series => !series.Complete))
                    series.Update();   
                // The local cache is saved on every successful run.
                Series.LocalSeriesCache.Save();
                // The remaining counts are kept in fields, so they outlive this method.
                _seriesWithoutInfo = allSerien.Count(series => !series.Complete);
                _episodesWithoutInfo =
                    allSerien.Sum(
                        series =>
                            series.Episodes.Count(episode => !episode.Complete && !episode.OnlyImageMissing));
                _episodesWithoutPicture =
                    allSerien.Sum(
                        series =>
                            series.Episodes.Count(episode => !episode.Complete && episode.OnlyImageMissing));

                // Same message as before the update, still at 60 percent, now showing what is left
                // after the updates.
                backgroundWorkerTransform.ReportProgress(60, $">> verbleibend -> Serien: {allSerien.Count(series => !series.Complete)} Info:{allSerien.Sum(series => series.Episodes.Count(episode => !episode.Complete && !episode.OnlyImageMissing))} Bild:{allSerien.Sum(series => series.Episodes.Count(episode => !episode.Complete && episode.OnlyImageMissing))}");
                return true;
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached)
                    Debugger.Break();
                backgroundWorkerTransform.ReportProgress(-1, e.ToString());
                return false;
            }
            finally
            {
                // The TheTVDB cache is closed whenever it was opened above, also after an error.
                if (Properties.Settings.Default.UpdateWithTheTvDb)
                    Series.TvDb.CloseCache();
            }
        }

        /// <summary>
        /// fill the local dataset with clickfinder's data
        /// </summary>
        private bool FillDataSet()
        {
            // Returns false after reporting progress -1 if loading or rewriting fails; the dataset
            // may then be partly filled.
            try
            {
                // clickfinder's dabase path
                var fileName = Registry.GetValue(TvmRegistryKey, "DBDatei", string.Empty)?.ToString();
                // Registry.GetValue yields null when the key is missing, and the empty default
                // when the value is missing; both cases, and a path that does not exist, fall back
                // to the configured file in the clickfinder folder.
                if (fileName == null || !File.Exists(fileName))
                    fileName = Path.Combine(ClickFinderInfo.FullName, Properties.Settings.Default.MdbName);
                // connection string
                var connectionString = $"Provider=Microsoft.Jet.OLEDB.4.0;Data Source={fileName};Persist Security Info=True";
                // update the connection string in the data adapters
                tVDatenTableAdapter.Connection.ConnectionString = connectionString;
                // Both adapters get the same connection string, so programme rows and channel rows
                // come from the same database file.
                senderTableAdapter.Connection.ConnectionString = connectionString;
                // load the database content into our local dataset
                tVDatenTableAdapter.Fill(tvdatenDataSet.TVDaten);
                senderTableAdapter.Fill(tvdatenDataSet.Sender);
                // remove the variable. if you're using static picture names
                if (Properties.Settings.Default.RemoveClickfinderImages)
                {
                    // Every non-blank picture name is cleared.
                    foreach (var row in tvdatenDataSet.TVDaten.Where(row => !string.IsNullOrWhiteSpace(row.Bilddateiname)))
                        row.Bilddateiname = string.Empty;
                }
                else
                {
                    // remove the prefix in picture names to keep them unique
                    var rows = tvdatenDataSet.TVDaten.Where(row => !string.IsNullOrWhiteSpace(row.Bilddateiname) && row.Bilddateiname.Contains("-"));
                    foreach (var row in rows)
                    {
                        // Keeps the text after the last dash and strips ".jpg". For example,
                        // "x-1234567.jpg" gives 1234567, which is above 1000000 and becomes
                        // "D1_1234567.jpg". "x-12.jpg" or a non-numeric rest, including one ending
                        // in an upper-case ".JPG", becomes empty.
                        var pictureName = row.Bilddateiname.Substring(row.Bilddateiname.LastIndexOf("-") + 1).Replace(".jpg", string.Empty);
                        row.Bilddateiname = int.TryParse(pictureName, out int pictureNumber) && pictureNumber>1000000 ? "D1_" + pictureName + ".jpg" : string.Empty;
                    }
                }

                // Runs after the picture names are rewritten and before the channel merge below,
                // so it sees the new picture names and the unmerged channel keys.
                GetAllSeriesInfoFromClickfinder();

                if (Properties.Settings.Default.MergeComedy2Viva)
                {
                    // Comedy Central and Viva both take Airtime from Daytime and show VivaPlus
                    // lets remove every "Sendepause" entry
                    foreach (var noShow in tvdatenDataSet.TVDaten.Where(row => row.SenderKennung.Equals("Viva", StringComparison.CurrentCultureIgnoreCase) && row.Sendung == "Sendepause").ToList())
                    {
                        // The queries are copied with ToList because rows are removed inside the
                        // loops. The Viva row ending exactly when the pause begins is lengthened
                        // by two minutes, so a show ending at 06:00 before a 06:00 pause now ends
                        // at 06:02.
                        var show = tvdatenDataSet.TVDaten.FirstOrDefault(row => row.SenderKennung.Equals("Viva", StringComparison.CurrentCultureIgnoreCase) && row.Ende == noShow.Beginn);
                        if (show != null)
                            show.Ende =
                                show.Ende.AddMinutes(2);
                        // The pause row is removed even when no preceding show was found.
                        tvdatenDataSet.TVDaten.RemoveTVDatenRow(noShow);
                    }
                    // Comedy Central pauses are removed without lengthening any show. Here the
                    // channel key is matched case-sensitively, unlike Viva. Its rows are renamed
                    // to "VIVA" only if the channel table holds a Viva channel in any casing.
                    foreach (var noShow in tvdatenDataSet.TVDaten.Where(row => row.SenderKennung == "Comedy Central" && row.Sendung == "Sendepause").ToList())
                        tvdatenDataSet.TVDaten.RemoveTVDatenRow(noShow);
                    // is there a Viva sender?
                    if (tvdatenDataSet.Sender.Any(sender => sender.SenderKennung.Equals("Viva", StringComparison.CurrentCultureIgnoreCase)))
                    {
                        // change all airings to Viva sender
                        foreach (var vivaShow in tvdatenDataSet.TVDaten.Where(row => row.SenderKennung == "Comedy Central"))
                            vivaShow.SenderKennung = "VIVA";
                    }
                }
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
        /// aktualisiert die Anzeige im Genres-Datagrid
        /// </summary>
        private void FilterCategories()
        {
            // Rebuilds the category grid's list from _categories each time, so the filters never
            // stack on an earlier result.
            try
            {
                dataGridViewEitGenre.SuspendLayout();

                IEnumerable<Category> result = _categories.AsEnumerable();
                if (checkBoxFilterUnmapped.Checked)
                    result = result.Where(c => !c.CheckIfMapped() && !c.Hidden);
                if (!string.IsNullOrWhiteSpace(textBoxGenreFilter.Text))
                    result = result.Where(category => category.Name.ToLower().Contains(textBoxGenreFilter.Text.ToLower()));

                // Mono's grid moves to the old position after the reset, which the new list may not have.
                bindingSourceCategory.Position = 0;
                // The list is a new copy, so later changes to _categories do not show until this
                // method runs again.
                bindingSourceCategory.DataSource = new SortableBindingList<Category>(result);

                dataGridViewEitGenre.ResumeLayout(true);
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached)
                    Debugger.Break();
                Console.WriteLine(e);
                throw;
            }
        }

        /// <summary>
        /// Aktualisiert die im Sendungen-Datagrid anzuzeigenden Sendungen
        /// </summary>
        private void FilterShows()
        {
            try
            {
                dataGridViewShows.SuspendLayout();

                // Filters are chained onto the full list of shows and run only when the new list
                // is built below.
                IEnumerable<Show> result = Category.AllShows;

                if (checkBoxUseCategoriesAsFilter.Checked)
                {
                    // If no category is current, the category filter is skipped and shows from all
                    // categories stay.
                    var selectedCategory = bindingSourceCategory.Current as Category;
                    if (selectedCategory != null)
                        result = result.Where(show => show.Categories.Contains(selectedCategory));
                }
                // A three-state checkbox. Unchecked keeps shows whose TheTvDb flag is set and
                // false. Checked keeps shows whose combined flag is unset or true. The
                // indeterminate state applies no TheTvDb filter. The two cases read different
                // properties.
                switch (checkBoxShowTheTvDb.CheckState)
                {
                    case CheckState.Unchecked:
                        result = result.Where(show => show.TheTvDb.HasValue && !show.TheTvDb.Value);
                        break;
                    case CheckState.Checked:
                        result = result.Where(show => !show.TheTvDbCombined.HasValue || show.TheTvDbCombined.Value);
                        break;
                }
                if (!string.IsNullOrWhiteSpace(textBoxShowFilter.Text))
                    result = result.Where(show => show.Name.ToLower().Contains(textBoxShowFilter.Text.ToLower()));

                // Mono's grid moves to the old position after the reset, which the new list may not have.
                bindingSourceShows.Position = 0;
                // Sorted by name before wrapping, so the grid starts in alphabetical order.
                bindingSourceShows.DataSource = new SortableBindingList<Show>(result.OrderBy(element => element.Name));

                dataGridViewShows.ResumeLayout(true);
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached)
                    Debugger.Break();
                Console.WriteLine(e);
                throw;
            }
        }

        /// <summary>
        /// Wird aufgerufen, wenn der Nutzer auf X klickt
        /// </summary>
        private void FormCon_FormClosing(object sender, FormClosingEventArgs e)
        {
            // While the worker runs, closing is cancelled unless the user answers Yes; otherwise
            // the form closes without asking.
            try
            {
                // falls der Background Worker noch läuft
                if (backgroundWorkerTransform.IsBusy)
                    e.Cancel = (DialogResult.Yes != MessageBox.Show($"KissCon ist mit der Generierung der XMLTV-Datei noch nicht fertig! Ein Abbruch kann unvorhersehbare Folgen haben!{Environment.NewLine}{Environment.NewLine}Wollen Sie wirklich die Anwendung schließen?", @"ACHTUNG", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation));
            }
            catch (Exception exception)
            {
                if (Debugger.IsAttached)
                    Debugger.Break();
                Console.WriteLine(exception);
                throw;
            }
        }

        /// <summary>
        /// Adds one rule for the account to the directory's access list, inherited by subfolders
        /// and files. Any error, such as missing rights or an unknown account, is only written to
        /// debug output, so callers are never stopped.
        /// </summary>
        private static void AddDirectorySecurity(string FileName, string Account, FileSystemRights Rights,
            AccessControlType ControlType)
        {
            // Create a new DirectoryInfo object.
            try
            {
                DirectoryInfo dInfo = new DirectoryInfo(FileName);

                // Get a DirectorySecurity object that represents the 
                // current security settings.
                DirectorySecurity dSecurity = dInfo.GetAccessControl();

                // Add the FileSystemAccessRule to the security settings. 
                dSecurity.AddAccessRule(new FileSystemAccessRule(Account,
                    Rights,
                    InheritanceFlags.ContainerInherit |
                    InheritanceFlags.ObjectInherit,
                    PropagationFlags.None,
                    ControlType));

                // Set the new access settings.
                dInfo.SetAccessControl(dSecurity);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached)
                    Debugger.Break();
                Debug.WriteLine(ex);
            }
        }

        /// <summary>
        /// Creating the directory is outside the try, so a failure there reaches the caller. Only
        /// the permission step is allowed to fail quietly.
        /// </summary>
        private static void CheckDirectory(string path)
        {
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            try
            {
                // Get the SID for the BuiltinUserSid
                var sidBuiltinUser = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);

                // Get the NTAccount for the BuiltinUserSid
                var ntAccount = sidBuiltinUser.Translate(typeof(NTAccount));
                // Grants Modify, which lets all local users write into the directory and its
                // contents.
                AddDirectorySecurity(path, ntAccount.ToString(), FileSystemRights.Modify, AccessControlType.Allow);
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached)
                    Debugger.Break();
                Debug.WriteLine(ex);
            }
        }

        #endregion

        #region methods
        
        /// <summary>
        /// fill clickfinder database und all databindings
        /// </summary>
        private void FormCon_Load(object sender, EventArgs e)
        {
            // In batch mode only the title, visibility and worker field are set before generation
            // starts.
            try
            {
                // display setting
                Text = $"{Application.ProductName} {Application.ProductVersion}";

                // hidden mode
                if (_isHidden)
                { this.Hide(); }
                else
                {
                    Show();
                    BringToFront();
                }

                // Keeps the designer's worker in a field as well.
                _backgroundWorkerTransform = backgroundWorkerTransform;

                // batch mode
                if (_runBatch)
                {
                    // Returns right after starting the worker, so the directory check, name
                    // mappings and settings grid are never set up in batch mode.
                    GenerateXmltv();
                    return;
                }

                // continue with GUI mode
                CheckDirectory(ApplicationDataInfo.FullName);
                // The user's mapping is loaded first; on upgrade the default mapping is loaded
                // after it.
                Series.LoadNameReplacements(SeriesMappingPath);
                if (_upgrade)
                    Series.LoadNameReplacements(DefaultSeriesMappingPath); 
                // data bindings
                propertyGridSettings.SelectedObject = new Config();
                // reset updated flag in visual studio debug mode
                if (Debugger.IsAttached)
                    Properties.Settings.Default.UpdateMdb = false;
            }
            catch (Exception exception)
            {
                if (Debugger.IsAttached)
                    Debugger.Break();
                Console.WriteLine(exception);
                throw;
            }
        }

        /// <summary>
        /// startet die Schritte zur Generierung der Datei
        /// asynchron im BackgroundWorker
        /// </summary>
        private void GenerateXmltv()
        {
            // Locks the mapping and config tabs and swaps the generate button for the progress
            // bar; RunWorkerAsync throws if the worker is already busy.
            try
            {
                // Reset Controls
                tabPageMapping.Enabled = false;
                tabPageConfig.Enabled = false;
                progressBarTransform.Value = 0;
                textBoxProgress.ResetText();
                buttonGenerate.Hide();
                progressBarTransform.Show();

                // Reset Binding
                bindingSourceAirTimes.Clear();

                // Start Background Worker
                backgroundWorkerTransform.RunWorkerAsync();
                return;
            }
            catch (Exception exception)
            {
                if (Debugger.IsAttached)
                    Debugger.Break();
                Console.WriteLine(exception);
                throw;
            }
        }

        /// <summary>
        /// Generiert eine Liste von Filmen ausgehend vom globalen Datenbestand
        /// </summary>
        private ICollection<Movie> GetAllMovies()
        {
            // Returns a new list, sorted by name, of one movie per title and channel.
            try
            {
                var result = new List<Movie>();

                // Channels are excluded through a semicolon-separated setting, compared in upper
                // case, so the exclusion ignores case.
                foreach (var filmSenderGroup in tvdatenDataSet.TVDaten.GroupBy(row => row.SenderKennung).Where(group => !Properties.Settings.Default.TmDbExcludeChannels.ToUpper().Split(';').Contains(group.Key.ToUpper())))
                {
                    // Rows count as films when flagged or when IsFilm says so, and blank titles
                    // are skipped. Grouping by title within each channel means the same film on
                    // two channels yields two Movie objects.
                    var filmGroups = filmSenderGroup.Where(row => (row.Film || row.IsFilm()) && !string.IsNullOrWhiteSpace(row.Sendung)).GroupBy(row => row.Sendung);
                    // The original title is taken from the group's first row only.
                    var movies = filmGroups.Select(movieGroup => new Movie(movieGroup.Key, movieGroup.First().Originaltitel, movieGroup));
                    result.AddRange(movies);
                }

                return result.OrderBy(newmovie => newmovie.Name).ToList();
            }
            catch (Exception exception)
            {
                if (Debugger.IsAttached)
                    Debugger.Break();
                Console.WriteLine(exception);
                throw;
            }
        }
        #endregion
    }
}
