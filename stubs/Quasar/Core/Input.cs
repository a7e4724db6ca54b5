// Stand-in for the maker's engine (Quasar.*): input. The pad of PlayerIndex.One is set by the loop from the commands; menu reads consume a press for the frame.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Quasar.Input
{
    public partial class Gamepad
    {
        public enum DeadZoneTypes { Circular }
        public class DeadZoneSetting
        {
            public float Size;
            public DeadZoneSetting(DeadZoneTypes type, float size, float other) { Size = size; }
        }

        public static bool VibrationEnabled = true;
        /// <summary>The one pad (the game only ever asks for PlayerIndex.One's).</summary>
        internal static Gamepad Pad { get; } = new Gamepad();
        public static Gamepad Instance(PlayerIndex index) => Pad;

        public bool Connected => true;
        internal Buttons Down, WasDown;
        internal Vector2 Stick;
        Gamepad() { }

        public void vibrateFor(float left, float right, int ms) { }

        /// <summary>The stand-in pad's state for the next frame (set by the loop).</summary>
        internal static void SetState(Buttons down, Vector2 stick) { Pad.WasDown = Pad.Down; Pad.Down = down; Pad.Stick = stick; }
        internal bool IsDown(Buttons b) => (Down & b) != 0;
        internal bool Released(Buttons b) => (Down & b) == 0 && (WasDown & b) != 0;
    }

    public partial class InputManager
    {
        public enum MenuInputCodes { Ok, Cancel, Secondary, MenuOk = Ok, Accept = Ok, MenuBack = Cancel, MenuSecondary = Secondary }

        public static InputManager Instance { get; } = new InputManager();
        public static List<PlayerIndex> PlayerIndices { get; } = new List<PlayerIndex>();
        static readonly Buttons[] dirs = { Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight };
        static readonly int[] held = new int[4];
        static Buttons consumed, repeating;
        /// <summary>Buttons whose press a menu read took: their release is no game action (kept until the release frame is over).</summary>
        internal static Buttons Claimed;

        public static void ClearIndices() => PlayerIndices.Clear();
        public static void SetIndex(PlayerIndex index) { if (!PlayerIndices.Contains(index)) PlayerIndices.Add(index); }
        public static void SetForcedPlayerIndex(PlayerIndex index) { }
        public static void ClearForcedPlayerIndex() { }

        public DefaultXboxGamepadGroup CreateXboxGamepadGroup(PlayerIndex index) => new DefaultXboxGamepadGroup(Gamepad.Instance(index));
        public void AddInputGroup(DefaultXboxGamepadGroup group) { }

        /// <summary>A new frame: no press consumed yet; directions held (d-pad or stick) repeat after half a second, ten times a second.</summary>
        internal static void NewFrame()
        {
            consumed = repeating = 0;
            Claimed &= Gamepad.Pad.Down | Gamepad.Pad.WasDown;
            var s = Gamepad.Pad.Stick;
            bool[] on = { s.Y > 0.5f, s.Y < -0.5f, s.X < -0.5f, s.X > 0.5f };
            for (int i = 0; i < 4; i++)
            {
                held[i] = on[i] || Gamepad.Pad.IsDown(dirs[i]) ? held[i] + 1 : 0;
                if (held[i] == 1 || held[i] >= 30 && (held[i] - 30) % 6 == 0) repeating |= dirs[i];
            }
        }

        /// <summary>A menu read: true on the frame a button is pressed, for its first reader only.</summary>
        static bool Read(Buttons buttons, out PlayerIndex index, bool repeat = false)
        {
            index = PlayerIndex.One;
            var hit = (repeat ? repeating : Gamepad.Pad.Down & ~Gamepad.Pad.WasDown) & buttons & ~consumed;
            if (hit == 0) return false;
            consumed |= hit;
            Claimed |= hit;
            return true;
        }

        public static bool MenuInteract() => Read(Buttons.A, out _);
        public static bool MenuInteract(out PlayerIndex index) => Read(Buttons.A, out index);
        // The unused flag only sets this overload apart from the out one (C# cannot overload on ref against out).
        public static bool MenuInteract(ref PlayerIndex index, bool unused = false) => Read(Buttons.A, out index);
        public static bool MenuCancel() => Read(Buttons.B | Buttons.Back, out _);
        public static bool MenuCancel(out PlayerIndex index) => Read(Buttons.B | Buttons.Back, out index);
        public static bool MenuSecondary() => Read(Buttons.X, out _);
        public static bool MenuTerciary(ref PlayerIndex index) => Read(Buttons.Y, out index);
        public static bool MenuPrevPage(ref PlayerIndex index) => Read(Buttons.LeftShoulder, out index);
        public static bool MenuNextPage(ref PlayerIndex index) => Read(Buttons.RightShoulder, out index);
        public static bool MenuStart(PlayerIndex index) => Read(Buttons.Start, out _);
        public static bool MenuStart(out PlayerIndex index) => Read(Buttons.Start, out index);
        public static bool MenuUpRepeat() => Read(Buttons.DPadUp, out _, true);
        public static bool MenuDownRepeat() => Read(Buttons.DPadDown, out _, true);
        public static bool MenuLeftRepeat() => Read(Buttons.DPadLeft, out _, true);
        public static bool MenuRightRepeat() => Read(Buttons.DPadRight, out _, true);
    }

    /// <summary>The player's own reading of a pad (not consumed by menu reads; the release of a press a menu took is not seen).</summary>
    public partial class DefaultXboxGamepadGroup
    {
        readonly Gamepad pad;
        float deadZone;
        public DefaultXboxGamepadGroup(Gamepad pad) { this.pad = pad; }
        public void SetDeadZone(Gamepad.DeadZoneSetting setting) => deadZone = setting.Size;

        /// <summary>The left stick (Y up), else the d-pad.</summary>
        public Vector2 Movement()
        {
            if (pad.Stick.Length() > deadZone) return pad.Stick;
            return new Vector2((pad.IsDown(Buttons.DPadRight) ? 1 : 0) - (pad.IsDown(Buttons.DPadLeft) ? 1 : 0),
                               (pad.IsDown(Buttons.DPadUp) ? 1 : 0) - (pad.IsDown(Buttons.DPadDown) ? 1 : 0));
        }
        public bool ButtonAReleased() => pad.Released(Buttons.A) && (InputManager.Claimed & Buttons.A) == 0;
        public bool ButtonXReleased() => pad.Released(Buttons.X) && (InputManager.Claimed & Buttons.X) == 0;
    }
}
