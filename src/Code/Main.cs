/*
 * Top-level genre codes, each one hex digit wide; the shown subgenre enums put this value in their
 * high hex digit.
 */
namespace Garrovel.Xmltv.KissCon.Code
{
    public enum Main
    {
        Undefined = 0x00,
        Movie_Drama = 0x01,
        News_CurrentAffairs = 0x02,
        Show_GameShow = 0x03,
        /// <summary>
        /// For example, Sports 0x04 becomes the 0x40 to 0x4B range of the Sports enum.
        /// </summary>
        Sports = 0x04,
        Childrens_YouthProgrammes = 0x05,
        Music_Ballet_Dance = 0x06,
        Arts_CultureWithoutMusic = 0x07,
        Social_PoliticalIssues_Economics = 0x08,
        Education_Science_FactualTopics = 0x09,
        LeisureHobbies = 0x0A,
        SpecialCharacteristics = 0x0B
    }
}
