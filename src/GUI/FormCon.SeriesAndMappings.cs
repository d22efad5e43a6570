/*
 * Builds the series list and the category and show mappings from the loaded TV data table and two
 * XML configuration files. GetAllSeries reads the TheTVdb configuration and picks the rows whose
 * genre is listed there and whose show is not yet classified, adds the shows from seriesTrue, and
 * groups the rows into Series by show name. GetAllSeriesInfoFromClickfinder takes season and
 * episode numbers from each row's description and original title, writes them back to the row, may
 * update the local series cache, and then saves that cache. InitializeMappings loads the XMLTV
 * document and then runs LoadShows, LoadEit and LoadTheTvDbConfig in that order on one shared
 * category list and the static Category.AllShows. Most methods break into an attached debugger,
 * log the exception and rethrow it, while Initialize reports the error instead and returns false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Garrovel.Xmltv.KissCon.Code;
using Garrovel.Xmltv.KissCon.Daten;
using Garrovel.Xmltv.KissCon.Properties;
using Garrovel.Xmltv.KissCon.Tools;

namespace Garrovel.Xmltv.KissCon.GUI
{
	public partial class FormCon : Form
	{
		/// <summary>
		/// Ermittelt alle Sendungen, die laut TheTVdb-Konfiguration als Serie behandelt werden.
		/// </summary>
		private ICollection<Series> GetAllSeries()
		{
			try
			{
				// Returns null rather than an empty collection when the file is missing, so
				// callers must check for null.
				if( ! File.Exists( TheTvDbConfigPath ) ) return null;

				// Ermittle alle aktuellen Genres von theTVdb.com aus der Konfigurationsdatei.
				var doc = new System.Xml.XmlDocument();
				doc.Load(TheTvDbConfigPath);

				// Each genre text is split on the surround character and only its first non-empty
				// piece is kept, so it compares with the bare GetExtendedGenre() value; with '|'
				// as that character, "|Krimi|" becomes "Krimi".
				var genres = doc.DocumentElement.SelectNodes("genres/genre").Cast<System.Xml.XmlNode>().Select(n => n.InnerText.Split(new[] { Settings.Default.SurroundCategoryChar }, StringSplitOptions.RemoveEmptyEntries)[0]).Distinct().ToList();
				// Every serie node needs both the isMovie and isSeries attributes; a missing
				// attribute or a value that is not a boolean throws.
				var seriesFalse = doc.DocumentElement.SelectNodes("seriesFalse/serie").Cast<System.Xml.XmlNode>().Select(node => new Show(node.InnerText, bool.Parse(node.Attributes["isMovie"].Value), bool.Parse(node.Attributes["isSeries"].Value))).ToList();
				var seriesTrue = doc.DocumentElement.SelectNodes("seriesTrue/serie").Cast<System.Xml.XmlNode>().Select(node => new Show(node.InnerText, bool.Parse(node.Attributes["isMovie"].Value), bool.Parse(node.Attributes["isSeries"].Value))).ToList();
				// A row qualifies only if its genre is a TheTVdb genre, its show is in neither
				// list, and both Sendung and its key are non-blank; Distinct then relies on Show
				// equality.
				var validShows = tvdatenDataSet.TVDaten.Where(row => genres.Contains(row.GetExtendedGenre()) && !seriesFalse.Any(series => series.IsMatch(row)) && !seriesTrue.Any(series => series.IsMatch(row)) && !string.IsNullOrWhiteSpace(row.Sendung) && !string.IsNullOrWhiteSpace(row.GetKey())).Select(row => new Show(row.Sendung, row.IsFilm() , row.IsSeries())).Distinct().ToList();
				// seriesTrue shows are added whatever their genre.
				validShows.AddRange(seriesTrue);

				// The S:, M: or I: prefix keeps a series, a film and any other entry with the same
				// name in separate groups, and these keys are compared by string equality with
				// Show.Key below.
				var groups = tvdatenDataSet.TVDaten.GroupBy(row => (row.IsSeries()?"S:":(row.IsFilm() ? "M:" : "I:")) + row.Sendung);

				var selectedRows = groups.Where(group => validShows.Any(show => group.Key == show.Key)).SelectMany(group => group);

				// Regrouping by the plain Sendung merges the selected groups that share a name, so
				// selected "S:Tatort" and "M:Tatort" rows become one Series "Tatort".
				var rowGroups = selectedRows.GroupBy(row => row.Sendung);
				return rowGroups.Select(seriesGroup => new Series(seriesGroup.Key, seriesGroup)).OrderBy(newSeries => newSeries.Name).ToList();
			}
			catch (Exception ex)
			{
				if (Debugger.IsAttached) Debugger.Break();
				Console.WriteLine(ex);
				throw;
			}
		}

		private void GetAllSeriesInfoFromClickfinder()
		{
			try
			{
				// "S02E05 Pilot" gives season 2, episode 5 and the remaining text " Pilot", which
				// is trimmed later.
				var rxTitle = new System.Text.RegularExpressions.Regex(@"^S(?<season>\d+)E(?<episode>\d+)(?<title>.*)");
				var rxDescriptionFull = new System.Text.RegularExpressions.Regex(@"^(?<season>\d+)\. Staffel, Folge (?<episode>\d+):(?<description>.*)");
				var rxDescriptionNumbers = new System.Text.RegularExpressions.Regex(@"^(?<description>.*)<br><br>Dies ist die (?<episode>\d+)\. Episode der (?<season>\d+)\. Staffel\.$");
				var rxDescriptionNumbersNoSeason = new System.Text.RegularExpressions.Regex(@"^(?<description>.*)<br><br>Dies ist die (?<episode>\d+)\. Episode\.$");
				foreach (tvdatenDataSet.TVDatenRow row in tvdatenDataSet.TVDaten)
				{
					try
					{
						string description = row.Beschreibung;
						if (!string.IsNullOrWhiteSpace(description))
						{
							// The patterns are tried from most to least specific: a trailing note
							// with season, a trailing note without season, and then the leading
							// "Staffel, Folge" form.
							System.Text.RegularExpressions.Match matchDescription = rxDescriptionNumbers.Match(description);
							if (!matchDescription.Success) matchDescription = rxDescriptionNumbersNoSeason.Match(description);
							if (!matchDescription.Success) matchDescription = rxDescriptionFull.Match(description);
							if (matchDescription.Success)
							{
								System.Text.RegularExpressions.Group season = matchDescription.Groups["season"];
								// Only the no-season pattern lacks the season group, so
								// "…<br><br>Dies ist die 7. Episode." gives season 1, episode 7.
								row.Staffel = season.Success ? Convert.ToInt32(season.Value) : 1;
								row.Folge = Convert.ToInt32(matchDescription.Groups["episode"].Value);
								// The description is replaced by the text without the numbering,
								// so the numbering pattern no longer matches it on a later pass.
								row.Beschreibung = matchDescription.Groups["description"].Value.Trim();
								row.HatSerienInfo = true;

								// Fields that are unknown here are passed as empty strings, 0 or
								// -1.
								if (Settings.Default.UpdateWithClickfinder) Series.LocalSeriesCache.UpdateEpisode(                                row.Sendung, row.Originaltitel, row.Staffel, row.Folge, string.Empty, 0, string.Empty,  0, -1, row.Bilddateiname);
							}
						}
					}
					catch (Exception ex)
					{
						if (Debugger.IsAttached) Debugger.Break();
						Console.WriteLine(ex);
						throw;
					}

					try
					{
						string title = row.Originaltitel;
						if (!string.IsNullOrWhiteSpace(title))
						{
							System.Text.RegularExpressions.Match matchTitle = rxTitle.Match(title);
							if (matchTitle.Success)
							{
								// Numbers from the description take precedence, but the SxxEyy
								// prefix is still removed from the title below.
								if (!row.HatSerienInfo)
								{
									row.Staffel = Convert.ToInt32(matchTitle.Groups["season"].Value);
									row.Folge = Convert.ToInt32(matchTitle.Groups["episode"].Value);
									row.HatSerienInfo = true;
								}
								row.Originaltitel = matchTitle.Groups["title"].Value.Trim();

								if (Settings.Default.UpdateWithClickfinder) Series.LocalSeriesCache.UpdateEpisode(row.Sendung, row.Originaltitel, row.Staffel, row.Folge, string.Empty, 0, string.Empty, 0, -1, row.Bilddateiname);
							}
						}
					}
					catch (Exception ex)
					{
						if (Debugger.IsAttached) Debugger.Break();
						Console.WriteLine(ex);
						throw;
					}
				}
				// Saves once after all rows, even when UpdateWithClickfinder is off.
				Series.LocalSeriesCache.Save();
			}
			catch (Exception ex)
			{
				if (Debugger.IsAttached) Debugger.Break();
				Console.WriteLine(ex);
				throw;
			}
		}

		private bool Initialize()
		{
			try
			{
				ApplicationDataInfo.Create();
				// Clears the log and error state before a new transform run.
				_logMessages = string.Empty;
				_errorMessage.Clear();
				return true;
			}
			catch (Exception ex)
			{
				if (Debugger.IsAttached) Debugger.Break();
				// A progress value of -1 carries the exception text to the worker's progress
				// handler.
				backgroundWorkerTransform.ReportProgress(-1, ex.ToString());
				return false;
			}
		}

		private void InitializeMappings()
		{
			try
			{
				// Without the XMLTV file nothing is reloaded and the filters are not rerun.
				if( !File.Exists( XmltvFilePath ) )
					return;

				// The EIT genres must exist before LoadEit looks them up.
				Category.InitializeEitGenres();
				bindingSourceEitGenres.DataSource = Category.EitGenres;

				_xmltvDocument = new System.Xml.XmlDocument();
				_xmltvDocument.Load( XmltvFilePath );

				// LoadShows fills Category.AllShows first, which LoadTheTvDbConfig needs in order
				// to match its configured shows against existing ones.
				List<Category> categories = LoadShows();
				LoadEit( EitPath, categories );
				LoadTheTvDbConfig( TheTvDbConfigPath, categories );

				_categories = categories.OrderBy( c => c.Name ).ToList();
				// A one-time import: the configuration is written once and the flag is reset so
				// that it does not repeat.
				if( Category.ImportSerialAsTheTvDb )
				{
					SaveTheTVDBConfig();
					Category.ImportSerialAsTheTvDb = false;
				}

				FilterCategories();
				FilterShows();
			}
			catch( Exception ex )
			{
				if( Debugger.IsAttached ) Debugger.Break();
				Console.WriteLine( ex );
				throw;
			}
		}

		/// <summary>
		/// Liest die Genres und Sendungen aus den TV-Daten ein.
		/// </summary>
		private List<Category> LoadShows()
		{
			try
			{
				using( Clock.Measure( "Sendungen einlesen" ) )
				{
					// AllShows is static and cleared here, so each call rebuilds it.
					Category.AllShows.Clear();
					var categories =
						tvdatenDataSet.TVDaten.Where( row => !string.IsNullOrWhiteSpace( row.Genre ) )
							.Select( row => row.GetExtendedGenre().SurroundCategory() )
							.Distinct()
							.Select( cat => new Category( cat ) )
							.ToList();

					// Anonymous objects compare by value, so Distinct removes repeated name,
					// category and flag combinations; rows with a blank Genre are included, and
					// their category lookup below fails.
					var shows =
						tvdatenDataSet.TVDaten.Select( row => new { Name = row.Sendung, CategoryName = row.GetExtendedGenre().SurroundCategory(), IsMovie = row.IsFilm(), IsSeries = row.IsSeries() } )
							.Distinct()
							.OrderBy( x => x.Name )
							.ToList();
					using( Clock.Measure( "Shows anlegen" ) )
					{
						foreach( var showItem in shows )
						{
							try
							{
								Category category = null;
								try
								{
									// First throws when no category matches, and the catch leaves
									// category null.
									category = categories.First( cat => cat.Name == showItem.CategoryName );
								}
								catch( Exception ex )
								{
									Console.WriteLine( ex );
								}
								// A name that appears under several genres becomes one Show
								// holding several categories, with the flags of its first item.
								Show show = Category.AllShows.FirstOrDefault( s => s.Name == showItem.Name );
								if( show == null )
								{
									show = new Show( showItem.Name, showItem.IsMovie, showItem.IsSeries, category );
									Category.AllShows.Add( show );
								}
								else
								{
									if( category != null && ! show.Categories.Contains( category ) ) show.Categories.Add( category );
								}
							}
							catch( Exception ex )
							{
								if( Debugger.IsAttached ) Debugger.Break();
								Console.WriteLine( ex );
								throw;
							}
						}
					}
					return categories;
				}
			}
			catch( Exception ex )
			{
				if( Debugger.IsAttached ) Debugger.Break();
				Console.WriteLine( ex );
				throw;
			}
		}

		/// <summary>
		/// Liest die EIT-Genre-Zuordnungen der Kategorien aus der Eit-Datei.
		/// </summary>
		private void LoadEit( string path, List<Category> categories )
		{
			try
			{
				if( !File.Exists( path ) )
					return;

				var doc = new System.Xml.XmlDocument();
				doc.Load( path );
				foreach( System.Xml.XmlNode tvmGenre in doc.GetElementsByTagName( "tvmGenre" ) )
				{
					// Categories are matched by the name attribute, and a tvmGenre without that
					// attribute throws.
					var category = categories.FirstOrDefault( cat => cat.Name == tvmGenre.Attributes[ "name" ].Value );
					if( category != null )
					{
						// An unknown EIT value falls back to the first EIT genre.
						category.EitGenre = Category.EitGenres.FirstOrDefault( genre => genre.ValueMember == tvmGenre.InnerText.Trim() ) ?? Category.EitGenres.FirstOrDefault();
					}
					else
					{
						// Genres that exist only in the EIT file are added as new categories.
						category = new Category( tvmGenre.Attributes[ "name" ].Value ) { EitGenre = Category.EitGenres.FirstOrDefault( genre => genre.ValueMember == tvmGenre.InnerText.Trim() ) ?? Category.EitGenres.FirstOrDefault() };
						categories.Add( category );
					}
				}
			}
			catch( Exception ex )
			{
				if( Debugger.IsAttached ) Debugger.Break();
				Console.WriteLine( ex );
				throw;
			}
		}

		/// <summary>
		/// Liest die Genres und Serien-Zuordnungen aus der TheTVdb-Konfigurationsdatei.
		/// </summary>
		private void LoadTheTvDbConfig( string path, List<Category> categories )
		{
			try
			{
				if( !File.Exists( path ) )
					return;

				var doc = new System.Xml.XmlDocument();
				doc.Load(path);

				// Matches genre elements at any depth and keeps their whole text, so they compare
				// with the surrounded names from LoadShows, unlike the split done in GetAllSeries.
				var genres = doc.GetElementsByTagName("genre").Cast<System.Xml.XmlNode>().Select(node => node.InnerText).Distinct().ToList();
				foreach (var genre in genres)
				{
					var category = categories.FirstOrDefault( c => c.Name == genre );
					if (category == null)
					{
						category = new Category(genre);
						categories.Add(category);
					}
					// The flag is set on both existing and newly created categories.
					category.TheTVDB = true;
				}
				
				// seriesFalse is handled before seriesTrue, so a show in both lists ends up with
				// TheTvDb true when IsMatch pairs the two entries.
				foreach (var show in doc.DocumentElement.SelectNodes("seriesFalse/serie").Cast<System.Xml.XmlNode>().Select(node => new Show(node.InnerText, bool.Parse(node.Attributes["isMovie"].Value), bool.Parse(node.Attributes["isSeries"].Value), false)))
				{
					if (Category.AllShows.Any(x => x.IsMatch(show)))
						Category.AllShows.First(x => x.IsMatch(show)).TheTvDb = false;
					else
						Category.AllShows.Add(show);
				}

				foreach (var show in doc.DocumentElement.SelectNodes("seriesTrue/serie").Cast<System.Xml.XmlNode>().Select(node => new Show(node.InnerText, bool.Parse(node.Attributes["isMovie"].Value), bool.Parse(node.Attributes["isSeries"].Value), true)))
				{
					if (Category.AllShows.Any(x => x.IsMatch(show)))
						Category.AllShows.First(x => x.IsMatch(show)).TheTvDb = true;
					else
						Category.AllShows.Add(show);
				}
			}
			catch( Exception ex )
			{
				if( Debugger.IsAttached ) Debugger.Break();
				Debug.WriteLine( ex );
				throw;
			}
		}
	}
}
