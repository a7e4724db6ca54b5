/*
 * Game modes; Campaign is the only one, with value zero.
 */
namespace ChibiDracula.Logic.Mode
{
    enum GameMode
    {
        Campaign
    }
}
