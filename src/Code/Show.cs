/*
 * Holds a programme name with a movie, series or other classification, a list of categories and an
 * optional per-show TheTvDb flag, and raises PropertyChanged so bound views can refresh. A Key of
 * the form S:name, M:name or I:name is computed once in the constructor, and the IsMatch overloads
 * compare it with a key built the same way from a data row, another Show or raw values. Category
 * edits are observed through Categories_ListChanged, which re-announces the derived TheTvDb
 * properties.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using Garrovel.Xmltv.KissCon.Annotations;
using Garrovel.Xmltv.KissCon.Daten;
using Garrovel.Xmltv.KissCon.Tools;

namespace Garrovel.Xmltv.KissCon.Code {
    internal class Show : INotifyPropertyChanged {
        private bool _isMovie;
        private bool _isSeries;
        private string _name;
        private bool? _theTvDb;

        internal Show(string name, bool isMovie, bool isSeries, bool theTvDb)
            : this(name, isMovie, isSeries) {
            TheTvDb = theTvDb;
        }

        /// <summary>
        /// IsMovie is set before IsSeries, so when both are true IsSeries wins and IsMovie ends
        /// false; GetKey also prefers series. Example: ('X', true, true) gives IsSeries true and
        /// Key 'S:X'.
        /// </summary>
        internal Show(string name, bool isMovie, bool isSeries) {
            Name = name;
            IsMovie = isMovie;
            IsSeries = isSeries;
            // Key is not recomputed when Name, IsMovie or IsSeries change later, so IsMatch keeps
            // comparing against the constructor's values.
            Key = GetKey(name, isMovie, isSeries);
            Categories = new SortableBindingList<Category>();
            Categories.ListChanged += Categories_ListChanged;
        }

        internal Show(string name, bool isMovie, bool isSeries, Category category)
            : this(name, isMovie, isSeries) {
            if (category != null) {
                Categories.Add(category);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A list assigned through this setter is not subscribed to Categories_ListChanged.
        /// </summary>
        public SortableBindingList<Category> Categories { get; set; }

        public int CategoryCount {
            get { return Categories.Count; }
        }

        public string CategoryString {
            get { return string.Join(" , ", Categories); }
        }

        public bool CategoryTheTvDb {
            get {
                return Categories.Any(cat => cat.TheTVDB);
            }
        }

        /// <summary>
        /// Setting either flag to true clears the other, so at most one of IsMovie and IsSeries is
        /// true.
        /// </summary>
        public bool IsMovie {
            get { return _isMovie; }
            set {
                _isMovie = value;
                if (value) {
                    IsSeries = false;
                }
            }
        }

        public bool IsSeries {
            get { return _isSeries; }
            set {
                _isSeries = value;
                if (value) {
                    IsMovie = false;
                }
            }
        }

        public string Key { get; private set; }

        public string Name {
            get { return _name; }
            set {
                if (value == _name) {
                    return;
                }
                _name = value;
                OnPropertyChanged();
            }
        }

        public bool? TheTvDb {
            get { return _theTvDb; }
            set {
                if (Equals(value, _theTvDb)) {
                    return;
                }
                _theTvDb = value;
                OnPropertyChanged();
                OnPropertyChanged("TheTvDbCombined");
            }
        }

        public bool? TheTvDbCombined {
            // Example: an explicit true or false is returned as is; when unset, null is returned
            // if any category has TheTVDB set, otherwise false.
            get { return _theTvDb.HasValue ? TheTvDb.Value : CategoryTheTvDb ? _theTvDb : false; }
            set {
                TheTvDb = value;
            }
        }

        public bool IsMatch(tvdatenDataSet.TVDatenRow row) {
            return IsMatch(row.Sendung, row.IsFilm(), row.IsSeries());
        }

        public bool IsMatch(Show show) {
            return IsMatch(show.Name, show.IsMovie, show.IsSeries);
        }

        public bool IsMatch(string name, bool isMovie, bool isSeries) {
            return Key == GetKey(name, isMovie, isSeries);
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) {
            var handler = PropertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void Categories_ListChanged(object sender, ListChangedEventArgs e) {
            try {
                // Only ItemChanged raises notifications; adding or removing categories does not
                // re-announce the derived properties, and an unknown change type is thrown, logged
                // and rethrown.
                switch (e.ListChangedType) {
                    case ListChangedType.Reset:
                        break;
                    case ListChangedType.ItemAdded:
                        break;
                    case ListChangedType.ItemDeleted:
                        break;
                    case ListChangedType.ItemMoved:
                        break;
                    case ListChangedType.ItemChanged:
                        OnPropertyChanged("TheTvDbCombined");
                        OnPropertyChanged("CategoryTheTvDb");
                        break;
                    case ListChangedType.PropertyDescriptorAdded:
                        break;
                    case ListChangedType.PropertyDescriptorDeleted:
                        break;
                    case ListChangedType.PropertyDescriptorChanged:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (Exception ex) {
                if (Debugger.IsAttached) {
                    Debugger.Break();
                }

                Console.WriteLine(ex);
                throw;
            }
        }

        private string GetKey(string name, bool isMovie, bool isSeries) {
            return (isSeries ? "S:" : isMovie ? "M:" : "I:") + name;
        }
    }
}
