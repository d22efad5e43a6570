/*
 * Holds a genre with its category and keyword strings, the TVDaten rows it covers and an
 * assignable EitGenre string, while EitGenre splits a 'value;display' string into a value and a
 * display text and orders instances by that display text.
 */
using System.ComponentModel;
using System.Collections.Generic;
using Garrovel.Xmltv.KissCon.Daten;

namespace Garrovel.Xmltv.KissCon.Code {
    public class TvmCategory {
        public TvmCategory(string genre, string categories, string keywords, IList<tvdatenDataSet.TVDatenRow> shows) {
            Genre = genre;
            Categories = categories;
            Keywords = keywords;
            Shows = new BindingList<tvdatenDataSet.TVDatenRow>(shows);
        }

        public string Genre { get; private set; }
        public string Categories { get; private set; }
        public string Keywords { get; private set; }
        public string EitGenre { get; set; }

        public BindingList<tvdatenDataSet.TVDatenRow> Shows { get; private set; }
    }

    public class EitGenre : System.IComparable {
        public string ValueMember { get; set; }
        public string DisplayMember { get; set; }
        public EitGenre(string genre) {
            // Example: 'x ;Label' gives ValueMember 'x' and DisplayMember 'Label'; without ';' the
            // whole string serves for both, trimmed only for ValueMember, and parts after the
            // second are ignored.
            var g = genre.Split(';');
            if (g.Length == 1) {
                ValueMember = g[0].Trim();
                DisplayMember = g[0];
            } else {
                ValueMember = g[0].Trim();
                DisplayMember = g[1];
            }
        }

        public override string ToString() {
            return DisplayMember;
        }
        public int CompareTo(object obj) {
            var o = obj as EitGenre;
            // A null or non-EitGenre argument compares against null, which string.CompareTo ranks
            // below any string.
            return DisplayMember.CompareTo(o?.DisplayMember);
        }

    }
}
