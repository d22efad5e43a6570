/*
 * Sports subgenres: the high hex digit 4 comes from Main.Sports.
 */
namespace Garrovel.Xmltv.KissCon.Code
{
    public enum Sports
    {
        Sports = 0x40,
        SpecialEvents = 0x41,
        SportsMagazines = 0x42,
        FootballSoccer = 0x43,
        TennisSquash = 0x44,
        TeamSports = 0x45,
        Athletics = 0x46,
        MotorSport = 0x47,
        WaterSport = 0x48,
        WinterSports = 0x49,
        /// <summary>
        /// Low digits continue past 9 in hex, so Equestrian is 0x4A and stays in the 0x4 range.
        /// </summary>
        Equestrian = 0x4A,
        MartialSports = 0x4B
    }
}
