using System.Windows.Input;
using Galbetor.UI.KeyAction.Interface;
using static Legion.Haller.Internationalization;

namespace Galbetor.UI.KeyAction.Mouse
{
    /// <summary>
    /// A mouse function, by the scancode the device takes for it.
    /// </summary>
    public class MouseButtonAction : IBareButtonAction
    {
        public const int DPIUp = 0x20, DPIDown = 0x21, Disable1 = 0, Disable2 = 0xFF;
        // Scancodes in the order of System.Windows.Input.MouseButton: left, middle, right, XButton1, XButton2.
        private static readonly int[] ButtonScancodes = { 1, 4, 2, 8, 16 };
        public MouseButtonAction(MouseButton button) : this(ButtonScancodes[(int)button]) { }
        public MouseButtonAction(int scancode)
        {
            Scancode = scancode;
        }
        public int Scancode { get; }
        public string Name => FindString($"Legion.Mouse.Button.{Scancode}");
    }
    /// <summary>
    /// A media key, by its HID consumer usage.
    /// </summary>
    public class MediaButtonAction : IBareButtonAction
    {
        public MediaButtonAction(int usage)
        {
            Usage = usage;
        }
        public int Usage { get; }
        public string Name => FindString($"Legion.Media.{Usage:X2}");
    }
    public static class MouseActionTable
    {
        public static readonly MediaButtonAction PlayPause = new MediaButtonAction(0xCD);
        public static readonly MediaButtonAction NextTrack = new MediaButtonAction(0xB5);
        public static readonly MediaButtonAction PrevTrack = new MediaButtonAction(0xB6);
        public static readonly MediaButtonAction VolMute = new MediaButtonAction(0xE2);
        public static readonly MediaButtonAction VolUp = new MediaButtonAction(0xE9);
        public static readonly MediaButtonAction VolDown = new MediaButtonAction(0xEA);
    }
}
