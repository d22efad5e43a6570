/*
 * Links a series Name to a numeric Id, both labelled with component-model attributes for editors.
 * ToString renders them as "Name -> Id", for example "Serie -> 12345".
 */
using System.ComponentModel;

namespace Garrovel.Xmltv.KissCon.Code
{
    internal class SeriesMapping
    {
        [Category("Ersetzen")]
        [DisplayName("2. TheTVDB")]
        [Description("Die ID der Serie in TheTVDB, der verwendet werden soll")]
        public string Name { set; get; }

        [Category("Ersetzen")]
        [DisplayName("1. TV-Movie")]
        [Description("Der Name der Serie in TV-Movie")]
        public int Id { set; get; }

        public override string ToString()
        {
            return Name + " -> " + Id;
        }
    }
}
