/*
 * Runs the XMLTV generation in a background worker and saves the genre and series settings the
 * form edits. The worker starts the TV Movie updater, loads its data into tvdatenDataSet, enriches
 * and re-genres the rows, writes them to XML, turns that XML into XMLTV with an XSL stylesheet,
 * validates it against the DTD and copies it on. Every step reports through the worker's
 * ReportProgress, which lands in ReportProgress(int, string) on the UI thread; there messages pile
 * up in _errorMessage and _logMessages until an error (-1) or the end (100) builds a report and
 * may send mail. The worker steps share files on disk: TvdatenXmlPath is written before the
 * transform reads it, and XmltvFilePath is written before validation and the copy read it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Xsl;
using Garrovel.Xmltv.KissCon.Code;
using Garrovel.Xmltv.KissCon.Properties;
using Microsoft.Win32;

namespace Garrovel.Xmltv.KissCon.GUI
{
    public partial class FormCon : Form
    {
        /// <summary>
        /// Runs the steps of a generation in the background worker; a step that returns false stops
        /// the run, which then ends in "Abgebrochen".
        /// </summary>
        private void backgroundWorkerTransform_DoWork(object sender, DoWorkEventArgs e)
        {
            // Stays true unless the last step is passed, so every early return and every exception
            // ends in the "Abgebrochen" message below.
            var exit = true;
            try
            {
                // The first argument is the bar position; -1 marks a message as an error for
                // ReportProgress.
                backgroundWorkerTransform.ReportProgress(25, @"Anwendung initialisieren... " + Application.ProductVersion);
                // Steps guarded by "return" stop the run, because later steps need their output.
                if (!Initialize()) return;
                backgroundWorkerTransform.ReportProgress(25,
                    $"TV Movie aktualisieren... {(Settings.Default.UpdateMdb ? string.Empty : "[deaktiviert]")}");
                if (Settings.Default.UpdateMdb && !UpdateClickFinder()) return;

                backgroundWorkerTransform.ReportProgress(45, "MDB wird in DataSet geladen...");
                // The rows loaded here feed the enrichment steps, the genre mapping and the XML
                // written at WriteDataSet2Xml.
                if (!FillDataSet()) return;

                backgroundWorkerTransform.ReportProgress(55, "**************************************************");
                backgroundWorkerTransform.ReportProgress(55, "Serieninfos ergänzen...");
                // The enrichment steps and the genre mapping only report a failure; the run
                // continues with the data as it stands.
                if (!ExtendSeriesInfos())
                    backgroundWorkerTransform.ReportProgress(-1,
                        "Beim Ergänzen von Serieninfos sind schwerwiegende Fehler aufgetreten. Die Ergänzung wurde abgebrochen!");

                backgroundWorkerTransform.ReportProgress(65, "**************************************************");
                backgroundWorkerTransform.ReportProgress(65,
                    $"Filminfos ergänzen...{(Settings.Default.UpdateWithTmDb ? string.Empty : "[deaktiviert]")}");
                if (Settings.Default.UpdateWithTmDb && !ExtendMovieInfos())
                    backgroundWorkerTransform.ReportProgress(-1,
                        "Beim Ergänzen von Filminfos sind schwerwiegende Fehler aufgetreten. Die Ergänzung wurde abgebrochen!");

                backgroundWorkerTransform.ReportProgress(67, "**************************************************");
                backgroundWorkerTransform.ReportProgress(67,
                    $"TVM-Genres durch EIT-Genres tauschen...{(Settings.Default.MapGenre2Eit ? string.Empty : @"[deaktiviert]")}");
                // This runs before WriteDataSet2Xml so that the KodiGenre values set here reach
                // the XML the transform reads.
                if (Settings.Default.MapGenre2Eit && !MapTvmGenre2EitGenre())
                    backgroundWorkerTransform.ReportProgress(-1, "Beim Tauschen der TVM-Genre durch EIT-Genre sind schwerwiegende Fehler aufgetreten. Der Austausch wurde abgebrochen!");

                backgroundWorkerTransform.ReportProgress(70, "**************************************************");
                backgroundWorkerTransform.ReportProgress(70, "DataSet schreibt Daten in XML...");
                // The transform reads the file this writes, so the order of these two steps must
                // not change.
                if (!WriteDataSet2Xml()) return;

                backgroundWorkerTransform.ReportProgress(75, "XML nach XmlTV transformieren...");
                if (!Transform2Xmltv()) return;

                // Without DtdValidationCanCancel, validation errors are reported but do not stop the run.
                if (!ValidateXmltv() && Settings.Default.DtdValidationCanCancel) return;

                // Copying comes after validation, so with DtdValidationCanCancel set an invalid
                // file is never copied.
                backgroundWorkerTransform.ReportProgress(90, "XmlTV ins Zielverzeichnis kopieren");
                if (!CopyXmltv2Destination()) return;

                backgroundWorkerTransform.ReportProgress(95, "DVBLink-Mapping abgleichen");
                // Without DVBLink the genres are checked against a local mapping file, if there is one.
                if ((Settings.Default.UseDvbLink || File.Exists(LocalMappingPath)) && !CheckDvbLinkMapping()) return;

                // Reached only when every guarded step returned true.
                exit = false;
            }
            catch (Exception ex)
            {
                // The exception is reported as an error and rethrown, so the worker ends with it;
                // the finally block still reports "Abgebrochen" first.
                if (Debugger.IsAttached) Debugger.Break();
                backgroundWorkerTransform.ReportProgress(-1, $"unerwarteter Fehler: {ex}");
                throw;
            }
            finally
            {
                // "Fertig" is sent with 100, which makes ReportProgress build the report and send
                // mail; "Abgebrochen" uses 0, which only logs.
                if (exit)
                    backgroundWorkerTransform.ReportProgress(0, "Abgebrochen");
                else
                    backgroundWorkerTransform.ReportProgress(100, "Fertig");
            }
        }

        /// <summary>
        /// BackgroundWorker raises this on the UI thread, so the controls can be changed here; the
        /// worker's own code must not touch them.
        /// </summary>
        private void backgroundWorkerTransform_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            try
            {
                // Each call in this file passes a string as the user state.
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
        /// Logging failures are swallowed so that a broken trace listener cannot stop a run or the
        /// report.
        /// </summary>
        private static void Write2Log(string message)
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
        /// Shows the message in the text box and the progress bar, logs it, and at an error (-1) or
        /// at the end (100) builds the report and sends the mails the settings ask for.
        /// </summary>
        private void ReportProgress(int progress, string text)
        {
            try
            {
                // -1 and any value above 100 leave the bar where it is, since setting Value
                // outside its range would throw.
                if (progress >= 0 && progress <= 100) progressBarTransform.Value = progress;
                var progressMessage = new ProgressMessage {Text = text, Progress = progress, Timestamp = DateTime.Now};
                if (progressMessage.IsError)
                {
                    // Errors collect across the whole run; at 100 they head the report and decide
                    // between the error and the success mail.
                    _errorMessage.AppendLine(progressMessage.Message);
                }
                _logMessages += progressMessage.Message + Environment.NewLine;
                // Values below -1 are still logged and kept in _logMessages but not shown in the
                // text box.
                if (progress >= -1) textBoxProgress.AppendText(progressMessage.Message + Environment.NewLine);

                Write2Log(progressMessage.Message);

                // Only an error or the end goes on to the report; every other message stops here.
                if (progress != -1 && progress != 100) return;
                try
                {
                    var sb = new StringBuilder();
                    // Collected errors head the report only at the end; a report built for a
                    // single -1 leaves them out.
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

                    // The latest programme start per channel shows how far each channel's data
                    // reaches.
                    var lastTime =
                        tvdatenDataSet.TVDaten.GroupBy(row => row.SenderKennung)
                        .Select(channel => new {Name = channel.Key, LastBegin = channel.Max(row => row.Beginn)})
                            .ToList();
                    // Sorted ascending, the channel whose data ends first comes first; a channel
                    // whose last start is on day 3 is listed before one reaching day 5.
                    foreach (var channel in lastTime.OrderBy(channel => channel.LastBegin))
                    {
                        sb.Append("[");
                        sb.Append(channel.LastBegin);
                        sb.Append(" -> ");
                        sb.Append(channel.Name);
                        sb.AppendLine("]");
                    }

                    // With SmtpLogInBody the full text of every message so far is appended to the
                    // mail body.
                    if (Settings.Default.SmtpLogInBody)
                    {
                        sb.AppendLine("----------------------------------");
                        sb.Append(_logMessages);
                    }
                    // The live log may be locked by the trace listener, so a copy is attached.
                    var logCopyPath = Path.Combine(ApplicationDataInfo.FullName, "LOG.txt");
                    // A delete failure is only printed, because CopyTo below overwrites the file
                    // anyway.
                    try
                    {
                        if (File.Exists(logCopyPath)) File.Delete(logCopyPath);
                    }
                    catch (Exception e)
                    {
                        if (Debugger.IsAttached) Debugger.Break();
                        Console.WriteLine(e);
                    }
                    // If no log file exists, the attachment path may name a file that is not there
                    // or is left from an earlier run.
                    if (LogFileInfo.Exists) LogFileInfo.CopyTo(logCopyPath, true);

                    // Of the first two calls at most one condition can hold, as they split on
                    // whether errors were collected; this one needs SmtpOnError.
                    Email.SendMailIf(
                        progress == 100 && _errorMessage.Length > 0 &&
                        Settings.Default.SmtpOnError, Settings.Default.SmtpTo,
                        Settings.Default.SmtpFrom,
                        @"KissCon - Fehler :-(", sb.ToString(), new List<string> {logCopyPath});
                    // && binds tighter than ||, so this is SmtpOnSuccess or (SmtpOnUnmapped and at
                    // least one unmapped genre), and only for a run without errors.
                    Email.SendMailIf(
                        progress == 100 && _errorMessage.Length == 0 &&
                        (Settings.Default.SmtpOnSuccess ||
                         Settings.Default.SmtpOnUnmapped && _unmappedGenre.Any()), Settings.Default.SmtpTo,
                        Settings.Default.SmtpFrom,
                        @"KissCon - Erfolg :-)", sb.ToString(), new List<string> {logCopyPath});
                    // With SmtpOnEveryError each single error report gets its own mail, so a run
                    // with five errors can produce five mails plus the one at the end.
                    Email.SendMailIf(
                        progress == -1 && Settings.Default.SmtpOnEveryError,
                        Settings.Default.SmtpTo,
                        Settings.Default.SmtpFrom,
                        @"KissCon - Fehler :-(", sb.ToString(), new List<string> {logCopyPath});
                }
                catch (Exception e)
                {
                    // Failures while building the report or mailing are only printed, so the
                    // progress display keeps working.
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
        /// Looks for the updater in four places, starts it hidden and waits; false means it could
        /// not run, timed out or ended with an error code.
        /// </summary>
        private bool UpdateClickFinder()
        {
            try
            {
                // Registry.GetValue returns null when the key is missing; a missing value gives
                // the empty default, which leaves just UpdaterName as a relative path.
                var registryValue = Registry.GetValue(TvmRegistryKey, "ProgrammPath", string.Empty);
                // The registry path is tried first; each later fallback is used only while the
                // current candidate does not exist.
                var tvmExePath = registryValue == null ? null : Path.Combine(registryValue.ToString(), Settings.Default.UpdaterName);
                if (tvmExePath == null || !File.Exists(tvmExePath))
                {
                    tvmExePath = Settings.Default.CustomUpdaterPath;
                    // The custom setting is either the updater itself or its folder.
                    if (!string.IsNullOrWhiteSpace(tvmExePath))
                        if (!File.Exists(tvmExePath))
                            tvmExePath = Path.Combine(Settings.Default.CustomUpdaterPath,
                                Settings.Default.UpdaterName);
                }
                // File.Exists is false for a null or blank path, so an unset custom path falls
                // through to the application data folder.
                if (!File.Exists(tvmExePath))
                    tvmExePath = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                        Settings.Default.ClickFinderSubTree,
                        Settings.Default.UpdaterName);
                // The Program Files path is the last fallback and is used even if it does not
                // exist; Start then throws and the catch reports it.
                if (!File.Exists(tvmExePath))
                    tvmExePath = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                        Settings.Default.ClickFinderSubTree,
                        Settings.Default.UpdaterName);
                // Shell execute is off, so FileName is started directly; _isHidden passes
                // "/hidden" to the updater.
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
                // 26 keeps the bar just past the 25 reported before the call.
                backgroundWorkerTransform.ReportProgress(26, $" Pfad zum TVM-Updater: {tvmExePath}");
                // If the start fails, the catch below reports the exception and returns false.
                pUpdater.Start();
                // UpdaterTimeout is in minutes.
                if (!pUpdater.WaitForExit(Settings.Default.UpdaterTimeout*60000))
                {
                    // HasExited is checked again, since the updater may end between the timeout
                    // and the kill.
                    if (!pUpdater.HasExited) pUpdater.Kill();
                    // The message prints the raw setting; with UpdaterTimeout 5 the wait was
                    // 300000 ms.
                    backgroundWorkerTransform.ReportProgress(-1,
                        $"TV-Movie-Updater hat sich nicht innerhalb von {Settings.Default.UpdaterTimeout} beendet und wurde daher abgebrochen!");
                    return false;
                }
                // Any non-zero exit code counts as failure and stops the run.
                if (pUpdater.ExitCode != 0)
                {
                    backgroundWorkerTransform.ReportProgress(-1,
                        $"TV-Movie-Updater hat sich mit Fehler beendet. FehlerCode: {pUpdater.ExitCode}");
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                backgroundWorkerTransform.ReportProgress(-1, ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Replaces each row's genre with an EIT genre from the mapping file; rows sharing a genre
        /// are handled as one group.
        /// </summary>
        private bool MapTvmGenre2EitGenre()
        {
            try
            {
                var categories = new List<Category>();
                // The mapping read here is the file SaveEitMapping writes; categories starts empty
                // so only the file's entries count.
                LoadEit(EitPath, categories);
                // GetExtendedGenre is the grouping key, so every row with the same key gets the
                // same EIT genre.
                foreach (var genreGroup in tvdatenDataSet.TVDaten.GroupBy(row => row.GetExtendedGenre()))
                {
                    // A genre without a mapping gets the first EIT genre, the "not mapped" one. The
                    // mapping's names carry the surround characters when SurroundCategory is set.
                    var eitGenre = categories.FirstOrDefault(category => category.Name == genreGroup.Key.SurroundCategory())?.EitGenre ??
                                   Category.EitGenres.FirstOrDefault();
                    // eitGenre is null only when there is no mapping match and Category.EitGenres
                    // is empty; those rows keep their KodiGenre.
                    if (eitGenre != null)
                    {
                        foreach (var row in genreGroup) row.KodiGenre = eitGenre.ValueMember;
                        backgroundWorkerTransform.ReportProgress(67,
                            $@" TVM-Genre '{genreGroup.Key}' durch EIT-Genre '{eitGenre.ValueMember}' ersetzt");
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached) Debugger.Break();
                Console.WriteLine(e);
                // The exception is rethrown rather than returned as false, so it reaches the
                // worker's catch and ends the run.
                throw;
            }
        }

        private bool WriteDataSet2Xml()
        {
            try
            {
                // The XSL transform reads this file.
                tvdatenDataSet.WriteXml(TvdatenXmlPath);
                return true;
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                // A failure is reported as an error; false makes the worker stop before the
                // transform.
                backgroundWorkerTransform.ReportProgress(-1, ex.ToString());
                return false;
            }
        }

        private bool Transform2Xmltv()
        {
            try
            {
                // true turns on XSLT debugging in XslCompiledTransform.
                var xmlTransformer = new XslCompiledTransform(true);
                // The stylesheet is read from the application folder, not from the data folder.
                xmlTransformer.Load(Path.Combine(Application.StartupPath, Settings.Default.XslFileName));
                var xmlParameters = new XsltArgumentList();
                // Without a web address, images point at the TV Movie folder through a file URL; a
                // set address is trimmed of spaces and of slashes at both ends, so " pics/ "
                // becomes "pics".
                var imagesRootPath = string.IsNullOrWhiteSpace(Settings.Default.WebServiceAddress4Images)
                    ? $"file://{ClickFinderInfo.FullName}"
                    : Settings.Default.WebServiceAddress4Images.Trim().Trim('/');
                // All parameters use the empty namespace, so the stylesheet must declare them by
                // these exact names to receive the values.
                xmlParameters.AddParam("imagesRootPath", string.Empty, imagesRootPath);
                xmlParameters.AddParam("channelPostfix", string.Empty, Settings.Default.ChannelPostfix);
                // The format gives day.month and 24-hour time, with no year.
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
                // The top of the star scale is 8 when TmDbVoteConvert2Wmc is set, otherwise 10.
                xmlParameters.AddParam("maxStarRating", string.Empty,
                    Settings.Default.TmDbVoteConvert2Wmc ? 8 : 10);
                // Tells the stylesheet whether KodiGenre was filled, since MapTvmGenre2EitGenre
                // ran only with MapGenre2Eit set.
                xmlParameters.AddParam("useEitGenre", string.Empty,
                    Settings.Default.MapGenre2Eit);

                // The UTF8Encoding argument decides whether a byte order mark is written, so
                // Encode4Windows adds one.
                var xmlSettings = new XmlWriterSettings
                {
                    Indent = true,
                    OmitXmlDeclaration = false,
                    Encoding = new UTF8Encoding(Settings.Default.Encode4Windows)
                };
                // Disposing the writer flushes and closes XmltvFilePath before validation loads
                // it.
                using (var xmlWriter = XmlWriter.Create(XmltvFilePath, xmlSettings))
                    xmlTransformer.Transform(TvdatenXmlPath, xmlParameters, xmlWriter);
                return true;
            }
            catch (Exception ex)
            {
                if (Debugger.IsAttached) Debugger.Break();
                backgroundWorkerTransform.ReportProgress(-1, ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Validates a copy of the XMLTV file against the DTD; the file at XmltvFilePath itself is
        /// left unchanged. Warnings count as errors here too.
        /// </summary>
        private bool ValidateXmltv()
        {
            backgroundWorkerTransform.ReportProgress(85, "DTD-Validierung von XmlTV...");
            try
            {
                var hasErrors = false;
                // The DTD is copied next to the test file, since the DOCTYPE below names it
                // without a folder and it is resolved relative to that file.
                File.Copy(Path.Combine(Application.StartupPath, Settings.Default.DtdFileName),
                    Path.Combine(ApplicationDataInfo.FullName, Settings.Default.DtdFileName), true);
                _xmltvDocument = new XmlDocument();
                _xmltvDocument.Load(XmltvFilePath);
                // A DOCTYPE that points at the local DTD copy lets the reader validate against it.
                _xmltvDocument.InsertBefore(
                    _xmltvDocument.CreateDocumentType("tv", null, Settings.Default.DtdFileName, null),
                    _xmltvDocument.DocumentElement);
                // The document with the added DOCTYPE is saved to a separate test file for the
                // validating reader.
                var path = Path.Combine(ApplicationDataInfo.FullName, "DtdTest.xml");
                _xmltvDocument.Save(path);
                // Parse and the URL resolver let the reader load the external DTD; without them it
                // would not be read.
                var settings = new XmlReaderSettings
                {
                    XmlResolver = new XmlUrlResolver(),
                    DtdProcessing = DtdProcessing.Parse,
                    ValidationType = ValidationType.DTD,
                    ValidationFlags = XmlSchemaValidationFlags.ReportValidationWarnings
                };
                // Each DTD error or warning is reported and sets hasErrors, which the closure
                // shares with this method.
                settings.ValidationEventHandler += (sender, args) =>
                {
                    hasErrors = true;
                    backgroundWorkerTransform.ReportProgress(-1, $"DTD-Fehler: {args.Message}");
                };
                // Reading to the end is what runs the validation; the content itself is not used.
                using (var reader = XmlReader.Create(path, settings))
                    while (reader.Read())
                    {
                    }
                // The test file is deleted only when reading ends without an exception.
                File.Delete(path);
                return !hasErrors;
            }
            catch (Exception e)
            {
                if (Debugger.IsAttached) Debugger.Break();
                backgroundWorkerTransform.ReportProgress(-1, e.ToString());
                // An exception counts as a failed validation, so with DtdValidationCanCancel set
                // it stops the run.
                return false;
            }
        }

        /// <summary>
        /// The episodes grid shows the Episodes of the current series (Mono's BindingSource fails
        /// when the episodes are bound by DataMember to a series list that is set later). Its grid
        /// moves to the old position after the reset, which the new list may not have.
        /// </summary>
        private void bindingSourceSeries_CurrentChanged(object sender, EventArgs e)
        {
            // Resetting to 0 before the list changes keeps the position valid for a new list that
            // may be shorter.
            bindingSourceEpisodes.Position = 0;
            // With no current series, a Type as data source gives an empty list of Episode, so the
            // grid keeps its columns.
            bindingSourceEpisodes.DataSource = (bindingSourceSeries.Current as Series)?.Episodes ?? (object)typeof(Episode);
        }

        /// <summary>
        /// Writes the genre mapping as a mapping element with one tvmGenre element per category:
        /// the name in an attribute, the EIT value as text.
        /// </summary>
        private void SaveEitMapping()
        {
            try
            {
                var eitMapping = new XmlDocument();
                var eitRoot = eitMapping.AppendChild(eitMapping.CreateElement("mapping"));
                foreach (var cat in _categories)
                {
                    var genreNode = eitRoot.AppendChild(eitMapping.CreateElement("tvmGenre"));
                    genreNode.Attributes.Append(eitMapping.CreateAttribute("name")).Value = cat.Name;
                    genreNode.InnerText = cat.EitGenre.ValueMember;
                }

                // An empty list leaves no EIT file.
                if (File.Exists(EitPath)) File.Delete(EitPath);
                // An exception here shows a message box and is then rethrown, so the caller sees
                // it too.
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
        /// Stores which categories and shows are marked for TheTVDB lookups, split into a genres
        /// list and true and false series lists.
        /// </summary>
        private void SaveTheTVDBConfig()
        {
            try
            {
                var reportDoc = new XmlDocument();
                var reportRoot = reportDoc.AppendChild(reportDoc.CreateElement("thetvdb"));
                var genreRoot = reportRoot.AppendChild(reportDoc.CreateElement("genres"));
                var showTrueRoot = reportRoot.AppendChild(reportDoc.CreateElement("seriesTrue"));
                var showFalseRoot = reportRoot.AppendChild(reportDoc.CreateElement("seriesFalse"));

                // Only categories with TheTVDB set are written.
                foreach (var category in _categories.Where(category => category.TheTVDB))
                    genreRoot.AppendChild(reportDoc.CreateElement("genre")).InnerText = category.Name;

                foreach (var show in Category.AllShows)
                {
                    // Shows with no TheTvDb decision are left out; true and false go to their own
                    // lists, with the isMovie and isSeries flags as attributes.
                    if (!show.TheTvDb.HasValue) continue;
                    var entryNode = (show.TheTvDb.Value ? showTrueRoot : showFalseRoot)
                        .AppendChild(reportDoc.CreateElement("serie"));
                    entryNode.InnerText = show.Name;
                    entryNode.Attributes.Append(reportDoc.CreateAttribute("isMovie")).Value = show.IsMovie.ToString();
                    entryNode.Attributes.Append(reportDoc.CreateAttribute("isSeries")).Value = show.IsSeries.ToString();
                }

                // Deleting first means the new document replaces the old file rather than merging
                // with it.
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
    }
}
