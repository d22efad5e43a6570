/*
 * Persists lookup results per title and year as movie elements under a movieList root in an XML
 * file, and uses them to fill image file names and ratings into TV data rows. Construction loads
 * the file at once; an unreadable file is moved aside as .err and the cache starts empty.
 * Initialize then prunes entries, saves and builds the name-sorted Movies list. UpdateMovie adds
 * or refreshes an entry only in the in-memory tree, and Save writes the tree through a .test file
 * that must parse back before it replaces the cache. ExtendMovie reads only entries younger than
 * the decay time, and moves each row that got an image and, if votes are used, a rating from Rows
 * to CompleteRows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using Garrovel.Xmltv.KissCon.Daten;
using Garrovel.Xmltv.KissCon.Properties;
using DataRow = Garrovel.Xmltv.KissCon.Daten.tvdatenDataSet.TVDatenRow;

namespace Garrovel.Xmltv.KissCon.Code
{
    internal class MovieCache
    {
        /// <summary>
        /// Path of the cache file. ".test" is appended for the temporary write copy and ".err" for
        /// a file that failed to load.
        /// </summary>
        private readonly string _cachePath;

        /// <summary>
        /// Root of the whole cache tree. Every lookup and update works on this in-memory tree, and
        /// only Save writes it back.
        /// </summary>
        private XElement _movieElement;

        public MovieCache(string path)
        {
            _cachePath = path;
            Load();
        }

        /// <summary>
        /// Writes the tree back one more time when the cache is finalized, so updates made since
        /// the last Save can still reach the file.
        /// </summary>
        ~MovieCache()
        {
            try
            {
                Save();
            }
            catch (Exception ex)
            {
                // An exception on the finalizer thread would end the program.
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Built only by Initialize and sorted by name. Later UpdateMovie calls change the XML tree
        /// but not this list.
        /// </summary>
        public BindingList<Movie> Movies { get; private set; }

        internal void GetMovieInfos(ICollection<Movie> movieList)
        {
            try
            {
                // Only movies that still have open rows are extended, and the filter is evaluated
                // once before any movie changes.
                foreach (var movie in movieList.Where(movie => !movie.Complete).ToList())
                {
                    ExtendMovie(movie);
                }
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    System.Diagnostics.Debugger.Break();
                }
                Console.WriteLine(ex);
                throw;
            }
        }

        internal void ExtendMovie(Movie movie)
        {
            try
            {
                // The loop runs over a copy of Rows because completed rows are removed from
                // movie.Rows inside it; removing from a List while enumerating it would throw.
                foreach (var row in movie.Rows.ToList())
                {
                    // Cache-Suche nach Attribut und Ergänzung
                    var year = string.IsNullOrWhiteSpace(row.Herstellungsjahr) ? "-" : row.Herstellungsjahr;
                    // The cached year must occur inside the row's year text, which is a
                    // containment test rather than equality. A row year "1999" therefore finds an
                    // entry with year "1999" or "99", and a row without a year is searched as "-".
                    // Only the first such entry is used.
                    var movieElement = _movieElement.Elements("movie").FirstOrDefault(m => m.Attribute("name").Value == movie.Name && year.Contains(m.Attribute("year").Value));
                    // A row without a cache entry stays open in Rows.
                    if (movieElement == null)
                        continue;

                    try
                    {
                        var timestampAttribute = movieElement.Attribute("timestamp");
                        // Entries without a timestamp, or older than MovieCacheDecayTime days, are
                        // skipped and the row stays open. With a decay time of 30, an entry
                        // written 31 days ago is ignored. A timestamp that cannot be parsed throws
                        // and ends the whole call.
                        if (timestampAttribute == null)
                            continue;
                        var timeStamp = Convert.ToDateTime(timestampAttribute.Value);
                        if (DateTime.Now.Subtract(timeStamp).TotalDays > Settings.Default.MovieCacheDecayTime)
                        {
                            continue;
                        }

                        var matchMovieAttribute = movieElement.Attribute("matchMovie");
                        // Only the presence of matchMovie is checked here, so an entry with an
                        // empty match still counts.
                        if (matchMovieAttribute == null)
                            continue;

                        // complete records that the row received an image from the cache in this
                        // pass. A row that already has its own image name while TmDbImageFirst is
                        // off keeps that name and is not moved.
                        var complete = false;
                        if (movieElement.Attribute("imagePath") != null)
                        {
                            var imagePathAttribute = movieElement.Attribute("imagePath").Value;
                            if (!string.IsNullOrWhiteSpace(imagePathAttribute) && (Settings.Default.TmDbImageFirst || string.IsNullOrWhiteSpace(row.Bilddateiname)))
                            {
                                // Argument 0 of the TmDbImageRoot format is the image quality
                                // setting, and argument 1 is the cached path.
                                row.Bilddateiname = string.Format(Settings.Default.TmDbImageRoot,
                                                                  Settings.Default.TmDbImageQuality,
                                                                  imagePathAttribute);
                                complete = true;
                            }
                        }
                        // vote starts true when ratings are not used, so the image alone then
                        // decides whether the row is complete.
                        var vote = !Settings.Default.TmDbUseVote;
                        if (Settings.Default.TmDbUseVote && movieElement.Attribute("starRating") != null && movieElement.Attribute("starRatingCount") != null)
                        {
                            var starRatingAttribute = movieElement.Attribute("starRating").Value;
                            var starRatingCountAttribute = movieElement.Attribute("starRatingCount").Value;
                            // A rating applies only when both attributes are non-blank and the
                            // count strictly exceeds TmDbMinVoteCount, so with a minimum of 10, a
                            // count of 10 is not enough. The scaled value is rounded to the
                            // nearest integer with ties to even, so 7.25 gives -72.
                            if (!string.IsNullOrWhiteSpace(starRatingAttribute)
                                && !string.IsNullOrWhiteSpace(starRatingCountAttribute)
                                && Convert.ToInt32(starRatingCountAttribute) > Settings.Default.TmDbMinVoteCount)
                            {
                                // The rating is stored with a dot as decimal separator, then
                                // scaled by ten and negated. For example, 7.3 gives -73.
                                row.Interessant = -Convert.ToInt32(Convert.ToDouble(starRatingAttribute, System.Globalization.CultureInfo.InvariantCulture) * 10.0);
                                vote = true;
                            }
                        }
                        // A row moves from Rows to CompleteRows only when it got an image here
                        // and, when votes are used, a rating. That move is what lets
                        // Movie.Complete become true.
                        if (complete && vote)
                        {
                            movie.Rows.Remove(row);
                            movie.CompleteRows.Add(row);
                        }
                    }
                    catch (Exception ex)
                    {
                        // An error on one row ends the whole call instead of moving on to the next
                        // row.
                        if (System.Diagnostics.Debugger.IsAttached)
                        {
                            System.Diagnostics.Debugger.Break();
                        }
                        Console.WriteLine(ex);
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    System.Diagnostics.Debugger.Break();
                }
                Console.WriteLine(ex);
                throw;
            }
        }

        internal void Initialize()
        {
            try
            {
                var movieList = new List<Movie>();
                // The elements are copied to a list first, because entries are removed from the
                // tree inside the loop.
                var movieElements = _movieElement.Elements("movie").ToList();
                foreach (var movieElement in movieElements)
                {
                    // Every entry needs matchMovie, matchYear, name and year attributes. A missing
                    // one throws on .Value, and that aborts loading through the rethrows. An entry
                    // whose matchMovie text equals its matchYear text is deleted.
                    var matchMovie = movieElement.Attribute("matchMovie").Value;
                    var matchYear = movieElement.Attribute("matchYear").Value;
                    if (matchMovie == matchYear)
                    {
                        movieElement.Remove();
                        continue;
                    }

                    var name = movieElement.Attribute("name").Value;
                    var year = movieElement.Attribute("year").Value;
                    // A later entry with the same name and year as an earlier one is deleted, so
                    // only the first in file order survives. The comparison is exact and
                    // case-sensitive.
                    if (movieList.Any(movie => movie.Name == name && movie.Year == year))
                    {
                        movieElement.Remove();
                        continue;
                    }

                    var movie = new Movie(movieElement.Attribute("name").Value, movieElement.Attribute("year").Value);
                    var attribute = movieElement.Attribute("imagePath");
                    if (attribute != null)
                        movie.ImagePath = attribute.Value;
                    attribute = movieElement.Attribute("matchMovie");
                    if (attribute != null)
                        movie.TVDBSeries = attribute.Value;
                    attribute = movieElement.Attribute("matchDistance");
                    if (attribute != null)
                        movie.MatchDistance = Convert.ToInt32(attribute.Value);
                    attribute = movieElement.Attribute("starRating");
                    if (attribute != null)
                        movie.StarRating = Convert.ToDouble(attribute.Value, System.Globalization.CultureInfo.InvariantCulture);
                    attribute = movieElement.Attribute("starRatingCount");
                    if (attribute != null)
                        movie.StarRatingCount = Convert.ToInt32(attribute.Value);
                    movieList.Add(movie);
                }
                // Saving here removes the pruned entries from the file as well.
                Save();
                Movies = new BindingList<Movie>(movieList.OrderBy(movie => movie.Name).ToList());
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    System.Diagnostics.Debugger.Break();
                }
                Console.WriteLine(ex);
                throw;
            }
        }

        internal void Load()
        {
            try
            {
                // Wenn File nicht da, nur Root-Element erzeugen
                if (File.Exists(_cachePath))
                {
                    try
                    {
                        // A failed load is handled here without a rethrow, so a broken file never
                        // stops startup; the cache then starts from an empty root.
                        _movieElement = XElement.Load(_cachePath);
                    }
                    catch (Exception ex)
                    {
                        if (System.Diagnostics.Debugger.IsAttached)
                        {
                            System.Diagnostics.Debugger.Break();
                        }
                        Console.WriteLine(ex);
                        _movieElement = null;
                        // file wohl defekt, rename (replacing an older broken copy)
                        File.Delete(_cachePath + ".err");
                        File.Move(_cachePath, _cachePath + ".err");
                    }
                }
                // This branch is reached both when no file exists and after a failed load. The new
                // empty root is saved at once, so the file exists from then on.
                if (_movieElement == null)
                {
                    _movieElement = new XElement("movieList");
                    Save();
                }
                // Initialize runs only once a root element exists.
                Initialize();
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    System.Diagnostics.Debugger.Break();
                }
                Console.WriteLine(ex);
                throw;
            }
        }

        internal void Save()
        {
            try
            {
                // The tree is first written to the .test file and parsed back. Only if that parse
                // succeeds is the old cache deleted and replaced by a copy, so a write that
                // produced unreadable XML leaves the previous file in place. Failures after the
                // first write are only logged and leave the .test file behind; a failure in the
                // first write is rethrown.
                var cachePath = new FileInfo(_cachePath + ".test");
                _movieElement.Save(cachePath.FullName);
                try
                {
                    XElement.Load(cachePath.FullName);
                    if (File.Exists(_cachePath))
                        File.Delete(_cachePath);
                    cachePath.CopyTo(_cachePath, true);
                    cachePath.Delete();
                }
                catch (Exception ex)
                {
                    if (System.Diagnostics.Debugger.IsAttached)
                    {
                        System.Diagnostics.Debugger.Break();
                    }
                    Console.WriteLine(ex);
                }
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    System.Diagnostics.Debugger.Break();
                }
                Console.WriteLine(ex);
                throw;
            }
        }

        internal void UpdateMovie(string movieName, string movieYear, string matchMovieName, int matchMovieYear, int matchDistance, string imagePath, double starRating, int starRatingCount)
        {
            try
            {
                // A blank name or year caches nothing. Null match names and image paths become
                // empty strings, because SetAttributeValue with null would remove the attribute,
                // and ExtendMovie treats a missing matchMovie as a missing entry.
                if (string.IsNullOrWhiteSpace(movieName) || string.IsNullOrWhiteSpace(movieYear))
                {
                    return;
                }
                UpdateMovieInternal(movieName, movieYear, matchMovieName ?? string.Empty, matchMovieYear, matchDistance, imagePath ?? string.Empty, starRating, starRatingCount);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    System.Diagnostics.Debugger.Break();
                }
                Console.WriteLine(ex);
                throw;
            }
        }

        private void UpdateMovieInternal(string movieName, string movieYear, string matchMovieName, int matchMovieYear, int matchDistance, string imagePath, double starRating, int starRatingCount)
        {
            try
            {
                // ToXPath turns name and year into valid literals even when titles contain quotes,
                // and the lookup is exact on both values.
                var movieElement = _movieElement.XPathSelectElement("movie[@name=" + movieName.ToXPath() + " and @year=" + movieYear.ToXPath() + "]");
                if (movieElement == null)
                {
                    // A new element starts with only name and year. The attributes below are set
                    // for new and existing entries alike, replacing any old values.
                    movieElement = new XElement("movie",
                                              new XAttribute("name", movieName),
                                              new XAttribute("year", movieYear));
                    _movieElement.Add(movieElement);
                }
                // This timestamp is what ExtendMovie compares with MovieCacheDecayTime, so
                // refreshing an entry renews it. Nothing reaches the file until Save runs.
                movieElement.SetAttributeValue("timestamp", DateTime.Now);
                movieElement.SetAttributeValue("matchMovie", matchMovieName);
                movieElement.SetAttributeValue("matchYear", matchMovieYear);
                movieElement.SetAttributeValue("matchDistance", matchDistance);
                movieElement.SetAttributeValue("imagePath", imagePath);
                movieElement.SetAttributeValue("starRating", starRating);
                movieElement.SetAttributeValue("starRatingCount", starRatingCount);
            }
            catch (Exception ex)
            {
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    System.Diagnostics.Debugger.Break();
                }
                Console.WriteLine(ex);
                throw;
            }
        }
    }
}
