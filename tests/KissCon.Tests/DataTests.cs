/*
 * Drives the main window's data steps one at a time through reflection and checks what they
 * produce. Fill calls the private FillDataSet and reads the typed TVDaten rows back. Transform
 * then writes the data set to XML, converts it to XMLTV, checks it against the DTD and loads the
 * written file. Most tests first build the database from the shared SQL, adding statements of
 * their own, and change only the settings they need; the base class resets the settings and
 * empties the data folder before each test. The last two tests call the static title helpers
 * directly.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Windows.Forms;
using Garrovel.Xmltv.KissCon.Daten;
using Garrovel.Xmltv.KissCon.GUI;
using Garrovel.Xmltv.KissCon.Properties;
using Garrovel.Xmltv.Levenshtein;
using Xunit;

namespace Garrovel.Xmltv.KissCon.Tests
{
    /// <summary>
    /// xUnit makes a new instance for every test, so the KissTest constructor runs again before
    /// each one.
    /// </summary>
    public class DataTests : KissTest
    {
        // The test project has no System.Data.DataSetExtensions, so the typed tables are read as DataTables.
        private System.Collections.Generic.List<tvdatenDataSet.TVDatenRow> Fill(FormCon form, bool expected = true)
        {
            // Passing expected = false lets a test check the failure path and still read the
            // table, which stays empty in that case.
            Assert.Equal(expected, (bool)Call(form, "FillDataSet"));
            // The returned rows belong to the form's data set, so a change made to one of them is
            // seen by the transform steps that run afterwards.
            return Get<tvdatenDataSet>(form, "tvdatenDataSet").Tables["TVDaten"].Rows.Cast<tvdatenDataSet.TVDatenRow>().ToList();
        }

        private XElement Transform(FormCon form)
        {
            // The steps run in this order, and the assertion stops at the first one that returns
            // false; its message adds the progress box text so the program's own report shows up.
            foreach (var step in new[] {"WriteDataSet2Xml", "Transform2Xmltv", "ValidateXmltv"})
                Assert.True((bool)Call(form, step), step + ": " + Get<TextBox>(form, "textBoxProgress").Text);
            // The file is read from the data folder under the configured XMLTV file name, and its
            // root is the tv element.
            return XDocument.Load(DataPath(Settings.Default.XmltvFileName)).Root;
        }

        /// <summary>
        /// Single throws unless exactly one programme's text contains the search string, so every
        /// search text used in the tests must be unique in the output.
        /// </summary>
        private static XElement Programme(XElement tv, string text) =>
            tv.Elements("programme").Single(p => p.Value.Contains(text));

        [Fact]
        public void FillDataSetLoadsTablesRewritesPicturesAndReadsEpisodeNumbers()
        {
            // Gives the music show a picture name in a different form; the test then expects that
            // row's picture to be empty, while the film keeps a rewritten name.
            MakeDatabase("UPDATE TVDaten SET Bilddateiname = 'tvm-4711-42.jpg' WHERE Sendung = 'Musikvideos';");
            var form = OpenForm();
            var data = Fill(form);
            Assert.Equal(new[] {"ARD", "VIVA"}, Get<tvdatenDataSet>(form, "tvdatenDataSet").Tables["Sender"].Rows
                .Cast<tvdatenDataSet.SenderRow>().Select(s => s.SenderKennung).OrderBy(s => s));
            Assert.Equal(5, data.Count);
            Assert.Equal("D1_1234567.jpg", data.Single(r => r.Sendung == "Der Name der Rose").Bilddateiname);
            Assert.Equal("", data.Single(r => r.Sendung == "Musikvideos").Bilddateiname);
            // Ordered by start time, so episodes[0] is the earlier broadcast; its season and
            // episode 2/3 must agree with the cache file checked below.
            var episodes = data.Where(r => r.Sendung == "Großstadtrevier").OrderBy(r => r.Beginn).ToList();
            Assert.All(episodes, r => Assert.True(r.HatSerienInfo));
            Assert.Equal(new[] {2, 3, 2, 4}, new[] {episodes[0].Staffel, episodes[0].Folge, episodes[1].Staffel, episodes[1].Folge});
            Assert.Equal("Ein Fall im Hafen.", episodes[0].Beschreibung);
            Assert.Equal("Neue Wege", episodes[1].Originaltitel);
            Assert.False(data.Single(r => r.Sendung == "Der Name der Rose").HatSerienInfo);
            // The fill also writes the episode cache, read here as name to season/episode, e.g.
            // Schwarze Schafe to "2/3"; ToDictionary throws if a name appears twice.
            var cache = XDocument.Load(DataPath(Settings.Default.SeriesInfoFileName)).Descendants("episode")
                .ToDictionary(e => (string)e.Attribute("name"), e => (string)e.Attribute("seasonNumber") + "/" + (string)e.Attribute("episodeNumber"));
            Assert.Equal("2/3", cache["Schwarze Schafe"]);
            Assert.Equal("2/4", cache["Neue Wege"]);
        }

        [Fact]
        public void FillDataSetMergesComedyCentralIntoVivaAndDropsSendepause()
        {
            // Adds a second channel with one show and one break row that has no duration.
            MakeDatabase("INSERT INTO Sender (SenderKennung) VALUES ('Comedy Central');" +
                         "INSERT INTO TVDaten (SenderKennung, Sendung, Beginn, Ende, Keywords, Dauer) VALUES " +
                         "('Comedy Central', 'South Park', '2026-12-15 06:00:00', '2026-12-15 06:30:00', 'Serie', '30 min')," +
                         "('Comedy Central', 'Sendepause', '2026-12-15 06:30:00', '2026-12-15 08:00:00', '', NULL);");
            // With merging switched on, the test expects the show to move to the other channel and
            // the break row to disappear.
            Settings.Default.MergeComedy2Viva = true;
            var data = Fill(OpenForm());
            Assert.DoesNotContain(data, r => r.Sendung == "Sendepause" || r.SenderKennung == "Comedy Central");
            Assert.Equal("VIVA", data.Single(r => r.Sendung == "South Park").SenderKennung);
            Assert.Equal(new DateTime(2026, 12, 15, 4, 2, 0), data.Single(r => r.Sendung == "Musikvideos").Ende);
        }

        [Fact]
        public void FillDataSetWithoutDatabaseReportsErrorAndReturnsFalse()
        {
            // No MakeDatabase call, so the work folder, which the base class sets as the database
            // path, holds no database and the fill must fail.
            var form = OpenForm();
            Assert.Empty(Fill(form, false));
            Assert.Contains("Exception", Get<TextBox>(form, "textBoxProgress").Text);
        }

        [Fact]
        public void TransformAppliesTitleMacroAndFskConversionAndPassesDtd()
        {
            // Adds two credits with roles to every film, one expected as writer and one expected
            // to be left out; the second statement gives one episode a value the test expects as a
            // 7/10 star rating.
            MakeDatabase("UPDATE TVDaten SET Darsteller = Darsteller || ', Umberto Eco (Drehbuch), Tonino Delli Colli (Kamera)' WHERE Film = 1;" +
                         "UPDATE TVDaten SET Interessant = -73 WHERE Originaltitel = 'Schwarze Schafe';");
            // The test expects the film's title to carry its year and the music show's title to
            // stand alone.
            Settings.Default.MacroXmltvTitle = "{Sendung} {Jahr}";
            Settings.Default.ConvertFSK = true;
            var form = OpenForm();
            // Sets a genre on the live row before the transform; the test expects it as the music
            // show's category.
            Fill(form).Single(r => r.Sendung == "Musikvideos").KodiGenre = "Musik";
            var tv = Transform(form);
            Assert.DoesNotContain("DTD-Fehler", Get<TextBox>(form, "textBoxProgress").Text);
            var film = Programme(tv, "Der Name der Rose");
            Assert.Equal("Der Name der Rose 1986", (string)film.Element("title"));
            Assert.Equal("Musikvideos", (string)Programme(tv, "Musikvideos").Element("title"));
            Assert.Equal("MPAA", (string)film.Element("rating").Attribute("system"));
            Assert.Equal("R", (string)film.Element("rating").Element("value"));
            Assert.Equal("3/10", (string)film.Element("star-rating").Element("value"));
            Assert.EndsWith("/D1_1234567.jpg", (string)film.Element("icon").Attribute("src"));
            Assert.Equal("|Krimi|", (string)film.Element("category"));
            var credits = film.Element("credits");
            Assert.Equal("Jean-Jacques Annaud", (string)credits.Element("director"));
            Assert.Equal(new[] {"Sean Connery", "Christian Slater"}, credits.Elements("actor").Select(a => (string)a));
            Assert.Equal("William von Baskerville", (string)credits.Element("actor").Attribute("role"));
            Assert.Equal("Umberto Eco", (string)credits.Element("writer"));
            Assert.DoesNotContain("Tonino", credits.ToString());
            var episode = Programme(tv, "Schwarze Schafe");
            Assert.Equal("7/10", (string)episode.Element("star-rating").Element("value"));
            // "1.2." is season 2, episode 3 from the first test, counted from zero as in XMLTV's
            // xmltv_ns form.
            Assert.Equal("1.2.", (string)episode.Element("episode-num"));
            Assert.Equal("Musik", (string)Programme(tv, "Musikvideos").Element("category"));
        }

        [Fact]
        public void TransformLeavesOutPicturesAndEitGenreWhenSwitchedOff()
        {
            MakeDatabase();
            Settings.Default.WithPictures = false;
            Settings.Default.MapGenre2Eit = false;
            var form = OpenForm();
            // With genre mapping off, the test expects the database category and not the genre set
            // here.
            Fill(form).Single(r => r.Sendung == "Der Name der Rose").KodiGenre = "Film";
            var tv = Transform(form);
            Assert.Empty(tv.Descendants("icon"));
            Assert.Equal("|Krimi|", (string)Programme(tv, "Der Name der Rose").Element("category"));
        }

        [Fact]
        public void ValidateXmltvRejectsFileAgainstDtd()
        {
            var form = OpenForm();
            // Writes a file by hand whose only programme has just a channel, which the test
            // expects the DTD check to reject.
            System.IO.File.WriteAllText(DataPath(Settings.Default.XmltvFileName), "<tv><programme channel=\"ARD\"/></tv>");
            Assert.False((bool)Call(form, "ValidateXmltv"));
            Assert.Contains("DTD-Fehler", Get<TextBox>(form, "textBoxProgress").Text);
        }

        [Fact]
        public void IsMatchAcceptsContainedAndNearTitlesOnly()
        {
            // Containment passes, and so does one changed letter; two changed letters fail, and
            // different words fail.
            Assert.True(FormCon.IsMatch("Großstadtrevier - Neue Wege", "Großstadtrevier"));
            // Both titles simplify to "rückkehr 2", because "die" and "teil" fall out as ignored
            // words, as the Simplify test shows.
            Assert.True(FormCon.IsMatch("Die Rückkehr, Teil 2", "Rückkehr 2"));
            Assert.True(FormCon.IsMatch("Neue Wage", "Neue Wege"));
            Assert.False(FormCon.IsMatch("Neue Wogo", "Neue Wege"));
            Assert.False(FormCon.IsMatch("Schwarze Schafe", "Weiße Wölfe"));
            // "Tore" and "Tor" fail in both orders even though one contains the other, so
            // containment alone is not enough for such short titles.
            Assert.False(FormCon.IsMatch("Tore", "Tor"));
            Assert.False(FormCon.IsMatch("Tor", "Tore"));
        }

        [Fact]
        public void SimplifyDropsPunctuationAndIgnoredWholeWords()
        {
            var ignored = Settings.Default.EpisodeMatchingIgnoredWords;
            // "Die", "der" and "Teil" fall out as whole words; punctuation is dropped, so
            // Jedi-Ritter becomes jediritter; double spaces shrink to one and the text is
            // lowercased.
            Assert.Equal("rückkehr jediritter 2", EditDistance.Simplify("Die  Rückkehr der Jedi-Ritter: Teil 2!", ignored));
            // "DAS" falls out even in capitals, so the ignored words match whatever their case;
            // leading and trailing spaces are trimmed.
            Assert.Equal("theater träume", EditDistance.Simplify(" Theater  DAS Träume ", ignored));
            // A null title yields an empty string rather than throwing.
            Assert.Equal("", EditDistance.Simplify(null, ignored));
        }
    }
}
