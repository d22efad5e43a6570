/*
 * Runs whole generations through the generate button and checks the progress text, the written
 * files and the mails printed by Python's smtpd debugging server. Generate in the base class
 * clicks the button and pumps the message loop until the background worker reports completion, so
 * every assertion sees a finished run. The last test instead starts the program in batch mode in a
 * process of its own.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Garrovel.Xmltv.KissCon.Properties;
using Xunit;

namespace Garrovel.Xmltv.KissCon.Tests
{
    public class GenerationTests : KissTest
    {
        [Fact]
        public void GenerateWritesValidXmltvReportsUnmappedGenresAndMailsSuccess()
        {
            MakeDatabase();
            // Copies a category map into the work folder, which MappingsPathSubTree below points
            // the mapping step at.
            File.Copy(Path.Combine(Stubs, "xmltv_categorymap.xml"), Path.Combine(Work, "xmltv_categorymap.xml"));
            File.WriteAllText(Path.Combine(Work, "update.sh"), "#!/bin/sh\nexit 0\n");
            // The updater script only exits with 0; chmod makes it runnable, and WaitForExit
            // ensures the flag is set before the run starts.
            Process.Start("chmod", "+x " + Path.Combine(Work, "update.sh")).WaitForExit();
            Settings.Default.UpdateMdb = true;
            Settings.Default.CustomUpdaterPath = Path.Combine(Work, "update.sh");
            Settings.Default.UseDvbLink = true;
            Settings.Default.MappingsPathSubTree = Work;
            using (var mail = LocalServer.Mail())
            {
                UseMailServer(mail);
                Settings.Default.SmtpOnSuccess = true;

                var text = Generate(OpenForm());

                Assert.EndsWith("Fertig", text.Trim());
                // " | E | " marks an error line in the progress text, as the failing-step test
                // below shows.
                Assert.DoesNotContain(" | E | ", text);
                Assert.Contains("kein Mapping für Genre: Music / Ballet / Dance", text);
                Assert.Contains("Subject: KissCon - Erfolg :-)", mail.Output);
            }
            // The mail has let go of its attachment.
            using (File.Open(DataPath("LOG.txt"), FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
            // The file has to be in the data folder and also in the target folder, which the base
            // class sets to the work folder through XmltvPath.
            Assert.True(File.Exists(DataPath(Settings.Default.XmltvFileName)));
            var programmes = XDocument.Load(Path.Combine(Work, Settings.Default.XmltvFileName)).Root.Elements("programme").ToList();
            Assert.Contains(programmes, p => (string)p.Element("title") == "Der Name der Rose" && (string)p.Element("date") == "1986");
            Assert.Contains(programmes, p => (string)p.Element("title") == "Großstadtrevier" && (string)p.Element("episode-num") == "1.2.");
            Assert.Contains("Music / Ballet / Dance", File.ReadAllText(DataPath(Settings.Default.UnmappedFileName)));
        }

        [Fact]
        public void SurroundedGenreNamesGetTheirEitGenre()
        {
            MakeDatabase();
            // With category names surrounded, the test expects the progress text to report that a
            // named genre was replaced by its EIT genre.
            Settings.Default.SurroundCategory = true;
            Assert.Contains("TVM-Genre 'Krimi (Film)' durch EIT-Genre 'Detective / Thriller' ersetzt", Generate(OpenForm()));
        }

        [Fact]
        public void FailingStepStopsTheRunShowsTheErrorAndMailsIt()
        {
            MakeDatabase();
            // A target folder that does not exist, which the test expects to end the run with an
            // error line and "Abgebrochen".
            Settings.Default.XmltvPath = Path.Combine(Work, "fehlt");
            using (var mail = LocalServer.Mail())
            {
                UseMailServer(mail);
                Settings.Default.SmtpOnEveryError = true;

                var text = Generate(OpenForm());

                Assert.Contains(" | E | Zielverzeichnis '" + Settings.Default.XmltvPath + "' ist nicht vorhanden!", text);
                Assert.EndsWith("Abgebrochen", text.Trim());
                Assert.DoesNotContain("DVBLink-Mapping abgleichen", text);
                Assert.Contains("Subject: KissCon - Fehler :-(", mail.Output);
            }
        }

        [Fact]
        public void BatchStartRunsAGenerationAndClosesByItself()
        {
            // Starts the built program under mono in its output folder; no database is made, so
            // the run is expected to end with "Abgebrochen" in the log.
            var start = new ProcessStartInfo("mono", "KissCon.exe /BATCH /hidden")
            {
                UseShellExecute = false,
                WorkingDirectory = System.AppDomain.CurrentDomain.BaseDirectory
            };
            // The child gets the work folder as HOME and XDG_DATA_HOME, which keeps its user files
            // in the work folder.
            start.EnvironmentVariables["HOME"] = Work;
            start.EnvironmentVariables["XDG_DATA_HOME"] = Work;
            using (var program = Process.Start(start))
                Assert.True(program.WaitForExit(60000), "KissCon hat sich nicht selbst beendet");
            var log = File.ReadAllText(DataPath("KissCon.log"));
            Assert.Contains("Anwendung initialisieren...", log);
            Assert.Contains("Abgebrochen", log);
        }
    }
}
