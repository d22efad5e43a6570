/*
 * Uses the main window's tabs the way a user would, by setting control properties, clicking
 * buttons and raising protected event methods through reflection, then checks the bound lists, the
 * settings and the files in the data folder. The mapping tab needs categories and shows left by a
 * finished run, so OpenMappingTab first generates once in a form it disposes and then opens a
 * fresh form on that tab. The base class's timer answers message boxes with the Answer field. The
 * import test answers the file dialog the same way with a timer of its own.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Garrovel.Xmltv.KissCon.Code;
using Garrovel.Xmltv.KissCon.GUI;
using Garrovel.Xmltv.KissCon.Properties;
using Xunit;

namespace Garrovel.Xmltv.KissCon.Tests
{
    public class WindowTests : KissTest
    {
        /// <summary>
        /// An extra row with the genre Quiz and no keywords; the mapping tests expect its category
        /// to start without an EIT genre, so it is the only entry left by the unmapped filter.
        /// </summary>
        private const string QuizRow = "INSERT INTO TVDaten (SenderKennung, Sendung, Beginn, Ende, Genre, Keywords, Dauer) " +
                                       "VALUES ('ARD', 'Wer weiß es?', '2026-12-14 18:00:00', '2026-12-14 18:50:00', 'Quiz', '', '50 min');";

        /// <summary>
        /// Calls a protected On... method by name, such as OnKeyUp or OnDoubleClick, so the
        /// control's handlers run as they would for a real event.
        /// </summary>
        private static void Raise(Control control, string onEvent, EventArgs args) =>
            control.GetType().GetMethod(onEvent, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] {args});

        /// <summary>
        /// Reads the list as the binding source currently exposes it, so the result reflects any
        /// filter and sort that are active.
        /// </summary>
        private static T[] Items<T>(FormCon form, string bindingSource) =>
            Get<BindingSource>(form, bindingSource).List.Cast<T>().ToArray();

        /// <summary>
        /// Sorted by name, so the result does not depend on the grid's own sort order.
        /// </summary>
        private static string[] CategoryNames(FormCon form) =>
            Items<Category>(form, "bindingSourceCategory").Select(c => c.Name).OrderBy(n => n).ToArray();

        /// <summary>
        /// The dialog's inner form and controls are private fields; the name is looked up on
        /// FileDialog first and on CommonDialog if it is not found there.
        /// </summary>
        private static T DialogField<T>(object dialog, string name) =>
            (T)(typeof(FileDialog).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance) ?? typeof(CommonDialog).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)).GetValue(dialog);

        /// <summary>
        /// Single throws if the category is missing or appears twice in the filtered list.
        /// </summary>
        private static Category Find(FormCon form, string name) =>
            Items<Category>(form, "bindingSourceCategory").Single(c => c.Name == name);

        private FormCon OpenMappingTab(string extraSql = "")
        {
            MakeDatabase(extraSql);
            // The using block disposes the generating form here, because the base class only keeps
            // the last form opened and disposes that one at the end.
            using (var run = OpenForm()) Assert.Contains("Fertig", Generate(run));
            var form = OpenForm();
            var tabs = Get<TabControl>(form, "tabControlMain");
            tabs.SelectedTab = Get<TabPage>(form, "tabPageMapping");
            // Lets the messages queued by the tab change run before the test reads the tab's
            // lists.
            Application.DoEvents();
            return form;
        }

        private void SelectRows(FormCon form, params string[] names)
        {
            // Selects exactly the rows whose category names are given and clears all the others.
            var grid = Get<DataGridView>(form, "dataGridViewEitGenre");
            grid.ClearSelection();
            foreach (DataGridViewRow row in grid.Rows)
                row.Selected = names.Contains(((Category)row.DataBoundItem).Name);
        }

        /// <summary>
        /// Makes the grid's row (by default its last) the current one, as a click on it does.
        /// </summary>
        private static void ClickRow(FormCon form, string grid, int index = -1)
        {
            var view = Get<DataGridView>(form, grid);
            // An index of -1 picks the last row, and FindIndex also returns -1 for a missing name.
            // CurrentCell must be a visible cell, so the row's first visible cell is used.
            view.CurrentCell = view.Rows[index < 0 ? view.RowCount - 1 : index].Cells.Cast<DataGridViewCell>().First(cell => cell.Visible);
        }

        [Fact]
        public void SettingsTabSwitchesModeSavesResetsImportsAndSendsTestMail()
        {
            var form = OpenForm();
            Get<TabControl>(form, "tabControlMain").SelectedTab = Get<TabPage>(form, "tabPageConfig");
            var grid = Get<PropertyGrid>(form, "propertyGridSettings");
            Assert.IsType<Config>(grid.SelectedObject);
            // The two check boxes work as a pair: checking expert shows Settings.Default itself
            // and unchecks basic, and checking basic again shows a Config object.
            Get<CheckBox>(form, "checkBoxSettingsExpert").Checked = true;
            Assert.Same(Settings.Default, grid.SelectedObject);
            Assert.False(Get<CheckBox>(form, "checkBoxSettingsBasic").Checked);
            Get<CheckBox>(form, "checkBoxSettingsBasic").Checked = true;
            Assert.IsType<Config>(grid.SelectedObject);

            using (var mail = LocalServer.Mail())
            {
                UseMailServer(mail);
                // PerformClick returns only once the confirmation box has closed, which the base
                // class timer does by answering it.
                Get<Button>(form, "buttonTestMail").PerformClick();
                Assert.Contains("Subject: KissCon - Testmail", mail.Output);
                Assert.Contains(MessageBoxes, m => m.StartsWith("Email gesendet"));
            }

            var import = Path.Combine(Work, "import.xml");
            File.WriteAllText(import, "<seriesMapping><pair search=\"Soko\" replace=\"SOKO 5113\" /></seriesMapping>");
            var dialog = Get<OpenFileDialog>(form, "openFileDialogSeriesMapping");
            // Mono's dialog would otherwise open in the folder it last showed, which may be gone.
            dialog.InitialDirectory = Work;
            // The open dialog is modal, so the PerformClick below blocks. This timer ticks inside
            // the dialog's message loop and waits until the dialog's form is visible. It then
            // stops itself, types the file name and clicks open.
            var answer = new Timer {Interval = 100};
            answer.Tick += (sender, args) =>
            {
                // The null-conditional check also covers the time before the dialog has created
                // its form.
                if (DialogField<Form>(dialog, "form")?.Visible != true) return;
                answer.Stop();
                DialogField<ComboBox>(dialog, "fileNameComboBox").Text = import;
                DialogField<Button>(dialog, "openSaveButton").PerformClick();
            };
            answer.Start();
            Get<Button>(form, "buttonImportSeriesMapping").PerformClick();
            answer.Dispose();
            Assert.Contains(Series.NameReplacements, p => p.Search == "Soko" && p.Replace == "SOKO 5113");

            // The value survives Reload only if the save button stored it; the same save is
            // expected to write the imported pair to the series mapping file.
            Settings.Default.MinLength4Film = 99;
            Get<Button>(form, "buttonSaveSettings").PerformClick();
            Assert.Contains("SOKO 5113", File.ReadAllText(DataPath(Settings.Default.SeriesMappingFileName)));
            Settings.Default.Reload();
            Assert.Equal(99, Settings.Default.MinLength4Film);

            // Reset must bring the value back to 75 both in memory and in the stored settings,
            // which the second Reload confirms.
            Get<Button>(form, "buttonResetSettings").PerformClick();
            Assert.Equal(75, Settings.Default.MinLength4Film);
            Settings.Default.Reload();
            Assert.Equal(75, Settings.Default.MinLength4Film);
        }

        [Fact]
        public void UpgradeStartAddsTheShippedNameReplacementsThatTheUserHasNot()
        {
            var userPath = DataPath(Settings.Default.SeriesMappingFileName);
            File.WriteAllText(userPath, "<seriesMapping><pair search=\"Der Alte (1977)\" replace=\"Der Alte\" /></seriesMapping>");
            // The runner may shadow-copy the program, so that no shipped file lies beside it.
            var defaultPath = FormCon.DefaultSeriesMappingPath;
            // Keeps the existing shipped file, or null if there is none, so that finally can
            // restore it or delete the test's copy.
            var shipped = File.Exists(defaultPath) ? File.ReadAllText(defaultPath) : null;
            try
            {
                // The shipped list has one new pair and one pair whose search text the user
                // already has with a different replacement.
                File.WriteAllText(defaultPath, "<seriesMapping><pair search=\"Polizeiruf\" replace=\"Polizeiruf 110\" />" +
                                               "<pair search=\"Der Alte (1977)\" replace=\"Der Alte (anders)\" /></seriesMapping>");
                var form = OpenForm(upgrade: true);
                Get<TabControl>(form, "tabControlMain").SelectedTab = Get<TabPage>(form, "tabPageConfig");
                Get<Button>(form, "buttonSaveSettings").PerformClick();
            }
            finally
            {
                if (shipped == null) File.Delete(defaultPath);
                else File.WriteAllText(defaultPath, shipped);
            }
            // The user's own replacement is kept, and only the pair the user lacked is added.
            Assert.Equal(new[] {"Der Alte (1977) → Der Alte", "Polizeiruf → Polizeiruf 110"},
                XElement.Load(userPath).Elements("pair").Select(p => (string)p.Attribute("search") + " → " + (string)p.Attribute("replace")));
        }

        [Fact]
        public void MappingTabLoadsFiltersAndSetsEitGenreOnSelectedCategories()
        {
            var form = OpenMappingTab(QuizRow);
            Assert.Equal("Detective / Thriller", Find(form, "Krimi (Film)").EitGenre.ValueMember);
            // An unmapped category holds the very first entry of the EIT genre list, not a copy of
            // it.
            Assert.Same(Category.EitGenres.First(), Find(form, "Quiz").EitGenre);
            // In the check box's third state, the test expects both the film and the series in the
            // show list.
            Get<CheckBox>(form, "checkBoxShowTheTvDb").CheckState = CheckState.Indeterminate;
            var shows = Items<Show>(form, "bindingSourceShows").Select(s => s.Name).ToArray();
            Assert.Contains("Der Name der Rose", shows);
            Assert.Contains("Großstadtrevier", shows);

            ClickRow(form, "dataGridViewEitGenre");
            // The filter ignores case: "krimi" keeps the three names that contain Krimi.
            Get<TextBox>(form, "textBoxGenreFilter").Text = "krimi";
            Assert.Equal(new[] {"Krimi", "Krimi (Film)", "Krimi (Serie)"}, CategoryNames(form));
            Get<TextBox>(form, "textBoxGenreFilter").Text = "";
            Get<CheckBox>(form, "checkBoxFilterUnmapped").Checked = true;
            Assert.Equal(new[] {"Quiz"}, CategoryNames(form));
            // With categories as the filter, the show list narrows to the shows of the listed
            // categories, here only the quiz show.
            Get<CheckBox>(form, "checkBoxUseCategoriesAsFilter").Checked = true;
            Assert.Equal(new[] {"Wer weiß es?"}, Items<Show>(form, "bindingSourceShows").Select(s => s.Name));
            Get<CheckBox>(form, "checkBoxUseCategoriesAsFilter").Checked = false;
            ClickRow(form, "dataGridViewShows", Items<Show>(form, "bindingSourceShows").ToList().FindIndex(s => s.Name == "Großstadtrevier"));
            ClickRow(form, "dataGridViewShowCategories");
            // After the show filter, only the film is left, and the test expects it to have one
            // air time.
            Get<TextBox>(form, "textBoxShowFilter").Text = "rose";
            Assert.Equal(new[] {"Der Name der Rose"}, Items<Show>(form, "bindingSourceShows").Select(s => s.Name));
            Assert.Single(Get<BindingSource>(form, "bindingSourceAirTimes").List);

            Get<CheckBox>(form, "checkBoxFilterUnmapped").Checked = false;
            SelectRows(form, "Krimi (Film)", "Krimi (Serie)");
            var combo = Get<ComboBox>(form, "comboBoxEitGenre");
            // The test assumes the combo box lists the EIT genres in the same order as
            // Category.EitGenres. Choosing an index sets that genre on every selected row and
            // leaves the unselected Krimi on its old genre.
            combo.SelectedIndex = Category.EitGenres.ToList().FindIndex(g => g.ValueMember == "Comedy");
            Assert.Equal("Comedy", Find(form, "Krimi (Film)").EitGenre.ValueMember);
            Assert.Equal("Comedy", Find(form, "Krimi (Serie)").EitGenre.ValueMember);
            Assert.Equal("Detective / Thriller", Find(form, "Krimi").EitGenre.ValueMember);

            var grid = Get<DataGridView>(form, "dataGridViewEitGenre");
            // A descending sort on the first column must reverse the binding source's list
            // compared with the ascending names.
            grid.Sort(grid.Columns[0], ListSortDirection.Descending);
            Assert.Equal(Enumerable.Reverse(CategoryNames(form)), Items<Category>(form, "bindingSourceCategory").Select(c => c.Name));
        }

        [Fact]
        public void MappingSaveWritesBothFilesAndReloadReadsThemBackAfterDelete()
        {
            var form = OpenMappingTab(QuizRow);
            Find(form, "Krimi (Film)").EitGenre = Category.EitGenres.Single(g => g.ValueMember == "Comedy");
            // One flag is set on a category and the other on a show in the static list of all
            // shows; the save is expected to write each of them to its own section of the settings
            // file.
            Find(form, "Krimi (Serie)").TheTVDB = true;
            Category.AllShows.Single(s => s.Name == "Musikvideos").TheTvDb = false;
            ClickRow(form, "dataGridViewEitGenre");
            SelectRows(form, "Quiz", "Western (Film)");
            // The Delete key removes both selected categories from the list; the save below must
            // then leave them out of the mapping file.
            Raise(Get<DataGridView>(form, "dataGridViewEitGenre"), "OnKeyUp", new KeyEventArgs(Keys.Delete));
            Assert.DoesNotContain("Quiz", CategoryNames(form));

            Get<Button>(form, "buttonSaveMapping").PerformClick();
            var eit = XElement.Load(DataPath(Settings.Default.EitMappingFileName)).Elements("tvmGenre").ToList();
            Assert.Equal("Comedy", eit.Single(e => (string)e.Attribute("name") == "Krimi (Film)").Value);
            Assert.DoesNotContain(eit, e => (string)e.Attribute("name") == "Quiz" || (string)e.Attribute("name") == "Western (Film)");
            var tvdb = XElement.Load(DataPath(Settings.Default.TheTvDbConfigFileName));
            Assert.Equal(new[] {"Krimi (Serie)"}, tvdb.Element("genres").Elements("genre").Select(e => e.Value));
            Assert.Equal(new[] {"Musikvideos"}, tvdb.Element("seriesFalse").Elements("serie").Select(e => e.Value));

            // After saving, the form still shows the changed genre, both flags, and the deleted
            // category still missing.
            Assert.Equal("Comedy", Find(form, "Krimi (Film)").EitGenre.ValueMember);
            Assert.True(Find(form, "Krimi (Serie)").TheTVDB);
            Assert.False(Category.AllShows.Single(s => s.Name == "Musikvideos").TheTvDb);
            Assert.DoesNotContain("Western (Film)", CategoryNames(form));
        }

        [Fact]
        public void MappingRemoveUnusedAndResetAfterQuestion()
        {
            var form = OpenMappingTab();
            Get<Button>(form, "buttonRemoveUnusedGenres").PerformClick();
            // Only the categories that the shared data uses are left.
            Assert.Equal(new[] {"Krimi (Film)", "Krimi (Serie)", "Musik"}, CategoryNames(form));

            Find(form, "Krimi (Film)").EitGenre = Category.EitGenres.Single(g => g.ValueMember == "Comedy");
            Get<Button>(form, "buttonSaveMapping").PerformClick();
            var eitPath = DataPath(Settings.Default.EitMappingFileName);
            var saved = File.ReadAllText(eitPath);
            // Answer is still No, so the reset asks once and leaves the saved file as it was.
            Get<Button>(form, "buttonResetMapping").PerformClick();
            Assert.Single(MessageBoxes);
            Assert.Equal(saved, File.ReadAllText(eitPath));

            Answer = DialogResult.Yes;
            Get<Button>(form, "buttonResetMapping").PerformClick();
            Assert.Equal(2, MessageBoxes.Count);
            // After a Yes, the mapping file equals the copy beside the program, and the changed
            // genre goes back to its old value.
            Assert.Equal(File.ReadAllText(Path.Combine(Application.StartupPath, Settings.Default.EitMappingFileName)), File.ReadAllText(eitPath));
            Assert.Equal("Detective / Thriller", Find(form, "Krimi (Film)").EitGenre.ValueMember);
        }

        [Fact]
        public void ShiftDoubleClickShowsSeriesCacheAndSaveWritesItBack()
        {
            // A Tatort row whose original title begins with S01E01; the test later expects "Taxi
            // nach Leipzig" as its episode name.
            MakeDatabase("INSERT INTO TVDaten (SenderKennung, Sendung, Beginn, Ende, Originaltitel, Genre, Keywords, Dauer) " +
                         "VALUES ('ARD', 'Tatort', '2026-12-16 20:15:00', '2026-12-16 21:45:00', 'S01E01 Taxi nach Leipzig', 'Krimi', 'Serie', '90 min');");
            var form = OpenForm();
            Assert.Contains("Fertig", Generate(form));
            var tabs = Get<TabControl>(form, "tabControlMain");
            var seriesTab = Get<TabPage>(form, "tabPageSeries");
            // A double-click without Shift leaves the series tab hidden.
            Raise(tabs, "OnDoubleClick", EventArgs.Empty);
            Assert.DoesNotContain(seriesTab, tabs.TabPages.Cast<TabPage>());
            // The keyboard state is static in the process, so finally releases Shift even if the
            // click throws, and later tests do not see it held.
            HoldShift(true);
            try
            {
                Raise(tabs, "OnDoubleClick", EventArgs.Empty);
            }
            finally
            {
                HoldShift(false);
            }
            Assert.Contains(seriesTab, tabs.TabPages.Cast<TabPage>());
            tabs.SelectedTab = seriesTab;
            Application.DoEvents();

            var series = Items<Series>(form, "bindingSourceSeries").Single(s => s.Name == "Großstadtrevier");
            // The test expects a match rate of 2/2 for the series whose two episodes the first
            // data test found.
            Assert.Equal("2/2", series.MatchRate);
            var episodes = Get<DataGridView>(form, "dataGridViewEpisodes").Rows.Cast<DataGridViewRow>()
                .Select(row => ((Episode)row.DataBoundItem).Name).ToArray();
            Assert.Equal(new[] {"Neue Wege", "Schwarze Schafe"}, episodes);
            ClickRow(form, "dataGridViewEpisodes");
            // Choosing another series in the combo box replaces the episode list with that series'
            // episodes.
            Get<ComboBox>(form, "comboBoxSeries").SelectedIndex = Items<Series>(form, "bindingSourceSeries").ToList().FindIndex(s => s.Name == "Tatort");
            Assert.Equal("Taxi nach Leipzig", Get<BindingSource>(form, "bindingSourceEpisodes").List.Cast<Episode>().Single().Name);

            var episode = series.Episodes.Single(e => e.Name == "Neue Wege");
            // The edits are made to the cached objects; saving is expected to write them as
            // attributes while keeping the episode number 4 found earlier.
            episode.TVDBSeries = "Großstadtrevier (1986)";
            episode.MatchDistance = 1;
            Get<Button>(form, "buttonSaveCache").PerformClick();
            Assert.Contains(MessageBoxes, m => m.Contains("Cache gespeichert"));
            var saved = XElement.Load(DataPath(Settings.Default.SeriesInfoFileName)).Elements("series")
                .Single(s => (string)s.Attribute("name") == "Großstadtrevier").Descendants("episode")
                .Single(e => (string)e.Attribute("name") == "Neue Wege");
            Assert.Equal("Großstadtrevier (1986)", (string)saved.Attribute("matchSeries"));
            Assert.Equal("1", (string)saved.Attribute("matchDistance"));
            Assert.Equal("4", (string)saved.Attribute("episodeNumber"));
        }

        [Fact]
        public void ClosingDuringRunAsksAndStaysOpenOnNo()
        {
            MakeDatabase();
            var updater = Path.Combine(Work, "updater.sh");
            // The updater sleeps for 2 seconds, so the run is still busy when the form is closed.
            File.WriteAllText(updater, "#!/bin/sh\nsleep 2\nexit 0\n");
            System.Diagnostics.Process.Start("chmod", "+x \"" + updater + "\"").WaitForExit();
            Settings.Default.UpdateMdb = true;
            Settings.Default.CustomUpdaterPath = updater;
            var form = OpenForm();
            var worker = Get<BackgroundWorker>(form, "backgroundWorkerTransform");
            var ended = false;
            worker.RunWorkerCompleted += (sender, args) => ended = true;
            Get<Button>(form, "buttonGenerate").PerformClick();
            // PerformClick starts the worker and returns at once, so it is still running here.
            Assert.True(worker.IsBusy);
            // Closing during a run asks a question; Answer is still No, so the form must stay
            // open.
            form.Close();
            Assert.Single(MessageBoxes);
            Assert.StartsWith("ACHTUNG", MessageBoxes[0]);
            Assert.True(form.Visible);
            // Waits for the run to end, so the base class does not dispose the form and delete the
            // work folder while the worker is still running.
            Pump(() => ended);
            Assert.Contains("Fertig", Get<TextBox>(form, "textBoxProgress").Text);
        }
    }
}
