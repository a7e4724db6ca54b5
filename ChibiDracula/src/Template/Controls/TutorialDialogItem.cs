/*
 * The on-screen item for a tutorial dialog. It loads the Tutorial GUI layout at GUI size and draws
 * the dialog's image in that layout's TutorialImage rectangle. It also starts the tutorial sound
 * with 0.1 and disposes it along with itself. It scales itself linearly from 0 to 1 over 0.2 when
 * shown and back to 0 when hidden.
 */
using System.Collections.Generic;
using Quasar.GUI.Elements;
using Quasar.GUI.Controls;
using Microsoft.Xna.Framework;
using Quasar;
using Quasar.GUI;
using System.Collections;
using Quasar.Textures;
using Quasar.Meshes;
using Quasar.Coroutine;
using Quasar.Global;

namespace ChibiDracula.Template.Controls
{
    public class TutorialDialogItem : ContainerItem, ITransitionable
    {
        public TutorialDialogItem(TutorialDialog dialog)
            : base(dialog)
        {
            
            var layout = Quasar.GameUtils.MiGUI.Definition.Layout.Load("GuiLayouts/Tutorial",Engine.GUISize);
            var layoutItem = new Quasar.GameUtils.Items.LayoutItem(layout);
            // Index 0 puts the layout ahead of children added later, such as the image.
            this.insertChild(0,layoutItem);

            var imgLayout = layout.FindChildren("TutorialImage",true);
            // The texture name is Tutorial/ plus the dialog's Image, so an image of Jump reads
            // Tutorial/Jump.
            var spr = new Sized2DRectangleMesh( imgLayout.GetData(),TextureManager.Textures["Tutorial/" + dialog.Image]);
            addChild(new RenderItem(spr));

            this.audio = new Quasar.Audios.SimpleAudio( Quasar.Audios.SoundEffectManager.SoundEffects["Stage/Tutorial"]);
            this.audio.Start(0.1f);
        }

        private Quasar.Audios.SimpleAudio audio;

        public override void Dispose()
        {
            // The null check and reset keep a second Dispose from disposing the audio twice.
            if (this.audio != null)
            {
                this.audio.Dispose();
                this.audio = null;
            }

            base.Dispose();
        }

        IEnumerable ITransitionable.TransitionIn()
        {
            yield return Coroutines.TweenValue(Quasar.Global.GameMath.Tween.TweenType.Linear, 0f, 1f, 0.2f, x => this.Transform.Scale = new Vector3(x));

        }

        IEnumerable ITransitionable.TransitionOut()
        {
            yield return Coroutines.TweenValue(Quasar.Global.GameMath.Tween.TweenType.Linear, 1f, 0f, 0.2f, x => this.Transform.Scale = new Vector3(x));

        }
    }
}
