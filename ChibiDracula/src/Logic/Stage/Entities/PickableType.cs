/*
 * Kinds of items that can be picked up: key, coin, power.
 */
namespace ChibiDracula.Logic.Stage.Entities
{
    public enum PickableType
    {
        Key,
        Coin,
        Power
    }
}
