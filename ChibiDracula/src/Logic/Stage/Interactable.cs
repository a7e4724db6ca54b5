/*
 * IEntity exposes an entity's stage, position and size; Interactable adds a mouse hit area,
 * availability flags, outer reach and Interact.
 */
using Microsoft.Xna.Framework;

namespace ChibiDracula.Logic.Stage
{
    interface IEntity
    {
        Stage Stage { get; }
        Vector2 Position { get; }
        Vector2 Size { get; }
    }

    interface Interactable : IEntity
    {
        bool IsEnabled { get; }
        bool IsAvailable { get; }

        float OuterArea { get; }

        Vector2 MouseSize { get; }
        Vector2 MousePosition { get; }

        void Interact();
    }
}
