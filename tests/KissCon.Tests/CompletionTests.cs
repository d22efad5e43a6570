/*
 * Runs whole generations through the form and reads the written XMLTV file to check the completion
 * steps. These steps fill in series episodes from TheTVDB series files and give films a poster and
 * vote from a local TheMovieDB server. They also write series and movie caches that let a later
 * run do without those sources. Each test first arranges folders, database rows and settings, then
 * calls Generate and checks the log text and the programmes of one title.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml.Linq;
using Garrovel.Xmltv.KissCon.Code;
using Garrovel.Xmltv.KissCon.GUI;
using Garrovel.Xmltv.KissCon.Properties;
using Xunit;

namespace Garrovel.Xmltv.KissCon.Tests
{
    public class CompletionTests : KissTest
    {
        /// <summary>
        /// The poster address expected in a film's icon; it ends with the poster path that is also
        /// saved as imagePath in the movie cache.
        /// </summary>
        private const string Rose = "https://image.tmdb.org/t/p/w500/nameOfTheRose.jpg";
        /// <summary>
        /// A second film, on channel VIVA with the original title 'Die Hard'. Its channel is
        /// spelled in capitals, while the exclusion list below spells it in lower case.
        /// </summary>
        private const string ViVaFilm = "INSERT INTO TVDaten (SenderKennung, Sendung, Beginn, Ende, Originaltitel, Genre, Keywords, Film, Dauer, Herstellungsjahr) " +
                                        "VALUES ('VIVA', 'Stirb langsam', '2026-12-14 20:15:00', '2026-12-14 22:30:00', 'Die Hard', 'Action', 'Film', 1, '135 min', '1988');";
        /// <summary>The TheTVDB folder with just these series files, and the config naming the genre "Krimi (Serie)".</summary>
        private static void TheTvDb(params string[] series)
        {
            var folder = Directory.CreateDirectory(DataPath("TheTVDB")).FullName;
            // Files are named by their position (0.xml, 1.xml and so on), and the config is
            // written again on every call.
            for (var i = 0; i < series.Length; i++) File.WriteAllText(Path.Combine(folder, i + ".xml"), series[i]);
            File.WriteAllText(DataPath("TheTvDbConfig.xml"), "<thetvdb><genres><genre>Krimi (Serie)</genre></genres><seriesTrue/><seriesFalse/></thetvdb>");
        }

        private static string Sample => File.ReadAllText(Path.Combine(Stubs, "thetvdb", "71470.xml"));

        private static void UseTheMovieDb(int port)
        {
            // Sends HTTP through a proxy at the given port and switches on the proxy and
            // TheMovieDB settings, so the film step's requests go to that port.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
            Settings.Default.UseProxy = true;
            Settings.Default.UpdateWithTmDb = true;
        }

        /// <summary>Each programme of that title as "sub-title|episode-num|icon|star-rating".</summary>
        private string[] Programmes(string title) =>
            XDocument.Load(Path.Combine(Work, Settings.Default.XmltvFileName)).Root.Elements("programme")
                .Where(p => (string)p.Element("title") == title)
                .Select(p => string.Join("|", (string)p.Element("sub-title"), (string)p.Element("episode-num"),
                    (string)p.Element("icon")?.Attribute("src"), (string)p.Element("star-rating")?.Element("value")))
                .ToArray();

        [Fact]
        public void SeriesStepCompletesEpisodesFromTheTvDbAndReusesTheCacheWithoutIt()
        {
            TheTvDb(Sample);
            MakeDatabase("UPDATE TVDaten SET Beschreibung = 'Ein Fall im Hafen.' WHERE Originaltitel = 'Schwarze Schafe';");
            var form = OpenForm();
            var text = Generate(form);
            Assert.Contains("Fertig", text);
            Assert.DoesNotContain("[!]", text);
            // Season 2, episode 3 appears as "S2E3" in the sub-title and as "1.2." in episode-num,
            // where both numbers are counted from zero.
            Assert.Contains("S2E3 Schwarze Schafe|1.2.|https://thetvdb.com/banners/episodes/71470/2-3.jpg|", Programmes("Großstadtrevier"));
            Assert.Contains("S2E4 Neue Wege|1.3.|https://thetvdb.com/banners/episodes/71470/2-4.jpg|", Programmes("Großstadtrevier"));
            var cached = XElement.Load(DataPath("SeriesCache.xml")).Descendants("episode").Single(e => (string)e.Attribute("name") == "Schwarze Schafe");
            Assert.Equal("3014", (string)cached.Attribute("matchEpisodeId"));

            TheTvDb();
            ForgetCaches();
            text = Generate(form);
            Assert.DoesNotContain("[!]", text);
            Assert.Contains("S2E3 Schwarze Schafe|1.2.|https://thetvdb.com/banners/episodes/71470/2-3.jpg|", Programmes("Großstadtrevier"));
        }

        [Fact]
        public void SeriesFoundThroughNameReplacementCompletesAnUntitledEpisodeBySeasonAndNumber()
        {
            // The series file now carries another name, so the broadcast title can reach it only
            // through the mapping pair written next.
            TheTvDb(Sample.Replace("name=\"Großstadtrevier\"", "name=\"Hamburger Revier\""));
            File.WriteAllText(DataPath("SeriesMapping.xml"), "<seriesMapping><pair search=\"Großstadtrevier\" replace=\"Hamburger Revier\" /></seriesMapping>");
            // This row has no original title, and its description names episode 5 of season 2. The
            // expected "S2E5" with "1.4." shows the episode was matched by those numbers.
            MakeDatabase("INSERT INTO TVDaten (SenderKennung, Sendung, Beginn, Ende, Originaltitel, Genre, Keywords, Dauer, Herstellungsjahr, Beschreibung) " +
                         "VALUES ('ARD', 'Großstadtrevier', '2026-12-16 18:50:00', '2026-12-16 19:40:00', '', 'Krimi', 'Serie', '50 min', '2008', " +
                         "'Besuch von früher.<br><br>Dies ist die 5. Episode der 2. Staffel.');");
            var text = Generate(OpenForm());
            Assert.DoesNotContain("[!]", text);
            Assert.Contains("S2E5 Alte Freunde|1.4.|https://thetvdb.com/banners/episodes/71470/2-5.jpg|", Programmes("Großstadtrevier"));
        }

        [Fact]
        public void FilmStepAddsPosterAndVoteAndTakesThemFromTheCacheNextTime()
        {
            // The cached vote ("7.3") is read the same in a culture with a decimal dot or comma.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            using (var server = LocalServer.TheMovieDb(Path.Combine(Stubs, "tmdb_movies.json")))
            {
                UseTheMovieDb(server.Port);
                MakeDatabase();
                var form = OpenForm();
                Assert.Contains("Fertig", Generate(form));
                // The vote saved in the cache as 7.3 appears in star-rating as 7/10. The sub-title
                // holds the original title, and episode-num stays empty.
                Assert.Equal(new[] {"The Name of the Rose||" + Rose + "|7/10"}, Programmes("Der Name der Rose"));
                var cached = XElement.Load(DataPath("MovieCache.xml")).Element("movie");
                Assert.Equal("Der Name der Rose 1986 /nameOfTheRose.jpg", $"{cached.Attribute("name").Value} {cached.Attribute("year").Value} {cached.Attribute("imagePath").Value}");
                var requests = server.Output;

                ForgetCaches();
                Assert.Contains("Fertig", Generate(form));
                // The server output is unchanged after the second run, so no new request was sent
                // and the poster and vote came from MovieCache.xml.
                Assert.Equal(requests, server.Output);
                Assert.Equal(new[] {"The Name of the Rose||" + Rose + "|7/10"}, Programmes("Der Name der Rose"));
            }
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            Assert.Equal(7.3, new MovieCache(DataPath("MovieCache.xml")).Movies.Single().StarRating);
        }

        [Fact]
        public void MovieCacheWhoseFolderIsGoneIsFinalizedWithoutEndingTheProgram()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Work, "cache"));
            // Made on a thread of its own, so that no stack keeps the cache alive.
            var thread = new Thread(() => new MovieCache(Path.Combine(folder.FullName, "MovieCache.xml")));
            thread.Start();
            thread.Join();
            // The test has no assert: it fails only if finalizing the collected cache throws
            // because its folder is gone, since an exception from a finalizer ends the process.
            folder.Delete(true);
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        [Fact]
        public void FilmStepFindsByOriginalTitleAndLeavesOutExcludedChannels()
        {
            using (var server = LocalServer.TheMovieDb(Path.Combine(Stubs, "tmdb_movies.json")))
            {
                UseTheMovieDb(server.Port);
                // The VIVA film is left out although the list spells the channel "viva", so the
                // channel match ignores letter case. Its programme keeps only the original title
                // as sub-title, and no search for it reaches the server.
                Settings.Default.TmDbExcludeChannels = "Pro7;viva";
                MakeDatabase("UPDATE TVDaten SET Sendung = 'Im Namen der Rose' WHERE Film = 1;" + ViVaFilm);
                Assert.Contains("Fertig", Generate(OpenForm()));
                Assert.Equal(Rose, Programmes("Im Namen der Rose").Single().Split('|')[2]);
                Assert.Equal("Die Hard|||", Programmes("Stirb langsam").Single());
                var requests = server.Output;
                Assert.Contains("The%20Name%20of%20the%20Rose", requests);
                Assert.DoesNotContain("Stirb", requests);
            }
        }

        [Fact]
        public void FilmStepReportsEachFilmWhenTheMovieDbIsUnreachableAndStillEnds()
        {
            // Binding to port 0 lets the system pick a free port. The listener is stopped again,
            // so connections to that port are refused and every TheMovieDB request fails.
            var listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            UseTheMovieDb(port);
            MakeDatabase(ViVaFilm);
            var text = Generate(OpenForm());
            Assert.Contains("Fehler beim Abfragen der Filmdaten von 'Der Name der Rose'", text);
            Assert.Contains("Fehler beim Abfragen der Filmdaten von 'Stirb langsam'", text);
            Assert.Contains("Fertig", text);
        }
    }
}
