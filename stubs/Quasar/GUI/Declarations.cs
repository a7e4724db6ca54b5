// Stand-in for the maker's engine (Quasar.*): declarations of the GUI area (layouts, controls, dialogs, template, elements).
using System.Collections;
using Microsoft.Xna.Framework;

namespace Quasar.GUI
{
    public partial class Layout { }
    public enum DialogResult { Yes, No, Ok = Yes, OK = Yes, Cancel = No }
    public enum DialogOptions { Ok, YesNo, OkCancel = YesNo, OkAndCancel = YesNo }
    public delegate void DialogHandler(DialogResult result, PlayerIndex whoPressed);
    public partial interface IModalDialog { }
    public partial interface IAutoTemplate { }
    public partial class Dialog : Quasar.GUI.Controls.Container { }
}
namespace Quasar.GUI.Controls
{
    public partial class Control { }
    public partial class Container : Control { }
    public partial class ClickButton : Control { }
    public partial class Group : Control { }
    public partial class ButtonInstructions : Control { }
}
namespace Quasar.GUI.Controls.GroupControls
{
    public partial class GroupControl : Quasar.GUI.Controls.Control { }
    public partial class Button : GroupControl { }
    public partial class Selector : Button { }
}
namespace Quasar.GUI.Elements
{
    public partial class ContainerItem : Quasar.RenderItem { }
    public partial class GroupControlElement : Quasar.RenderItem { }
    public partial class LayoutElement : Quasar.RenderItem { }
    public partial interface ITransitionable { IEnumerable TransitionIn(); IEnumerable TransitionOut(); }
}
namespace Quasar.GameUtils.Items { public partial class LayoutItem : Quasar.RenderItem { } }
namespace Quasar.GameUtils.MiGUI.Definition { public partial class Layout { } }
namespace Quasar.GameUtils.Template
{
    public partial class GameTemplate { }
}
namespace Quasar.Meshes { public partial class BorderedRectangle : Mesh { } }
namespace Quasar.GameUtils.Template.Controls
{
    public enum ELoadState { Idle, Loading, StageLoaded, Finished }
    public partial class PressAToStart : Quasar.GUI.Controls.Control { }
}
namespace Quasar.GameUtils.Sections
{
    public partial class LayoutScene : Quasar.Scenes.Scene2D { }
    public partial class CreditsSection : GUISection { }
}
namespace Quasar.GameUtils.OtherGames { public partial class OtherGamesSection : Quasar.GameUtils.Sections.GUISection { } }
