/*
 * Presents the application's user settings as one flat object for a property grid: each property
 * reads and writes Properties.Settings.Default directly, so there is no copy to sync and an edit
 * is visible at once to any code reading that setting. The ComponentModel attributes group, label
 * and describe the entries, and Browsable(false) keeps two of them out of view. Flags are shown as
 * JaNein values and converted on every get and set, WithPictures inverted, while the TheMovieDB
 * image size is stored as its enum name. Nothing here saves the settings, so persisting edits is
 * up to the caller.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Garrovel.Xmltv.KissCon.Code
{
  /// <summary>
  /// Holds no fields of its own, so two Config instances edit the very same settings.
  /// </summary>
  internal class Config
  {
    #region Clickfinder

    /// <summary>
    /// Values pass through unchanged. No property in this class validates, trims or normalizes what
    /// the grid writes, so an empty or malformed path reaches the setting as is.
    /// </summary>
    [Category("Clickfinder")]
    [DisplayName(@"abweichender Pfad zur Clickfinder-DB")]
    public string CustomClickfinderPath
    {
      get { return Properties.Settings.Default.CustomClickfinderPath; }
      set { Properties.Settings.Default.CustomClickfinderPath = value; }
    }

    /// <summary>
    /// DefaultValue only tells a property grid which value to show as unchanged and which to
    /// restore on reset. It never writes the stored setting, so the effective default comes from
    /// Properties.Settings.
    /// </summary>
    [Category("Clickfinder")]
    [DisplayName(@"Update des Clickfinder ausführen")]
    [DefaultValue(JaNein.ja)]
    public JaNein UpdateMdb
    {
      // ToJaNein and ToBool convert between the stored flag and the enum on each read and write,
      // so the grid offers a ja/nein dropdown instead of True/False.
      get { return Properties.Settings.Default.UpdateMdb.ToJaNein(); }
      set { Properties.Settings.Default.UpdateMdb = value.ToBool(); }
    }

    #endregion

    #region DVBLink

    /// <summary>
    /// This switch and SurroundCategoryChar below are stored independently, so the character string
    /// is kept even while the switch is nein.
    /// </summary>
    [Category("DVBLink")]
    [DisplayName(@"Zeichen(folge) vor und hinter Genre ergänzen")]
    [DefaultValue(JaNein.nein)]
    public JaNein SurroundCategory
    {
      get { return Properties.Settings.Default.SurroundCategory.ToJaNein(); }
      set { Properties.Settings.Default.SurroundCategory = value.ToBool(); }
    }

    [Category("DVBLink")]
    [DisplayName(@"Zeichen(folge) vor und hinter Genre")]
    [Description(
      @"Wird benötigt damit das Mapping in DVBLink richtig funktioniert. Ohne dem würde z.B. 'Krimi' auch bei 'Krimi-Serie' zutreffen."
      )]
    public string SurroundCategoryChar
    {
      get { return Properties.Settings.Default.SurroundCategoryChar; }
      set { Properties.Settings.Default.SurroundCategoryChar = value; }
    }

    /// <summary>
    /// File name and sub-path are separate settings. This class neither joins them nor checks that
    /// the location exists.
    /// </summary>
    [Category("DVBLink")]
    [DisplayName(@"Name der Mappings-Datei von DVBLink")]
    [DefaultValue("xmltv_categorymap.xml")]
    public string MappingsFileName
    {
      get { return Properties.Settings.Default.MappingsFileName; }
      set { Properties.Settings.Default.MappingsFileName = value; }
    }

    [Category("DVBLink")]
    [DisplayName(@"Pfad der Mappings-Datei von DVBLink")]
    [DefaultValue(@"DVBLogic\DVBLink\share\common")]
    public string MappingsPathSubTree
    {
      get { return Properties.Settings.Default.MappingsPathSubTree; }
      set { Properties.Settings.Default.MappingsPathSubTree = value; }
    }

    [Category("DVBLink")]
    [DisplayName(@"XMLTV-Datei kopieren nach")]
    [DefaultValue(@"C:\ProgramData\DVBLogic\dvblink\xmltv")]
    public string XmltvPath
    {
      get { return Properties.Settings.Default.XmltvPath; }
      set { Properties.Settings.Default.XmltvPath = value; }
    }

    /// <summary>
    /// The other DVBLink entries are stored regardless of this switch. Setting it to nein does not
    /// clear them.
    /// </summary>
    [Category("DVBLink")]
    [DisplayName(@"Wird DVBLink verwendet")]
    [DefaultValue(JaNein.ja)]
    public JaNein UseDvbLink
    {
      get { return Properties.Settings.Default.UseDvbLink.ToJaNein(); }
      set { Properties.Settings.Default.UseDvbLink = value.ToBool(); }
    }

    #endregion

    #region EIT-Genres

    /// <summary>
    /// Drives Category.CheckIfMapped. When ja, a category counts as mapped only if its EIT genre
    /// differs from the first entry of Category.EitGenres; when nein, only its genre flags and
    /// TheTVDB count.
    /// </summary>
    [Category("EIT-Genres")]
    [DisplayName(@"EIT-Genres statt TVM_Genres generieren")]
    [DefaultValue(JaNein.ja)]
    public JaNein MapGenre2Eit
    {
      get { return Properties.Settings.Default.MapGenre2Eit.ToJaNein(); }
      set { Properties.Settings.Default.MapGenre2Eit = value.ToBool(); }
    }

    #endregion

    #region EPG

    [Category("EPG")]
    [DisplayName(@"Comedy Central und Viva zu einem Sender zusammenführen")]
    [DefaultValue(JaNein.nein)]
    public JaNein MergeComedy2Viva
    {
      get { return Properties.Settings.Default.MergeComedy2Viva.ToJaNein(); }
      set { Properties.Settings.Default.MergeComedy2Viva = value.ToBool(); }
    }

    #endregion

    #region Filme

    /// <summary>
    /// UpdateWithTmDb and TmDbImageFirst are independent flags, so the preference is stored even
    /// when the lookup itself is switched off.
    /// </summary>
    [Category("Filme")]
    [DisplayName(@"Bilder bei TheMovieDB suchen")]
    [DefaultValue(JaNein.ja)]
    public JaNein UpdateWithTmDb
    {
      get { return Properties.Settings.Default.UpdateWithTmDb.ToJaNein(); }
      set { Properties.Settings.Default.UpdateWithTmDb = value.ToBool(); }
    }

    [Category("Filme")]
    [DisplayName(@"Bilder von TheMovieDB bevorzugen")]
    [DefaultValue(JaNein.ja)]
    public JaNein TmDbImageFirst
    {
      get { return Properties.Settings.Default.TmDbImageFirst.ToJaNein(); }
      set { Properties.Settings.Default.TmDbImageFirst = value.ToBool(); }
    }

    #endregion

    #region Serien

    [Category("Serien")]
    [DisplayName(@"Staffelinfos aus Clickfinder-DB in lokalem Cache speichern")]
    [DefaultValue(JaNein.ja)]
    public JaNein UpdateWithClickfinder
    {
      get { return Properties.Settings.Default.UpdateWithClickfinder.ToJaNein(); }
      set { Properties.Settings.Default.UpdateWithClickfinder = value.ToBool(); }
    }

    /// <summary>
    /// The Clickfinder and TheTVDB switches are separate, so both, either or neither source can be
    /// enabled; no combination is enforced here.
    /// </summary>
    [Category("Serien")]
    [DisplayName(@"Staffelinfos bei TheTVDB suchen")]
    [DefaultValue(JaNein.ja)]
    public JaNein UpdateWithTheTvDb
    {
      get { return Properties.Settings.Default.UpdateWithTheTvDb.ToJaNein(); }
      set { Properties.Settings.Default.UpdateWithTheTvDb = value.ToBool(); }
    }

    [Category("Serien")]
    [DisplayName(@"nur Serieninfos in deutsch von TheTVDB verwenden")]
    [DefaultValue(JaNein.ja)]
    public JaNein TheTvDbOnlyGerman
    {
      get { return Properties.Settings.Default.TheTvDbOnlyGerman.ToJaNein(); }
      set { Properties.Settings.Default.TheTvDbOnlyGerman = value.ToBool(); }
    }

    [Category("Serien")]
    [DisplayName(@"Bilder von TheTVDB bevorzugen")]
    [DefaultValue(JaNein.nein)]
    public JaNein TheTvDbImageFirst
    {
      get { return Properties.Settings.Default.TheTvDbImageFirst.ToJaNein(); }
      set { Properties.Settings.Default.TheTvDbImageFirst = value.ToBool(); }
    }

    /// <summary>
    /// There is no setter, and the getter returns the Series.NameReplacements list object itself.
    /// Items added or removed in a collection editor therefore change that shared list directly
    /// rather than a copy.
    /// </summary>
    [Category("Serien")]
    [DisplayName(@"Mapping der TVM-Seriennamen zu TheTVDB")]
    public List<Pair> SeriesNameReplacements
    {
      get { return Series.NameReplacements; }
    }

    #endregion

    #region SMTP - Mail

    /// <summary>
    /// Stored as a single string exactly as entered. Splitting on comma or semicolon does not
    /// happen in this class.
    /// </summary>
    [Category("SMTP - Mail")]
    [DisplayName(@"Email-Empfäger des Fehlerberichtes")]
    [Description(@"Es können mehrer Empfänger getrennt durch Komma oder Semikolon angegeben werden")]
    public string SmtpTo
    {
      get { return Properties.Settings.Default.SmtpTo; }
      set { Properties.Settings.Default.SmtpTo = value; }
    }

    [Category("SMTP - Mail")]
    [DisplayName(@"Email-Absender des Fehlerberichtes")]
    public string SmtpFrom
    {
      get { return Properties.Settings.Default.SmtpFrom; }
      set { Properties.Settings.Default.SmtpFrom = value; }
    }

    [Category("SMTP - Mail")]
    [DisplayName(@"Log an den Nachrichtentext anhängen")]
    public JaNein SmtpLogInBody
    {
      get { return Properties.Settings.Default.SmtpLogInBody.ToJaNein(); }
      set { Properties.Settings.Default.SmtpLogInBody = value.ToBool(); }
    }

    [Category("SMTP - Mail")]
    [DisplayName(@"Mail senden bei Fehler")]
    public JaNein SmtpOnError
    {
      get { return Properties.Settings.Default.SmtpOnError.ToJaNein(); }
      set { Properties.Settings.Default.SmtpOnError = value.ToBool(); }
    }

    [Category("SMTP - Mail")]
    [DisplayName(@"Mail senden bei erfolgreichem Durchlauf")]
    public JaNein SmtpOnSuccess
    {
      get { return Properties.Settings.Default.SmtpOnSuccess.ToJaNein(); }
      set { Properties.Settings.Default.SmtpOnSuccess = value.ToBool(); }
    }

    [Category("SMTP - Mail")]
    [DisplayName(@"Mail senden bei ungemappten Genre")]
    public JaNein SmtpOnUnmapped
    {
      get { return Properties.Settings.Default.SmtpOnUnmapped.ToJaNein(); }
      set { Properties.Settings.Default.SmtpOnUnmapped = value.ToBool(); }
    }

    #endregion

    #region SMTP - Server

    [Category("SMTP - Server")]
    [DisplayName(@"Name des SMTP-Servers, über den die Mail verschickt werden soll")]
    public string SmtpHost
    {
      get { return Properties.Settings.Default.SmtpHost; }
      set { Properties.Settings.Default.SmtpHost = value; }
    }

    [Category("SMTP - Server")]
    [DisplayName(@"Benutzer um sich am SMTP-Server anzumelden")]
    public string SmtpUser
    {
      get { return Properties.Settings.Default.SmtpUser; }
      set { Properties.Settings.Default.SmtpUser = value; }
    }

    /// <summary>
    /// PasswordPropertyText only masks the text in the grid. The getter and setter pass the value
    /// to and from the setting unchanged.
    /// </summary>
    [Category("SMTP - Server")]
    [DisplayName(@"Kennwort um Benutzer am SMTP-Server anzumelden")]
    [PasswordPropertyText(true)]
    public string SmtpPass
    {
      get { return Properties.Settings.Default.SmtpPass; }
      set { Properties.Settings.Default.SmtpPass = value; }
    }

    [Category("SMTP - Server")]
    [DisplayName(@"Mail über eine SSL-Verbindung verschicken")]
    public JaNein SmtpUseSsl
    {
      get { return Properties.Settings.Default.SmtpUseSsl.ToJaNein(); }
      set { Properties.Settings.Default.SmtpUseSsl = value.ToBool(); }
    }

    [Category("SMTP - Server")]
    [DisplayName(@"Anmeldung am SMTP-Server erforderlich")]
    public JaNein SmtpUseLogin
    {
      get { return Properties.Settings.Default.SmtpUseLogin.ToJaNein(); }
      set { Properties.Settings.Default.SmtpUseLogin = value.ToBool(); }
    }

    #endregion

    #region XMLTV

    [Category("XMLTV")]
    [DisplayName(@"Name der XMLTV-Datei")]
    [DefaultValue(@"KissCon.xml")]
    public string XmltvFileName
    {
      get { return Properties.Settings.Default.XmltvFileName; }
      set { Properties.Settings.Default.XmltvFileName = value; }
    }

    /// <summary>
    /// Inverted because the DisplayName asks whether to omit picture paths. The getter applies
    /// Not() to the stored WithPictures flag, and the setter stores the negation, so the grid value
    /// is always the opposite of the stored flag. With ja meaning true, picking ja stores
    /// WithPictures as false, and the default nein matches a stored true.
    /// </summary>
    [Category("XMLTV")]
    [DisplayName(@"keine Bilderpfade in XMLTV generieren")]
    [DefaultValue(JaNein.nein)]
    public JaNein WithPictures
    {
      get { return Properties.Settings.Default.WithPictures.Not().ToJaNein(); }
      set { Properties.Settings.Default.WithPictures = !value.ToBool(); }
    }

    [Category("XMLTV")]
    [DisplayName(@"nur übernehmen wenn XMLTV-konform")]
    [DefaultValue(JaNein.ja)]
    public JaNein DtdValidationCanCancel
    {
      get { return Properties.Settings.Default.DtdValidationCanCancel.ToJaNein(); }
      set { Properties.Settings.Default.DtdValidationCanCancel = value.ToBool(); }
    }

    [Category("XMLTV")]
    [DisplayName(@"Windows-konform")]
    [DefaultValue(JaNein.ja)]
    public JaNein Encode4Windows
    {
      get { return Properties.Settings.Default.Encode4Windows.ToJaNein(); }
      set { Properties.Settings.Default.Encode4Windows = value.ToBool(); }
    }

    /// <summary>
    /// These Macro*Format strings are stored verbatim. Nothing here checks their placeholders or
    /// format syntax, so a malformed pattern is only caught, if at all, where it is applied.
    /// </summary>
    [Category("XMLTV")]
    [DisplayName(@"Makro '{Genre}'")]
    public string MacroGenreFormat
    {
      get { return Properties.Settings.Default.MacroGenreFormat; }
      set { Properties.Settings.Default.MacroGenreFormat = value; }
    }

    [Category("XMLTV")]
    [DisplayName(@"Makro '{Staffel}'")]
    public string MacroStaffelFormat
    {
      get { return Properties.Settings.Default.MacroStaffelFormat; }
      set { Properties.Settings.Default.MacroStaffelFormat = value; }
    }

    [Category("XMLTV")]
    [DisplayName(@"Makro '{FSK}'")]
    public string MacroFskFormat
    {
      get { return Properties.Settings.Default.MacroFskFormat; }
      set { Properties.Settings.Default.MacroFskFormat = value; }
    }

    [Category("XMLTV")]
    [DisplayName(@"Makro '{Jahr}'")]
    public string MacroJahrFormat
    {
      get { return Properties.Settings.Default.MacroJahrFormat; }
      set { Properties.Settings.Default.MacroJahrFormat = value; }
    }

    [Category("XMLTV")]
    [DisplayName(@"Makro '{Land}'")]
    public string MacroLandFormat
    {
      get { return Properties.Settings.Default.MacroLandFormat; }
      set { Properties.Settings.Default.MacroLandFormat = value; }
    }

    [Category("XMLTV")]
    [DisplayName(@"Makro '{Bewertungen}'")]
    public string MacroBewertungenFormat
    {
      get { return Properties.Settings.Default.MacroBewertungenFormat; }
      set { Properties.Settings.Default.MacroBewertungenFormat = value; }
    }

    [Category("XMLTV")]
    [DisplayName(@"Makro '{Folge}'")]
    public string MacroFolgeFormat
    {
      get { return Properties.Settings.Default.MacroFolgeFormat; }
      set { Properties.Settings.Default.MacroFolgeFormat = value; }
    }


    [Category("XMLTV")]
    [DisplayName(@"Makro '{Interessant}'")]
    public string MacroInteressantFormat
    {
      get { return Properties.Settings.Default.MacroInteressantFormat; }
      set { Properties.Settings.Default.MacroInteressantFormat = value; }
    }

    [Category("XMLTV")]
    [DisplayName(@"Format für XMLTV-Feld 'Sendung'")]
    public string MacroXmltvTitle
    {
      get { return Properties.Settings.Default.MacroXmltvTitle; }
      set { Properties.Settings.Default.MacroXmltvTitle = value; }
    }

    [Category("XMLTV")]
    [DisplayName(@"Format für XMLTV-Feld 'Episoden-/Originaltitel'")]
    public string MacroXmltvSubTitle
    {
      get { return Properties.Settings.Default.MacroXmltvSubTitle; }
      set { Properties.Settings.Default.MacroXmltvSubTitle = value; }
    }

    [Category("XMLTV")]
    [DisplayName(@"Format für XMLTV-Feld 'Beschreibung'")]
    public string MacroXmltvDesc
    {
      get { return Properties.Settings.Default.MacroXmltvDesc; }
      set { Properties.Settings.Default.MacroXmltvDesc = value; }
    }

    /// <summary>
    /// Browsable(false) hides this entry and ChannelPostfix from the grid, so their Category and
    /// DisplayName have no visible effect. Code can still read and write both through this class.
    /// </summary>
    [Category("XMLTV")]
    [DisplayName(@"Format für XMLTV-Feld 'Category'")]
    [Browsable(false)]
    public string MacroXmltvCategory
    {
      get { return Properties.Settings.Default.MacroXmltvCategory; }
      set { Properties.Settings.Default.MacroXmltvCategory = value; }
    }

    [Category("XMLTV")]
    [Browsable(false)]
    public string ChannelPostfix
    {
      get { return Properties.Settings.Default.ChannelPostfix; }
      set { Properties.Settings.Default.ChannelPostfix = value; }
    }

    #endregion

    #region Helping Types

    /// <summary>
    /// Declaration order gives nein the value 0 and ja the value 1, so default(JaNein) is nein. The
    /// member names are the texts the grid shows in its dropdown.
    /// </summary>
    public enum JaNein
    {
      nein,
      ja
    }

    /// <summary>
    /// Declared in increasing size order, with original last. The member name is what gets stored,
    /// so renaming a member changes the text written to the setting.
    /// </summary>
    public enum TmdbImageQualities
    {
      w92,
      w154,
      w185,
      w342,
      w500,
      w780,
      original
    }

    /// <summary>
    /// Grouped under Filme by its Category attribute even though it sits in this region. Unlike the
    /// JaNein entries, the setting is a string: the setter stores the enum name via ToString, e.g.
    /// w500 becomes "w500", and the getter turns it back with ToTmdbImageQuality.
    /// </summary>
    [Category("Filme")]
    [DisplayName(@"Qualität der Bilder von TheMovieDB")]
    [DefaultValue(TmdbImageQualities.w500)]
    public TmdbImageQualities TmDbImageQuality
    {
      get { return Properties.Settings.Default.TmDbImageQuality.ToTmdbImageQuality(); }
      set { Properties.Settings.Default.TmDbImageQuality = value.ToString(); }
    }

    #endregion
  }
}
