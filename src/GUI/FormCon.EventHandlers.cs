/*
 * Event handlers of the main form react to user actions: they filter and repaint the category,
 * show, episode and air-time grids, save settings, mappings and the series cache, and send a test
 * mail. Mapping and TVM data load lazily on the first selection of their tab, guarded by
 * _mappingLoaded and _tvmLoaded, and each load fills the data set before mappings or categories
 * are built. Handlers share _categories and TvmCategories, which the filter methods copy into
 * binding sources. Most handlers that can fail break into an attached debugger, log the exception
 * and rethrow it, while the test-mail handler shows the error in a message box instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Garrovel.Xmltv.KissCon.Code;

namespace Garrovel.Xmltv.KissCon.GUI
{
    public partial class FormCon
        : Form
    {
        /// <summary>
        /// Runs once the background transform has ended; outside batch mode it rebuilds the
        /// mappings, swaps the progress bar back for the generate button and re-enables the mapping
        /// and config tabs.
        /// </summary>
        private void backgroundWorkerTransform_RunWorkerCompleted(object sender,
                                                                  RunWorkerCompletedEventArgs e)
        {
            try
            {
                // In batch mode the form closes after a one-second pause, and nothing more is done.
                if (_runBatch)
                {
                    Thread.Sleep(1000);
                    Close();
                    return;
                }
                InitializeMappings();
                progressBarTransform.Hide();
                buttonGenerate.Show();
                tabPageMapping.Enabled = true;
                tabPageConfig.Enabled = true;
            }
            catch (Exception exc)
            {
                // Breaks only when a debugger is attached, then logs the exception and rethrows it
                // unchanged so the failure still reaches the caller.
                if (Debugger.IsAttached) Debugger.Break();
                Console.WriteLine(exc);
                throw;
            }
        }

        private void bindingSourceCategory_CurrentChanged(object sender, EventArgs e)
        {
            // A new current category refilters the shows only while categories act as a filter;
            // otherwise the show list is left as it is.
            if (checkBoxUseCategoriesAsFilter.Checked)
            {
            FilterShows();
        }
        }

        private void bindingSourceShows_CurrentChanged(object sender, EventArgs e)
        {
            // The cast yields null when the list is empty or the current item is not a Show, and
            // that case clears the air-time list.
            var show = (bindingSourceShows.Current as Show);
            if (show != null)
            {
                // The air-time grid gets the show's rows as a list: Mono's binding source cannot
                // reset a lazy LINQ filter, and Mono's grid moves to the old position after the
                // reset, which the new list may not have.
                bindingSourceAirTimes.Position = 0;
                // ToList evaluates the IsMatch filter over all TVDaten rows once, so the grid
                // holds a fixed snapshot for the selected show.
                bindingSourceAirTimes.DataSource = tvdatenDataSet.TVDaten.Where(show.IsMatch).ToList();
            }
            else
            {
                bindingSourceAirTimes.Clear();
            }
        }

        private void buttonGenerate_Click(object sender,
                                          EventArgs e)
        {
            GenerateXmltv();
        }

        private void buttonRemoveUnusedGenres_Click(object sender,
                                                    EventArgs e)
        {
            RemoveUnusedGenres();
        }

        /// <summary>
        /// Removes each category that no show in Category.AllShows lists, then refilters the
        /// category grid; for example, with categories A and B and shows listing only A, B is
        /// removed.
        /// </summary>
        private void RemoveUnusedGenres()
        {
            try
            {
                buttonRemoveUnusedGenres.Enabled = false;
                // The loop walks a copy from ToList, because removing from _categories while
                // enumerating it directly would invalidate the enumerator.
                foreach (var category in _categories.ToList())
                {
                    if (!Category.AllShows.Any(show => show.Categories.Contains(category)))
                        _categories.Remove(category);
                }
                FilterCategories();
            }
            catch (Exception exc)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Console.WriteLine(exc);
                throw;
            }
            finally
            {
                // Re-enabled in finally, so the button comes back even when removal or filtering
                // throws.
                buttonRemoveUnusedGenres.Enabled = true;
            }
        }

        private void buttonResetSettings_Click(object sender,
                                               EventArgs e)
        {
            Properties.Settings.Default.Reset();
            // Refresh redraws the property grid so it shows the values restored by Reset.
            propertyGridSettings.Refresh();
        }

        private void buttonSaveCache_Click(object sender,
                                           EventArgs e)
        {
            // Copies every episode of every series in the series binding source into the local
            // cache, then writes the cache to storage once and confirms with a message box.
            foreach (var series in bindingSourceSeries.Cast<Series>())
            {
                foreach (var ep in series.Episodes)
                    Series.LocalSeriesCache.UpdateEpisode(
                        series.Name,
                        ep.Name,
                        ep.SeasonNumber,
                        ep.EpisodeNumber,
                        ep.TVDBSeries,
                        ep.TVDBSeriesId,
                        ep.TVDBEpisode,
                        ep.TVDBEpisodeId,
                        ep.MatchDistance,
                        ep.ImagePath);
            }
            Series.LocalSeriesCache.Save();
            MessageBox.Show("Cache gespeichert",
                            "Info",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information);
        }

        private void buttonSaveMappings_Click(object sender, EventArgs e)
        {
            try
            {
                buttonSaveMapping.Enabled = false;
                // The EIT mapping and the TheTVDB configuration are both saved before the mappings
                // are rebuilt, so the rebuild runs after the saved state is complete.
                SaveEitMapping();
                SaveTheTVDBConfig();
                InitializeMappings();
            }
            catch (Exception exc)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Console.WriteLine(exc);
                throw;
            }
            finally
            {
                buttonSaveMapping.Enabled = true;
            }
        }

        private void buttonSaveSettings_Click(object sender,
                                              EventArgs e)
        {
            // Name replacements are written to SeriesMappingPath and the settings saved before
            // InitializeMappings runs, so the rebuilt mappings follow the saved state.
            Series.SaveNameReplacements(SeriesMappingPath);
            Properties.Settings.Default.Save();
            InitializeMappings();
        }

        private void buttonTestMail_Click(object sender,
                                          EventArgs e)
        {
            try
            {
                // Sends to the configured recipient from the configured sender and attaches the
                // log file at LogFileInfo.FullName.
                Email.SendMail(Properties.Settings.Default.SmtpTo,
                               Properties.Settings.Default.SmtpFrom,
                               "KissCon - Testmail",
                               "Dies ist eine Testmail, um die Maileinstellungen in KissCon zu testen!",
                               new List<String> { LogFileInfo.FullName });
                MessageBox.Show("Die Email wurde versandt!",
                                "Email gesendet",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Information);
            }
            catch (Exception exc)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Console.WriteLine(exc);
                // The exception is not rethrown; its message follows two line breaks, since the
                // format string uses {0} twice.
                MessageBox.Show(string.Format("Beim Senden der Email ist ein Fehler aufgetreten!{0}{0}{1}", Environment.NewLine, exc.Message),
                                "Fehler beim Senden",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
            }
        }

        private void checkBoxFilterUnmapped_CheckedChanged(object sender, EventArgs e)
        {
            FilterCategories();
        }

        private void checkBoxSettingsBasic_CheckedChanged(object sender, EventArgs e)
        {
            // The basic and expert boxes mirror each other: setting one sets the other to its
            // opposite, which fires the other handler, and the chain stops because assigning
            // Checked its current value raises no CheckedChanged event.
            checkBoxSettingsExpert.Checked = !checkBoxSettingsBasic.Checked;
            // Basic mode edits a new Config object, while expert mode edits Settings.Default
            // directly.
            propertyGridSettings.SelectedObject = checkBoxSettingsBasic.Checked
                                                      ? new Config()
                                                      : (object)Properties.Settings.Default;
        }

        private void checkBoxSettingsExpert_CheckedChanged(object sender, EventArgs e)
        {
            checkBoxSettingsBasic.Checked = !checkBoxSettingsExpert.Checked;
        }

        private void checkBoxShowTheTvDb_CheckedChanged(object sender, EventArgs e)
        {
            FilterShows();
        }

        private void checkBoxUseCategoriesAsFilter_CheckedChanged(object sender, EventArgs e)
        {
            FilterShows();
        }

        /// <summary>
        /// Owner-draws a series entry: icon offset 3 pixels, name at x+25 and match rate at x+30
        /// one line lower at y+12; series with unmatched episodes get a warning icon, their fore
        /// color and, unless focused, a beige background, while fully matched series get the OK
        /// icon and dim gray text.
        /// </summary>
        private void comboBoxSeries_DrawItem(object sender,
                                             DrawItemEventArgs e)
        {
            try
            {
            Graphics graphics = e.Graphics;
            Rectangle rect = e.Bounds;

            // e.Index is -1 when there is no item to draw, so nothing is painted then.
            if (e.Index < 0) return;

            var series = (Series)comboBoxSeries.Items[e.Index];

            e.DrawBackground();
            if (!e.State.HasFlag(DrawItemState.Focus) && !series.AllEpisodesHaveMatches)
                    graphics.FillRectangle(Brushes.Beige, rect);

                graphics.DrawImage((series.AllEpisodesHaveMatches
                                    ? Properties.Resources.OK
                                    : Properties.Resources.Warning),
                                   rect.X + 3,
                                   rect.Y + 3);
                // The brush is disposed by the using block once both strings are drawn.
                using (var textBrush = new SolidBrush((series.AllEpisodesHaveMatches
                                                           ? Color.DimGray
                                                           : e.ForeColor)))
                {
                graphics.DrawString(series.Name,
                                    e.Font,
                                    textBrush,
                                    rect.X + 25,
                                    rect.Y);
                graphics.DrawString(series.MatchRate,
                                    e.Font,
                                    textBrush,
                                    rect.X + 30,
                                    rect.Y + 12);
                }

            e.DrawFocusRectangle();
            }
            catch (Exception exc)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Debug.WriteLine(exc);
                throw;
            }
        }

        private void dataGridViewCategories_CellPainting(object sender,
                                                         DataGridViewCellPaintingEventArgs e)
        {
            try
            {
                // Only header cells (row -1) of columns after the first are custom drawn; data
                // cells and the first column keep default painting.
                if (e.RowIndex != -1 || e.ColumnIndex <= 0) return;
                e.PaintBackground(e.CellBounds, true);
                // Moving the origin to the cell's bottom-left corner and rotating 270 degrees
                // makes the header text run upward from the bottom edge, drawn 5 pixels in from
                // that corner.
                e.Graphics.TranslateTransform(e.CellBounds.Left, e.CellBounds.Bottom);
                e.Graphics.RotateTransform(270);
                e.Graphics.DrawString(e.FormattedValue.ToString(), e.CellStyle.Font, Brushes.Black, 5, 5);
                e.Graphics.ResetTransform();
                // Handled stops the grid from painting the default header over the rotated text.
                e.Handled = true;
            }
            catch (Exception exc)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Console.WriteLine(exc);
                throw;
            }
        }

        private void dataGridViewCategories_ColumnHeaderMouseClick(object sender,
                                                                   DataGridViewCellMouseEventArgs e)
        {
            // A header click sets that column in all selected rows to the inverse of the first
            // selected row's value; if the first row is true, every selected row becomes false, so
            // a mixed selection ends uniform. Columns 0 and 3 are skipped, and the cast expects a
            // bool in the clicked cell.
            if (e.ColumnIndex == 0 || e.ColumnIndex == 3)
                return;
            var selectedRows = dataGridViewEitGenre.SelectedRows;
            if (selectedRows.Count == 0) return;
            var b = !(bool)selectedRows[0].Cells[e.ColumnIndex].Value;
            foreach (DataGridViewRow selectedRow in selectedRows)
                selectedRow.Cells[e.ColumnIndex].Value = b;
        }

        private void dataGridViewCategories_KeyUp(object sender, KeyEventArgs e)
        {
            // Delete removes the bound Category of each selected row from _categories, and the
            // refilter then updates the grid.
            if (e.KeyCode != Keys.Delete || dataGridViewEitGenre.SelectedRows.Count <= 0) return;
            foreach (var category in (from DataGridViewRow selectedRow in dataGridViewEitGenre.SelectedRows
                                      select selectedRow.DataBoundItem as Category))
                _categories.Remove(category);
            FilterCategories();
        }

        private void dataGridViewCategorySeries_CellPainting(object sender,
                                                             DataGridViewCellPaintingEventArgs e)
        {
            try
            {
                // The condition passes header cells of the top-left corner (column -1), column 0
                // and column 2, and excludes column 1 and any column above 2.
                if (e.RowIndex == -1 && e.ColumnIndex != 1 && e.ColumnIndex <= 2)
                {
                    e.PaintBackground(e.CellBounds, true);
                    e.Graphics.TranslateTransform(e.CellBounds.Left, e.CellBounds.Bottom);
                    e.Graphics.RotateTransform(270);
                    e.Graphics.DrawString(e.FormattedValue.ToString(), e.CellStyle.Font, Brushes.Black, 5, 5);
                    e.Graphics.ResetTransform();
                    e.Handled = true;
                }
            }
            catch (Exception exc)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Console.WriteLine(exc);
                throw;
            }
        }

        private void dataGridViewEpisodes_CellFormatting(object sender,
                                                         DataGridViewCellFormattingEventArgs e)
        {
            // For the HasMatch column the displayed value becomes the OK or Warning image; the
            // bound bool itself is unchanged.
            if (dataGridViewEpisodes.Columns[e.ColumnIndex].Name.Equals("HasMatch"))
                e.Value = ((bool)e.Value
                               ? Properties.Resources.OK
                               : Properties.Resources.Warning);
        }

        private void dataGridViewShows_CellPainting(object sender,
                                                    DataGridViewCellPaintingEventArgs e)
        {
            try
            {
                // Only the first column of data rows is checked; it turns red for shows whose
                // TheTvDb is explicitly false, while null or true keep the default color, and
                // default painting then uses the changed style.
                if (e.RowIndex >= 0 && e.ColumnIndex == 0)
                {
                    var show = dataGridViewShows.Rows[e.RowIndex].DataBoundItem as Show;
                    if (show.TheTvDb.HasValue && !show.TheTvDb.Value) e.CellStyle.BackColor = Color.Red;
                }
            }
            catch (Exception exc)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Console.WriteLine(exc);
                throw;
            }
        }

        private void tabControlMain_DoubleClick(object sender,
                                                EventArgs e)
        {
            // The series tab appears only on a double click with exactly Shift held, so Ctrl+Shift
            // does not count, and the Contains check keeps it from being added twice.
            if ((ModifierKeys != Keys.Shift) || tabControlMain.TabPages.Contains(tabPageSeries))
                return;
            tabControlMain.TabPages.Add(tabPageSeries);
            // The series binding source is filled from the local cache at the moment the tab is
            // shown.
            bindingSourceSeries.DataSource = Series.LocalSeriesCache.Initialize();
        }

        private void tabControlMain_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Each flag is set before its tab loads, so each tab loads at most once; FillDataSet
            // runs again for the second of the two tabs opened.
            if (!_mappingLoaded && (tabControlMain.SelectedTab == tabPageMapping))
            {
                _mappingLoaded = true;
                FillDataSet();
                InitializeMappings();
            }
            if (!_tvmLoaded && (tabControlMain.SelectedTab == tabPageTvm))
            {
                _tvmLoaded = true;
                FillDataSet();
                GetCategories();
                FilterTvmCategories();
        }
        }

        /// <summary>
        /// Rebuilds the TVM category list from TvmCategories: a blank filter keeps all, otherwise a
        /// category stays when its Genre or Keywords contain the input case-insensitively, so
        /// "news" matches a genre "News".
        /// </summary>
        private void FilterTvmCategories()
        {
            bindingSourceTvmCategories.Clear();
            var input = textBoxTvmCategoryFilter.Text.ToLower();
            foreach (var tvmCategory in TvmCategories.Where(cat => string.IsNullOrWhiteSpace(input) ||
                                                                   cat.Genre.ToLower().Contains(input) ||
                                                                   cat.Keywords.ToLower().Contains(input)))
                bindingSourceTvmCategories.Add(tvmCategory);
            }

        private void GetCategories()
        {
            // Rows are grouped by Genre, Kategorietext and Keywords joined with '|'; each group
            // keeps one row per Sendung, sorted by Sendung, and splitting the key back into three
            // parts expects none of the fields to hold a '|'.
            var genreFromTvm = (from @group in tvdatenDataSet.TVDaten.GroupBy(row => row.Genre + "|" + row.Kategorietext + "|" + row.Keywords).Distinct()
                                let list = (from show in @group.GroupBy(show => show.Sendung)
                                            select show.First()).ToList()
                                select new TvmCategory(
                                  @group.Key.Split('|')[0],
                                  @group.Key.Split('|')[1],
                                  @group.Key.Split('|')[2],
                                  list.OrderBy(show => show.Sendung).ToList())).ToList();
            // The list is cleared and refilled in genre order rather than replaced, so anything
            // holding the TvmCategories reference sees the new contents.
            TvmCategories.Clear();
            foreach (var genre in genreFromTvm.OrderBy(genre => genre.Genre))
                TvmCategories.Add(genre);
        }

        private void textBoxGenreFilter_TextChanged(object sender, EventArgs e)
        {
            FilterCategories();
        }

        private void textBoxShowFilter_TextChanged(object sender, EventArgs e)
        {
            FilterShows();
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the designer's components container only on an explicit dispose, then lets
            // the base form release its own resources.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
