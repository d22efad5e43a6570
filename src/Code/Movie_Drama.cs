/*
 * Movie and drama subgenre codes in the 0x10 range, under Main.Movie_Drama 0x01.
 */
namespace Garrovel.Xmltv.KissCon.Code
{
    public enum Movie_Drama
    {
        /// <summary>
        /// A low digit of zero stands for the category as a whole and shares the enum's name.
        /// </summary>
        Movie_Drama = 0x10,
        Detective_Thriller = 0x11,
        Adventure_Western_War = 0x12,
        ScienceFiction_Fantasy_Horror = 0x13,
        Comedy = 0x14,
        Soap_Melodrama_Folkloric = 0x15,
        Romance = 0x16,
        Serious_Classical_Religious_HistoricalMovie_Drama = 0x17,
        AdultMovie_Drama = 0x18
    }
}
