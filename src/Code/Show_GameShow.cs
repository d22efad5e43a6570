/*
 * Show and game-show subgenres, 0x30 to 0x33, under Main.Show_GameShow 0x03.
 */
namespace Garrovel.Xmltv.KissCon.Code
{
    public enum Show_GameShow
    {
        Show_GameShow = 0x30,
        GameShow_QuizContest = 0x31,
        VarietyShow = 0x32,
        TalkShow = 0x33
    }
}
