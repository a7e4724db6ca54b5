/*
 * Hosts an AdvancedDialog as a container item, placing the dialog's layout at child index 0. It
 * animates the dialog by tweening its uniform scale from 0 to 1 on entry and from 1 to 0 on exit,
 * over 0.2 with Cuad_Out easing.
 */
using System.Collections;
using Microsoft.Xna.Framework;
using Quasar.Coroutine;
using Quasar.GameUtils.Items;
using static Quasar.Global.GameMath.Tween;
using Quasar.GUI;
using Quasar.GUI.Controls;
using Quasar.GUI.Elements;

namespace ChibiDracula.Template.Controls;

public class DialogItem : ContainerItem, ITransitionable
{
    		public DialogItem(AdvancedDialog dialog)
			: base(dialog)
		{
			LayoutItem layoutItem = new LayoutItem(dialog.ILayout);
			insertChild(0, layoutItem);
		}

		IEnumerable ITransitionable.TransitionIn()
		{
			yield return Coroutines.TweenValue(TweenType.Cuad_Out, 0f, 1f, 0.2f, delegate(float v)
			{
				base.Transform.Scale = new Vector3(v);
			});
		}

		IEnumerable ITransitionable.TransitionOut()
		{
			yield return Coroutines.TweenValue(TweenType.Cuad_Out, 1f, 0f, 0.2f, delegate(float v)
			{
				base.Transform.Scale = new Vector3(v);
			});
		}
}
