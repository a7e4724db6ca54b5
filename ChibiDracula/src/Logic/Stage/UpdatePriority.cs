/*
 * Priority numbers that entities report from GetUpdatePriority; Door reports 50.
 */
namespace ChibiDracula.Logic.Stage
{
    enum UpdatePriority
    {
        Victim = 300,
        Obstacle = 250,
        Enemy = 200,
        Player = 100,
        Door = 50,
    }
}
