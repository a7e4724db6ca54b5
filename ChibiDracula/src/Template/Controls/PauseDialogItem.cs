/*
 * Builds the pause dialog element by loading the "GuiLayouts/Pause" layout at GUI size and
 * inserting it as child 0, so it comes before any children the container base adds.
 */
using Quasar.GUI.Elements;
using Quasar.GUI;
using Quasar.GameUtils.MiGUI.Definition;
using Quasar.GameUtils.Items;
using Quasar.Global;

namespace ChibiDracula.Template.Controls
{
    class PauseDialogItem : ContainerItem
    {
        public PauseDialogItem(PauseDialog dialog)
            : base(dialog)
        {
            var layout = Quasar.GameUtils.MiGUI.Definition.Layout.Load("GuiLayouts/Pause", Engine.GUISize);
            LayoutItem li = new LayoutItem(layout);
            insertChild(0, li);
        }
    }
}
