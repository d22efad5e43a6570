/*
 * Models a program category as a set of genre flags plus a chosen EIT genre, raising
 * PropertyChanged on each real change so bound views refresh. Switching any genre flag on clears
 * Hidden, and setting Hidden to true resets the other bool flags to false, so hiding and tagging
 * undo each other, TheTVDB aside. Static state is shared by all instances: AllShows, the
 * ImportSerialAsTheTvDb switch and the EitGenres list that the static constructor builds from
 * settings. CheckIfMapped judges a category either by its EIT genre or by its flags, depending on
 * the MapGenre2Eit setting.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Garrovel.Xmltv.KissCon.Annotations;
using Garrovel.Xmltv.KissCon.Properties;
using Garrovel.Xmltv.KissCon.Tools;

namespace Garrovel.Xmltv.KissCon.Code
{
  internal class Category : INotifyPropertyChanged
  {
    private bool _action;
    private bool _adult;
    private bool _comedy;
    private bool _documentary;
    private bool _drama;
    private bool _educational;
    private bool _hidden;
    private bool _horror;
    private bool _kids;
    private bool _locked;
    private bool _movie;
    private bool _music;
    private string _name;
    private bool _news;
    private bool _reality;
    private bool _romance;
    private bool _scienceFiction;
    private bool _serial;
    private bool _soap;
    private bool _special;
    private bool _sports;
    private bool _theTvdb;
    private bool _thriller;

    /// <summary>
    /// Every category owns a separate Shows list, while AllShows is one list shared by all of them.
    /// </summary>
    public Category(string name)
    {
      Name = name;
      Shows = new SortableBindingList<Show>();
    }

    /// <summary>
    /// Hidden is set last, through its setter. True clears flags that are all still false at this
    /// point, and false changes nothing because _hidden already starts false.
    /// </summary>
    public Category(string name, bool hidden) : this(name)
    {
      Hidden = hidden;
    }

    public static SortableBindingList<Show> AllShows { get; set; }

    /// <summary>
    /// When true, each change to Serial is copied into TheTVDB. Flipping this switch does not touch
    /// categories that are already set.
    /// </summary>
    public static bool ImportSerialAsTheTvDb { get; set; }

    public bool Action
    {
      get { return _action; }
      set
      {
        // Equal values return early, so no event fires and Hidden is untouched. Every genre setter
        // below follows this pattern.
        if (value.Equals(_action)) return;
        _action = value;
        OnPropertyChanged(nameof(Action));
        // Only switching a genre on unhides the category. Switching it off leaves Hidden alone,
        // which is what lets the Hidden setter clear genres without calling back into itself.
        if (value) Hidden = false;
      }
    }

    public bool Adult
    {
      get { return _adult; }
      set
      {
        if (value.Equals(_adult)) return;
        _adult = value;
        OnPropertyChanged(nameof(Adult));
        if (value) Hidden = false;
      }
    }

    public bool Comedy
    {
      get { return _comedy; }
      set
      {
        if (value.Equals(_comedy)) return;
        _comedy = value;
        OnPropertyChanged(nameof(Comedy));
        if (value) Hidden = false;
      }
    }

    public bool Documentary
    {
      get { return _documentary; }
      set
      {
        if (value.Equals(_documentary)) return;
        _documentary = value;
        OnPropertyChanged(nameof(Documentary));
        if (value) Hidden = false;
      }
    }

    public bool Drama
    {
      get { return _drama; }
      set
      {
        if (value.Equals(_drama)) return;
        _drama = value;
        OnPropertyChanged(nameof(Drama));
        if (value) Hidden = false;
      }
    }

    public bool Educational
    {
      get { return _educational; }
      set
      {
        if (value.Equals(_educational)) return;
        _educational = value;
        OnPropertyChanged(nameof(Educational));
        if (value) Hidden = false;
      }
    }

    public bool Hidden
    {
      get { return _hidden; }
      set
      {
        // _locked drops any write to Hidden while the reset below runs, including one made by a
        // PropertyChanged handler during that loop.
        if (value.Equals(_hidden) || _locked) return;
        _hidden = value;
        OnPropertyChanged(nameof(Hidden));
        // Unhiding changes nothing else; only hiding triggers the reset.
        if (!value) return;
        _locked = true;
        // Reflection clears every bool property the type descriptor reports apart from Hidden, so
        // a newly added bool property is included without edits. Each write runs its setter and
        // raises PropertyChanged, and with ImportSerialAsTheTvDb on, clearing Serial also clears
        // TheTVDB.
        foreach (
          var property in
            TypeDescriptor.GetProperties(typeof(Category)).Cast<PropertyDescriptor>()
              .Where(property => property.PropertyType == typeof(bool))
              .Where(property => property.Name != nameof(Hidden)))
          property.SetValue(this, false);
        _locked = false;
      }
    }

    public bool Horror
    {
      get { return _horror; }
      set
      {
        if (value.Equals(_horror)) return;
        _horror = value;
        OnPropertyChanged(nameof(Horror));
        if (value) Hidden = false;
      }
    }

    public bool Kids
    {
      get { return _kids; }
      set
      {
        if (value.Equals(_kids)) return;
        _kids = value;
        OnPropertyChanged(nameof(Kids));
        if (value) Hidden = false;
      }
    }

    public bool Movie
    {
      get { return _movie; }
      set
      {
        if (value.Equals(_movie)) return;
        _movie = value;
        OnPropertyChanged(nameof(Movie));
        if (value) Hidden = false;
      }
    }

    public bool Music
    {
      get { return _music; }
      set
      {
        if (value.Equals(_music)) return;
        _music = value;
        OnPropertyChanged(nameof(Music));
        if (value) Hidden = false;
      }
    }

    public string Name
    {
      get { return _name; }
      private set
      {
        if (value == _name) return;
        _name = value;
        OnPropertyChanged(nameof(Name));
      }
    }

    public bool News
    {
      get { return _news; }
      set
      {
        if (value.Equals(_news)) return;
        _news = value;
        OnPropertyChanged(nameof(News));
        if (value) Hidden = false;
      }
    }

    public bool Reality
    {
      get { return _reality; }
      set
      {
        if (value.Equals(_reality)) return;
        _reality = value;
        OnPropertyChanged(nameof(Reality));
        if (value) Hidden = false;
      }
    }

    public bool Romance
    {
      get { return _romance; }
      set
      {
        if (value.Equals(_romance)) return;
        _romance = value;
        OnPropertyChanged(nameof(Romance));
        if (value) Hidden = false;
      }
    }

    public bool ScienceFiction
    {
      get { return _scienceFiction; }
      set
      {
        if (value.Equals(_scienceFiction)) return;
        _scienceFiction = value;
        OnPropertyChanged(nameof(ScienceFiction));
        if (value) Hidden = false;
      }
    }

    public bool Serial
    {
      get { return _serial; }
      set
      {
        if (value.Equals(_serial)) return;
        _serial = value;
        OnPropertyChanged(nameof(Serial));
        // This runs before the unhide step. For example, Serial going true sets TheTVDB true, and
        // Serial going false sets it false.
        if (ImportSerialAsTheTvDb) TheTVDB = value;
        if (value) Hidden = false;
      }
    }

    public SortableBindingList<Show> Shows { get; set; }

    public bool Soap
    {
      get { return _soap; }
      set
      {
        if (value.Equals(_soap)) return;
        _soap = value;
        OnPropertyChanged(nameof(Soap));
        if (value) Hidden = false;
      }
    }

    public bool Special
    {
      get { return _special; }
      set
      {
        if (value.Equals(_special)) return;
        _special = value;
        OnPropertyChanged(nameof(Special));
        if (value) Hidden = false;
      }
    }

    public bool Sports
    {
      get { return _sports; }
      set
      {
        if (value.Equals(_sports)) return;
        _sports = value;
        OnPropertyChanged(nameof(Sports));
        if (value) Hidden = false;
      }
    }

    /// <summary>
    /// Turning TheTVDB on does not clear Hidden, so it can be true on a hidden category, though
    /// hiding still resets it.
    /// </summary>
    public bool TheTVDB
    {
      get { return _theTvdb; }
      set
      {
        if (value.Equals(_theTvdb)) return;
        _theTvdb = value;
        OnPropertyChanged(nameof(TheTVDB));
      }
    }

    public bool Thriller
    {
      get { return _thriller; }
      set
      {
        if (value.Equals(_thriller)) return;
        _thriller = value;
        OnPropertyChanged(nameof(Thriller));
        if (value) Hidden = false;
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public static BindingList<EitGenre> EitGenres { get; private set; }

    /// <summary>
    /// Runs before the first instance exists, so EitGenres is filled before any _eitGenre field
    /// initializer reads it.
    /// </summary>
    static Category()
    {
      AllShows = new SortableBindingList<Show>();
      InitializeEitGenres();
    }

    public static void InitializeEitGenres()
    {
      // Builds one EitGenre per string of the EitGenresTVH setting, in order. A second call
      // creates new objects, while existing categories keep the ones they already hold.
      EitGenres =
        new BindingList<EitGenre>(Settings.Default.EitGenresTVH.Cast<string>().Select(genre => new EitGenre(genre))
          .ToList());
    }

    /// <summary>
    /// New categories start on the first EIT genre, the entry CheckIfMapped treats as unmapped.
    /// With an empty list this is null.
    /// </summary>
    private EitGenre _eitGenre = EitGenres.FirstOrDefault();

    public EitGenre EitGenre
    {
      get { return _eitGenre; }
      set
      {
        // Uses reference comparison, so a different object with equal content still counts as a
        // change.
        if (ReferenceEquals(value, _eitGenre)) return;
        _eitGenre = value;
        OnPropertyChanged(nameof(EitGenre));
      }
    }

    public bool CheckIfMapped()
    {
      // With EIT mapping on, only the EIT genre matters, so a category left on the first entry is
      // unmapped whatever its flags. Otherwise any genre flag or TheTVDB makes it mapped, and
      // Hidden is ignored.
      if (Settings.Default.MapGenre2Eit)
        return EitGenre != EitGenres.FirstOrDefault();
      else
        return Action
               || Adult
               || Comedy
               || Documentary
               || Drama
               || Educational
               || Horror
               || Kids
               || Movie
               || Music
               || News
               || Reality
               || Romance
               || ScienceFiction
               || Serial
               || Soap
               || Special
               || Sports
               || Thriller
               || TheTVDB;
    }

    public override string ToString()
    {
      return Name;
    }

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged(string propertyName)
    {
      // The local copy keeps a handler that is removed on another thread between the check and the
      // call from causing a NullReferenceException.
      var handler = PropertyChanged;
      if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
