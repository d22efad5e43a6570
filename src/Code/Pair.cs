/*
 * Pairs a series name from the TV data (Search) with the TheTVDB name to use instead (Replace).
 * The component-model attributes label both for editors, and ToString shows them as "Search ->
 * Replace".
 */
using System.ComponentModel;

namespace Garrovel.Xmltv.KissCon.Code
{
    internal class Pair
    {
        #region Properties

        [Category("Ersetzen")]
        [DisplayName("2. TheTVDB")]
        [Description("Der Name der Serie in TheTVDB, der verwendet werden soll")]
        public string Replace { get; set; }
        [Category("Ersetzen")]
        [DisplayName("1. TV-Movie")]
        [Description("Der Name der Serie in TV-Movie, der ersetzt werden soll")]
        public string Search { get; set; }

        #endregion Properties

        public override string ToString()
        {
            return Search + " -> " + Replace;
        }
    }
}
