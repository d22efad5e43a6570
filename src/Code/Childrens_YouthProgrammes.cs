/*
 * Children's and youth subgenre codes: the high hex digit 5 matches
 * Main.Childrens_YouthProgrammes, and the low digit picks the subtype.
 */
namespace Garrovel.Xmltv.KissCon.Code
{
    public enum Childrens_YouthProgrammes
    {
        Childrens_YouthProgrammes = 0x50,
        PreSchoolChildrensProgrammes = 0x51,
        EntertainmentProgrammesFor6to14 = 0x52,
        EntertainmentProgrammesFor10to16 = 0x53,
        InformationalEducationalSchoolProgrammes = 0x54,
        Cartoons_Puppets = 0x55
    }
}
