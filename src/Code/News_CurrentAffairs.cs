/*
 * News and current-affairs subgenres: 0x20 plus a subtype, under Main.News_CurrentAffairs 0x02.
 */
namespace Garrovel.Xmltv.KissCon.Code
{
    public enum News_CurrentAffairs
    {
        News_CurrentAffairs = 0x20,
        News_WeatherReport = 0x21,
        NewsMagazine = 0x22,
        Documentary = 0x23,
        Discussion_Interview_Debate = 0x24
    }
}
