/*
 * Sets up the converter's main window and works out where its data files live. The constructor
 * starts a fresh log file in a machine-wide application data folder and stores the batch, hidden
 * and upgrade flags. It also hides two tabs and copies the EIT genre template into that folder.
 * Most path properties join that folder with file names from the application settings and
 * recompute them on every access. IsMatch and IsDirectMatch compare titles. The click and change
 * handlers edit the series, TVM category and EIT genre mappings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Garrovel.Xmltv.KissCon.GUI
{
    public partial class FormCon : Form
    {
        /// <summary>
        /// Static, so it is shared by every instance of the form; other classes read it through the
        /// static BackgroundWorkerTransform property rather than through a form reference.
        /// </summary>
        private static BackgroundWorker _backgroundWorkerTransform;
        /// <summary>
        /// Set once in the constructor; when true the form has no taskbar button and starts
        /// minimized.
        /// </summary>
        private readonly bool _isHidden;
        /// <summary>
        /// Readonly like the other constructor flags, so the mode chosen at start cannot change for
        /// the lifetime of the form.
        /// </summary>
        private readonly bool _runBatch;
        private bool _mappingLoaded;
        private System.Xml.XmlDocument _xmltvDocument;
        private readonly bool _upgrade;
        private static string _defaultSeriesMappingPath;
        /// <summary>
        /// The full registry path is kept as one string, starting with the hive name, so the key is
        /// written in a single place.
        /// </summary>
        private const string TvmRegistryKey = "HKEY_CURRENT_USER\\software\\classes\\virtualstore\\machine\\software\\wow6432node\\ewe\\tvghost\\gemeinsames";
        private bool _tvmLoaded;

        /// <summary>
        /// Typed data set and table adapters for the TV data; the grid columns declared below are
        /// bound to tables of this set through the binding sources.
        /// </summary>
        private Daten.tvdatenDataSet tvdatenDataSet;
        private Daten.tvdatenDataSetTableAdapters.TableAdapterManager tableAdapterManager;
        private Button buttonGenerate;
        private Daten.tvdatenDataSetTableAdapters.TVDatenTableAdapter tVDatenTableAdapter;
        private BackgroundWorker backgroundWorkerTransform;
        private Daten.tvdatenDataSetTableAdapters.SenderTableAdapter senderTableAdapter;
        private TextBox textBoxProgress;
        private ProgressBar progressBarTransform;
        private TabControl tabControlMain;
        private TabPage tabPageConverter;
        private TabPage tabPageConfig;
        private Panel panelConverter;
        private Panel panelRunSeparator;
        private TabPage tabPageMapping;
        private TableLayoutPanel tableLayoutPanelMappingCommands;
        private Button buttonResetMapping;
        private BindingSource bindingSourceCategory;
        private PropertyGrid propertyGridSettings;
        private Button buttonSaveSettings;
        private TableLayoutPanel tableLayoutPanelConfigCommands;
        private Button buttonResetSettings;
        private SplitContainer splitContainerMapping;
        private TabPage tabPageSeries;
        private SplitContainer splitContainerSeries;
        private DataGridView dataGridViewEpisodes;
        private ComboBox comboBoxSeries;
        private BindingSource bindingSourceSeries;
        private BindingSource bindingSourceEpisodes;
        private Panel panelSeries;
        private GroupBox groupBoxEpisodes;
        private GroupBox groupBoxSeries;
        private GroupBox groupBoxTheTVDB;
        private DataGridViewImageColumn HasMatch;
        private DataGridViewTextBoxColumn seasonNumberDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn episodeNumberDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn nameDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn matchSeriesDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn matchEpisodeDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn matchDistanceDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn imagePathDataGridViewTextBoxColumn;
        private TextBox textBoxGenreFilter;
        private Button buttonSaveCache;
        private BindingSource bindingSourceShows;
        private DataGridView dataGridViewShows;
        private TextBox textBoxShowFilter;
        private BindingSource bindingSourceShowCategories;
        private SplitContainer splitContainerShows;
        private DataGridView dataGridViewShowCategories;
        private BindingSource bindingSourceAirTimes;
        private Button buttonRemoveUnusedGenres;
        private Panel panelCategoryFilter;
        private Panel panelSpaceBottom;
        private ToolTip toolTipManager;
        private DataGridViewCheckBoxColumn TheTvDbCombined;
        private DataGridViewTextBoxColumn nameDataGridViewTextBoxColumn2;
        private DataGridViewCheckBoxColumn IsMovie;
        private DataGridViewCheckBoxColumn IsSeries;
        private DataGridViewTextBoxColumn CategoryCount;
        private DataGridViewTextBoxColumn CategoryString;
        private Panel panelShowFilter;
        private CheckBox checkBoxShowTheTvDb;
        private CheckBox checkBoxFilterUnmapped;
        private Panel panel1;
        private CheckBox checkBoxUseCategoriesAsFilter;
        private DataGridViewTextBoxColumn sendungDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn beginnDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn endeDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn originaltitelDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn Staffel;
        private DataGridViewTextBoxColumn Folge;
        private DataGridViewTextBoxColumn genreDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn kategorietextDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn keywordsDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn senderKennungDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn interessantDataGridViewTextBoxColumn;
        private DataGridViewCheckBoxColumn filmDataGridViewCheckBoxColumn;
        private DataGridViewCheckBoxColumn f16zu9DataGridViewCheckBoxColumn;
        private DataGridViewCheckBoxColumn dolbysuroundDataGridViewCheckBoxColumn;
        private DataGridViewCheckBoxColumn liveDataGridViewCheckBoxColumn;
        private DataGridViewCheckBoxColumn stereoDataGridViewCheckBoxColumn;
        private DataGridViewCheckBoxColumn schwarzweisDataGridViewCheckBoxColumn;
        private DataGridViewCheckBoxColumn telefonDataGridViewCheckBoxColumn;
        private DataGridViewCheckBoxColumn uncodedDataGridViewCheckBoxColumn;
        private DataGridViewCheckBoxColumn untertitelDataGridViewCheckBoxColumn;
        private DataGridViewCheckBoxColumn zweikanaltonDataGridViewCheckBoxColumn;
        private DataGridViewTextBoxColumn bilddateinameDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn dauerDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn herstellungsjahrDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn herstellungslandDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn bewertungenDataGridViewTextBoxColumn;
        private DataGridViewCheckBoxColumn audiodescriptionDataGridViewCheckBoxColumn;
        private DataGridViewTextBoxColumn fSKDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn aktualisierungDataGridViewTextBoxColumn;
        private DataGridViewCheckBoxColumn dolbyDigitalDataGridViewCheckBoxColumn;
        private DataGridViewCheckBoxColumn dolbyDataGridViewCheckBoxColumn;
        private DataGridViewCheckBoxColumn imArchivDataGridViewCheckBoxColumn;
        private DataGridViewCheckBoxColumn wiederholungDataGridViewCheckBoxColumn;
        private DataGridViewTextBoxColumn kurzkritikDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn beschreibungDataGridViewTextBoxColumn;
        private TableLayoutPanel tableLayoutPanelSettingsMode;
        private CheckBox checkBoxSettingsExpert;
        private CheckBox checkBoxSettingsBasic;
        private Button buttonImportSeriesMapping;
        private Button buttonTestMail;
        /// <summary>
        /// Used only by buttonImportSeriesMapping_Click; its chosen file name is read only when the
        /// dialog returns OK.
        /// </summary>
        private OpenFileDialog openFileDialogSeriesMapping;
        private TabPage tabPageTvm;
        private BindingSource bindingSourceTvmCategories;
        private DataGridView dataGridViewTvmCategories;
        private DataGridViewTextBoxColumn genreDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn categoriesDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn Keywords;
        private SplitContainer splitContainerTvm;
        private DataGridView dataGridViewTvmShows;
        private BindingSource bindingSourceTvmShows;
        private DataGridViewTextBoxColumn posDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn senderKennungDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn sendungDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn herstellungsjahrDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn kategorietextDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn dauerDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn kurzBeschreibungDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn interessantDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn kennzifferDataGridViewTextBoxColumn;
        private DataGridViewCheckBoxColumn filmDataGridViewCheckBoxColumn1;
        private DataGridViewCheckBoxColumn f16zu9DataGridViewCheckBoxColumn1;
        private DataGridViewCheckBoxColumn dolbysuroundDataGridViewCheckBoxColumn1;
        private DataGridViewCheckBoxColumn liveDataGridViewCheckBoxColumn1;
        private DataGridViewCheckBoxColumn stereoDataGridViewCheckBoxColumn1;
        private DataGridViewCheckBoxColumn schwarzweisDataGridViewCheckBoxColumn1;
        private DataGridViewCheckBoxColumn telefonDataGridViewCheckBoxColumn1;
        private DataGridViewCheckBoxColumn uncodedDataGridViewCheckBoxColumn1;
        private DataGridViewCheckBoxColumn untertitelDataGridViewCheckBoxColumn1;
        private DataGridViewCheckBoxColumn zweikanaltonDataGridViewCheckBoxColumn1;
        private DataGridViewTextBoxColumn sendungIDDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn bilddateinameDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn genreDataGridViewTextBoxColumn2;
        private DataGridViewTextBoxColumn herstellungslandDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn originaltitelDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn regieDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn darstellerDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn bewertungenDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn beschreibungDataGridViewTextBoxColumn1;
        private DataGridViewCheckBoxColumn bilddateiHeruntergeladenDataGridViewCheckBoxColumn;
        private DataGridViewCheckBoxColumn inFavoritenlisteDataGridViewCheckBoxColumn;
        private DataGridViewTextBoxColumn kurzkritikDataGridViewTextBoxColumn1;
        private DataGridViewCheckBoxColumn audiodescriptionDataGridViewCheckBoxColumn1;
        private DataGridViewTextBoxColumn fSKDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn vPSDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn aktualisierungDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn showviewVPSDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn keywordsDataGridViewTextBoxColumn1;
        private DataGridViewCheckBoxColumn dolbyDigitalDataGridViewCheckBoxColumn1;
        private DataGridViewCheckBoxColumn dolbyDataGridViewCheckBoxColumn1;
        private DataGridViewCheckBoxColumn imArchivDataGridViewCheckBoxColumn1;
        private DataGridViewTextBoxColumn beginnDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn endeDataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn inhaltIDDataGridViewTextBoxColumn;
        private DataGridViewCheckBoxColumn wiederholungDataGridViewCheckBoxColumn1;
        private DataGridViewTextBoxColumn datumDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn uhrzeitDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn hyperLinkZielseiteDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn staffelDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn folgeDataGridViewTextBoxColumn;
        private DataGridViewCheckBoxColumn hatSerienInfoDataGridViewCheckBoxColumn;
        private DataGridViewTextBoxColumn tvDbImagePathDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn rowErrorDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn rowStateDataGridViewTextBoxColumn;
        private DataGridViewTextBoxColumn tableDataGridViewTextBoxColumn;
        private DataGridViewCheckBoxColumn hasErrorsDataGridViewCheckBoxColumn;
        private TextBox textBoxTvmCategoryFilter;
        private DataGridView dataGridViewEitGenre;
        /// <summary>
        /// Its selection is written into every row selected in dataGridViewEitGenre by
        /// comboBoxEitGenre_SelectedIndexChanged.
        /// </summary>
        private ComboBox comboBoxEitGenre;
        private BindingSource bindingSourceEitGenres;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn1;
        private DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn21;
        private DataGridViewTextBoxColumn EitGenre;
        private Button buttonSaveMapping;

        /// <summary>
        /// Die erforderliche Designervariable.
        /// </summary>
        // ReSharper disable once NotAccessedField.Local
        private System.ComponentModel.IContainer components = null;

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Initialize the Form
        /// </summary>
        public FormCon(bool runBatch, bool isHidden, bool upgrade)
        {
            // Must run first, because the lines below use tabControlMain and the tab pages that it
            // creates.
            InitializeComponent();
            // Any failure while setting up makes the catch below break into an attached debugger,
            // print the exception and rethrow it, so the form is never half built.
            try
            {
                // Deleting the previous log first means the listener below starts on an empty
                // file, so the log holds only the current run.
                if (LogFileInfo.Exists) LogFileInfo.Delete();
                var traceListener = new TextWriterTraceListener(LogFileInfo.FullName, "KissConLog");
                // Registers the file listener with Log, so trace output written through Log from
                // here on reaches KissCon.log.
                Log.Listeners.Add(traceListener);
                
                _runBatch = runBatch;
                _isHidden = isHidden;
                _upgrade = upgrade;
                // In hidden mode the window has no taskbar button and opens minimized; otherwise
                // it opens normally.
                ShowInTaskbar = !isHidden;
                WindowState = isHidden ? FormWindowState.Minimized : FormWindowState.Normal;

                // Remove only detaches the pages from the tab control; the page objects stay in
                // their fields with all their controls.
                tabControlMain.TabPages.Remove(tabPageSeries);
                tabControlMain.TabPages.Remove(tabPageTvm);

                // Called without overwrite, so an existing EIT mapping in the data folder,
                // including any user edits, is kept and only a missing one is copied.
                LoadDefaultEitMapping();
                // The clock is switched on only when a debugger is attached at construction time.
                Tools.Clock.Enabled = System.Diagnostics.Debugger.IsAttached;
            }
            catch (Exception e)
            {
                // ReSharper disable once UnreachableCode
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                // ReSharper disable once LocalizableElement
                Console.WriteLine(e);
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
        }

        /// <summary>
        /// Load the EIT mapping from the common AppData folder
        /// Copy from application files if needed
        /// </summary>
        private void LoadDefaultEitMapping(bool overwrite = false)
        {
            // Errors are reported in a message box and not rethrown, so the constructor goes on
            // even when the template cannot be copied.
            try
            {
                // The template sits next to the executable and has the same file name as the
                // working copy at EitPath, differing only in its folder.
                var sourcePath = Path.Combine(Application.StartupPath,
                    Properties.Settings.Default.EitMappingFileName);

                // Copy EIT mapping from application folder to common AppData folder
                if (File.Exists(sourcePath))
                {
                    // Copies when the working file is missing or when the caller forces it: with
                    // overwrite false and an existing file nothing happens, while
                    // buttonResetMapping_Click passes true to replace it.
                    if (!File.Exists(EitPath) | overwrite)
                    {
                        // File.Copy does not create folders, so the application data folder must
                        // already exist; otherwise it throws and the catch below reports it.
                        File.Copy(sourcePath, EitPath, overwrite);
                        // The genre names are wrapped only right after a fresh copy, so an
                        // existing file is never wrapped a second time.
                        if (Properties.Settings.Default.SurroundCategory)
                        {
                            // Each tvmGenre element must have a name attribute; a missing one
                            // throws, and the exception is shown by the catch below.
                            var xDoc = XDocument.Load(EitPath);
                            // Example: with "#" as the surround character, a genre named Drama
                            // becomes #Drama#, the character being placed on both sides by the
                            // {0}{1}{0} format.
                            foreach (var genre in xDoc.Descendants("tvmGenre"))
                                genre.Attribute("name").Value = string.Format("{0}{1}{0}",
                                    Properties.Settings.Default.SurroundCategoryChar, genre.Attribute("name").Value);
                            // Saves over the file just copied, so the file on disk holds the
                            // wrapped names.
                            xDoc.Save(EitPath);
                        }
                    }
                }
                else
                {
                    // When the template is missing, nothing is copied and the message shows the
                    // path that was searched.
                    MessageBox.Show($@"Kein Template für EIT-Genres gefunden!{Environment.NewLine}{sourcePath}");
                }
            }
            catch (Exception e)
            {
                // ReSharper disable once UnreachableCode
                if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                // Shows the whole exception text, including IO errors from the copy and XML errors
                // from loading or saving.
                MessageBox.Show($@"EIT-Template-Datei konnte nicht kopiert werden!{Environment.NewLine}{e}");
            }
        }

        /// <summary>
        /// Lies under the machine-wide common application data folder, not the per-user one, and is
        /// a new object on each access; reading it does not create the folder.
        /// </summary>
        internal static DirectoryInfo ApplicationDataInfo => new DirectoryInfo(Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "KissCon"));

        /// <summary>
        /// Read-only static access to the shared worker field.
        /// </summary>
        internal static BackgroundWorker BackgroundWorkerTransform => _backgroundWorkerTransform;

        /// <summary>
        /// Like the paths below, this is rebuilt on every read, so a changed file name in the
        /// settings takes effect without a restart.
        /// </summary>
        internal static string MovieCachePath => Path.Combine(ApplicationDataInfo.FullName,
            Properties.Settings.Default.MovieInfoFileName);

        internal static string SeriesCachePath => Path.Combine(ApplicationDataInfo.FullName,
            Properties.Settings.Default.SeriesInfoFileName);

        internal static string TheTvDbMappingPath => Path.Combine(ApplicationDataInfo.FullName,
            Properties.Settings.Default.TheTvDbMappingFileName);

        /// <summary>
        /// Lives in the data folder, unlike DefaultSeriesMappingPath, which points next to the
        /// executing assembly and uses the same settings file name.
        /// </summary>
        private static string SeriesMappingPath => Path.Combine(ApplicationDataInfo.FullName,
            Properties.Settings.Default.SeriesMappingFileName);

        /// <summary>
        /// Built lazily and cached in a static field, so it is worked out once per process; a later
        /// change of SeriesMappingFileName is not picked up after the first read.
        /// </summary>
        internal static string DefaultSeriesMappingPath
        {
            get
            {
                // A blank cached value counts as not yet computed, so an empty string is rebuilt
                // just as null is.
                if (string.IsNullOrWhiteSpace(_defaultSeriesMappingPath))
                {
                    // Uses the location of the executing assembly, so the path follows the folder
                    // the program was started from.
                    var appFileInfo = new FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
                    _defaultSeriesMappingPath = Path.Combine(appFileInfo.Directory.FullName,
                        Properties.Settings.Default.SeriesMappingFileName);
                }
                return _defaultSeriesMappingPath;
            }
        }

        /// <summary>
        /// Finds the folder holding the database file named by MdbName. A configured custom folder
        /// wins if the file exists there; otherwise the roaming AppData and Program Files copies
        /// under ClickFinderSubTree are compared.
        /// </summary>
        private DirectoryInfo ClickFinderInfo
        {
            get
            {
                try
                {
                    string filePath;

                    // The file path is joined before the blank check, so CustomClickfinderPath
                    // must not be null when this runs.
                    filePath = Path.Combine(Properties.Settings.Default.CustomClickfinderPath,
                        Properties.Settings.Default.MdbName);
                    // A custom folder that is set but lacks the database file is ignored, and the
                    // search falls back to the standard locations.
                    if (!string.IsNullOrWhiteSpace(Properties.Settings.Default.CustomClickfinderPath) &&
                        File.Exists(filePath))
                        return new DirectoryInfo(Properties.Settings.Default.CustomClickfinderPath);

                    var fileInfos = new List<FileInfo>();
                    filePath = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                        Properties.Settings.Default.ClickFinderSubTree,
                        Properties.Settings.Default.MdbName);
                    if (File.Exists(filePath)) fileInfos.Add(new FileInfo(filePath));

                    filePath = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                        Properties.Settings.Default.ClickFinderSubTree,
                        Properties.Settings.Default.MdbName);
                    if (File.Exists(filePath)) fileInfos.Add(new FileInfo(filePath));

                    // Sorting ascending by write time and taking the last item picks the newest
                    // copy. Example: if the AppData copy was written later than the Program Files
                    // one, AppData is returned. On equal times the stable sort keeps the Program
                    // Files copy last, so it wins.
                    var fileInfo = fileInfos.OrderBy(info => info.LastWriteTimeUtc).LastOrDefault();

                    // ReSharper disable once PossibleNullReferenceException
                    return fileInfo.Directory;
                }
                catch (Exception e)
                {
                    // ReSharper disable once UnreachableCode
                    if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                    System.Diagnostics.Debug.WriteLine(e);
                    throw;
                }
            }
        }

        private string HiddenPath => Path.Combine(
            ApplicationDataInfo.FullName, Properties.Settings.Default.HiddenFileName);

        private string EitPath => Path.Combine(
            ApplicationDataInfo.FullName, Properties.Settings.Default.EitMappingFileName);

        private string LocalMappingPath => Path.Combine(
            ApplicationDataInfo.FullName, Properties.Settings.Default.MappingsFileName);

        /// <summary>
        /// The log name is fixed rather than taken from the settings, and it shares the data folder
        /// with the other working files.
        /// </summary>
        private FileInfo LogFileInfo => new FileInfo(
            Path.Combine(ApplicationDataInfo.FullName, "KissCon.log"));

        /// <summary>
        /// Joins the subtree and file name from the settings; a relative result is anchored at the
        /// 32-bit Program Files folder, and a rooted subtree is used as it stands.
        /// </summary>
        private string MappingsPath
        {
            get
            {
                var mappingsPath =
                    Path.Combine(Properties.Settings.Default.MappingsPathSubTree,
                        Properties.Settings.Default.MappingsFileName);
                // Example: a subtree of Vendor\App and a file of map.xml give a relative path, so
                // the result becomes the x86 Program Files folder joined with Vendor\App\map.xml.
                if (!Path.IsPathRooted(mappingsPath))
                    mappingsPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
                        mappingsPath);
                return mappingsPath;
            }
        }

        private string TheTvDbConfigPath => Path.Combine(
            ApplicationDataInfo.FullName, Properties.Settings.Default.TheTvDbConfigFileName);

        private string TvdatenXmlPath => Path.Combine(
            ApplicationDataInfo.FullName, Properties.Settings.Default.RawXmlFileName);

        private string UnmappedPath => Path.Combine(
            ApplicationDataInfo.FullName, Properties.Settings.Default.UnmappedFileName);

        private string XmltvFilePath => Path.Combine(
            ApplicationDataInfo.FullName, Properties.Settings.Default.XmltvFileName);


        /// <summary>
        /// Both strings go through Simplify with the configured ignored words before comparing. A
        /// prefix or suffix hit is tried first, and only when that fails is the edit distance
        /// between the simplified strings checked.
        /// </summary>
        public static bool IsMatch(string match, string name)
        {
            var nameSimple = Levenshtein.EditDistance.Simplify(name, Properties.Settings.Default.EpisodeMatchingIgnoredWords);
            var matchSimple = Levenshtein.EditDistance.Simplify(match, Properties.Settings.Default.EpisodeMatchingIgnoredWords);
            // IsValidDistance receives the original, unsimplified name, while the distance itself
            // is measured between the simplified strings.
            return IsDirectMatch(matchSimple, nameSimple) || Levenshtein.EditDistance.IsValidDistance(Levenshtein.EditDistance.YetiLevenshtein(matchSimple, nameSimple), name);
        }

        /// <summary>
        /// True when one string is a prefix or suffix of the other. Blank strings and strings
        /// shorter than four characters never match, so a short word cannot count as a prefix of
        /// many longer titles.
        /// </summary>
        internal static bool IsDirectMatch(string match, string name)
        {
            if (string.IsNullOrWhiteSpace(match) ||
                string.IsNullOrWhiteSpace(name) ||
                match.Length < 4 ||
                name.Length < 4) return false;
            // StartsWith and EndsWith here are case-sensitive and culture-aware. Example: Pilot
            // against Pilot Part 2 matches as a prefix, and Ende against Das Ende matches as a
            // suffix.
            return match.StartsWith(name) ||
                   name.StartsWith(match) ||
                   match.EndsWith(name) ||
                   name.EndsWith(match);
        }

        /// <summary>
        /// Cancelling the dialog leaves the current name replacements untouched; only OK loads the
        /// chosen file.
        /// </summary>
        private void buttonImportSeriesMapping_Click(object sender, EventArgs e)
        {
            if (openFileDialogSeriesMapping.ShowDialog(this) == DialogResult.OK)
                Code.Series.LoadNameReplacements(openFileDialogSeriesMapping.FileName);
        }

        /// <summary>
        /// Refilters on every text change, so each keystroke in the filter box reapplies the TVM
        /// category filter.
        /// </summary>
        private void textBoxTvmCategoryFilter_TextChanged(object sender, EventArgs e)
        {
            FilterTvmCategories();
        }

        /// <summary>
        /// Applies the chosen genre to every selected row at once. Example: with three rows
        /// selected, all three categories get the same EitGenre.
        /// </summary>
        private void comboBoxEitGenre_SelectedIndexChanged(object sender, EventArgs e)
        {
            var rows = dataGridViewEitGenre
                .SelectedRows.OfType<DataGridViewRow>()
                .Select(row => row.DataBoundItem).Cast<Code.Category>();
            foreach (var category in rows)
            {
                // The as cast yields null when the selected item is not an EitGenre, which clears
                // the genre of those categories.
                category.EitGenre = comboBoxEitGenre.SelectedItem as Code.EitGenre;
            }
        }

        /// <summary>
        /// Asks first and stops on anything but Yes. Unused genres are removed, the mapping file is
        /// then overwritten from the template, and the mappings are initialized last.
        /// </summary>
        private void buttonResetMapping_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(@"Wollen Sie das EIT-Mapping zurücksetzen?", @"Reset EIT-Mapping",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            RemoveUnusedGenres();
            LoadDefaultEitMapping(true);
            InitializeMappings();
        }

        /// <summary>
        /// Readonly reference, but the list itself can still be filled and cleared.
        /// </summary>
        private readonly List<string> _unmappedGenre = new List<string>();

        private List<Code.Category> _categories = new List<Code.Category>();

        /// <summary>
        /// The counters start at -1, a value no real count can take, so it can never be confused
        /// with a count of zero.
        /// </summary>
        private int _episodesWithoutInfo = -1;

        private int _episodesWithoutPicture = -1;

        private string _logMessages = String.Empty;

        private int _movieInfo = -1;

        private int _seriesWithoutInfo = -1;

        /// <summary>
        /// One builder collects the error text, so messages can be appended over time and read out
        /// as a single string.
        /// </summary>
        private readonly StringBuilder _errorMessage = new StringBuilder();

        /// <summary>
        /// A BindingList raises list-change events, so controls bound to it update when categories
        /// are added or removed; the getter-only property keeps the same list for the life of the
        /// form.
        /// </summary>
        private BindingList<Code.TvmCategory> TvmCategories { get; } = new BindingList<Code.TvmCategory>();

        #endregion Vom Windows Form-Designer generierter Code
    }
}
