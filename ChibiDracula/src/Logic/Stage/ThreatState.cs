/*
 * Alarm level of a stage: none, suspicious, or player in sight.
 */
namespace ChibiDracula.Logic.Stage
{
    enum ThreatState
    {
        None,
        Suspicious,
        LineOfSight
    }
}
