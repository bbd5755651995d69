using System;
using System.Linq;
using Galbetor.UI.KeyAction.Interface;
using Galbetor.UI.KeyAction.Mouse;
using Galbetor.UI.Macro;
using static Legion.Haller.Internationalization;

namespace Galbetor.Module.G90proX.Protocol.Layout.Mutation
{
    /// <summary>
    /// The G90proX profile packet, 128 bytes, numbers little-endian. Every field is read and
    /// written here, at its offset, in the array given.
    /// </summary>
    public class ProfilePacket
    {
        public const int Size = 128, ButtonCount = 7;
        public const byte KindMouse = 1, KindMedia = 2, KindMacro = 3;
        private const int DPIOffset = 3, EffectOffset = 19, ColorOffset = 20, ButtonOffset = 26;
        public ProfilePacket(byte[] raw)
        {
            Raw = raw;
        }
        public byte[] Raw { get; }
        /// <summary>
        /// 0 to 3: 125, 250, 500, 1000 Hz.
        /// </summary>
        public int ReportRate { get => Raw[0]; set => Raw[0] = (byte)value; }
        /// <summary>
        /// How many DPI levels are in use, 1 to 4.
        /// </summary>
        public int DPILevel { get => Raw[1]; set => Raw[1] = (byte)value; }
        public int DPIActiveIndex { get => Raw[2]; set => Raw[2] = (byte)value; }
        public (int X, int Y) GetDPI(int level)
        {
            int At = DPIOffset + level * 4;
            return (Raw[At] | Raw[At + 1] << 8, Raw[At + 2] | Raw[At + 3] << 8);
        }
        public void SetDPI(int level, int x, int y)
        {
            int At = DPIOffset + level * 4;
            new[] { (byte)x, (byte)(x >> 8), (byte)y, (byte)(y >> 8) }.CopyTo(Raw, At);
        }
        /// <summary>
        /// The position of the effect in Lighting.EffectOptions.
        /// </summary>
        public int Effect { get => Raw[EffectOffset]; set => Raw[EffectOffset] = (byte)value; }
        /// <summary>
        /// Colour 0 (which = 0) or colour 0 alt (which = 1), as R, G, B.
        /// </summary>
        public byte[] GetColor(int which) => Raw.Skip(ColorOffset + which * 3).Take(3).ToArray();
        public void SetColor(int which, params byte[] rgb) => rgb.CopyTo(Raw, ColorOffset + which * 3);
        /// <summary>
        /// The effect and both colours, as the lighting message carries them.
        /// </summary>
        public string LightingData => ToHex(Raw.Skip(EffectOffset).Take(7).ToArray());
        public void SetLightingData(string lighting) => FromHex(lighting).CopyTo(Raw, EffectOffset);
        public byte[] GetButton(int index) => Raw.Skip(ButtonOffset + index * 4).Take(4).ToArray();
        public void SetButton(int index, byte[] button) => Array.Copy(button, 0, Raw, ButtonOffset + index * 4, 4);
        /// <summary>
        /// The button's 4 bytes, then for a macro its bytes, as the key action message carries them.
        /// </summary>
        public string KeyData(int index, byte[] macro) => ToHex(GetButton(index)) + (macro == null ? "" : ToHex(macro));
        /// <summary>
        /// The 4 bytes of a button at index that does action: the kind, then 3 bytes.
        /// </summary>
        public static byte[] ToButton(IBareButtonAction action, int index)
        {
            switch (action)
            {
                case MouseButtonAction mouse:
                    return new byte[] { KindMouse, (byte)mouse.Scancode, 0, 0 };
                case MediaButtonAction media:
                    return new byte[] { KindMedia, (byte)media.Usage, (byte)(media.Usage >> 8), 0 };
                default:
                    return new byte[] { KindMacro, (byte)index, 0, 0 };
            }
        }
        /// <summary>
        /// The action of a button's 4 bytes. A macro's name and bytes are not in the packet.
        /// </summary>
        public static IBareButtonAction ToAction(byte[] button)
        {
            switch (button[0])
            {
                case KindMedia:
                    return new MediaButtonAction(button[1] | button[2] << 8);
                case KindMacro:
                    return new MacroAction(FindString("Legion.Macro"), null);
                default:
                    return new MouseButtonAction(button[1]);
            }
        }
        public static string ToHex(byte[] data) => BitConverter.ToString(data).Replace("-", "");
        public static byte[] FromHex(string hex) => Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
    }
}
