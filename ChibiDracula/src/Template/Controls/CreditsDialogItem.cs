/*
 * Container item for the credits dialog: it loads the Credits GUI layout at the engine's GUI size
 * and inserts it as a child. Its transitions scale the whole item linearly from 0 to 1 when shown
 * and from 1 to 0 when hidden, each over a 0.2 duration.
 */
using System.Collections;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using Quasar.Fonts;
using Quasar.GUI.Controls;
using Quasar.Global;
using Quasar.GUI.Elements;
using Quasar.GUI;
using Quasar.Meshes.Text;
using Quasar.Textures;
using Quasar.Meshes;
using Quasar.Coroutine;
using static Quasar.Global.GameMath.Tween;
using Quasar.GameUtils.MiGUI.Definition;
using Quasar.GameUtils.Items;

namespace ChibiDracula.Template.Controls
{
    internal class CreditsDialogItem : ContainerItem, ITransitionable
    {
        public CreditsDialogItem(CreditsDialog dialog) : base(dialog)
        {
            var layout = Quasar.GameUtils.MiGUI.Definition.Layout.Load(@"GuiLayouts/Credits", Engine.GUISize);
            LayoutItem layoutItem = new LayoutItem(layout);
            // Index 0 puts the layout first among this container's children.
            insertChild(0, layoutItem);
        }

        IEnumerable ITransitionable.TransitionIn()
        {
            // Yielding the tween makes the transition last until the tween completes.
            yield return Coroutines.TweenValue(TweenType.Linear, 0, 1, 0.2f, (float v) => { Transform.Scale = new Vector3(v); });
        }

        IEnumerable ITransitionable.TransitionOut()
        {
            yield return Coroutines.TweenValue(TweenType.Linear, 1, 0, 0.2f, (float v) => { Transform.Scale = new Vector3(v); });
        }
    }
}
