using System.Collections.Generic;
using System.Linq;
using Galbetor.Module.G90proX.Protocol.Layout.Mutation;
using Galbetor.Service;
using Galbetor.UI.KeyAction.Mouse;
using static Legion.Haller.Internationalization;

namespace Galbetor.Module.G90proX.Protocol
{
    public static class DefaultProfile
    {
        /// <summary>
        /// The factory packet, a fresh array on every read: 1000 Hz, 4 DPI levels (800, 1600,
        /// 3200, 6400) with the first active, static white lighting, every button as printed.
        /// </summary>
        public static byte[] Raw
        {
            get
            {
                var Packet = new ProfilePacket(new byte[ProfilePacket.Size]) { ReportRate = 3, DPILevel = 4 };
                for (int i = 0; i < 4; i++)
                    Packet.SetDPI(i, 800 << i, 800 << i);
                Packet.SetColor(0, 255, 255, 255);
                var Buttons = new[] { 1, 2, 4, 8, 16, MouseButtonAction.DPIUp, MouseButtonAction.DPIDown };
                for (int i = 0; i < ProfilePacket.ButtonCount; i++)
                    Packet.SetButton(i, ProfilePacket.ToButton(new MouseButtonAction(Buttons[i]), i));
                return Packet.Raw;
            }
        }
    }
    /// <summary>
    /// What a sync reports: the device's active profile, Profiles[0], with its macros.
    /// </summary>
    public class SyncPacket
    {
        public SyncPacket(PrimitiveDevice device, byte[] data, List<byte[]> macros)
        {
            Profiles = new List<ProfileRaw>() { new ProfileRaw() { ProfileName = device.ModelName, ProfileRawPacket = data, ProfileMacroData = macros } };
        }
        public List<ProfileRaw> Profiles { get; }
    }
    public static class Lighting
    {
        public static readonly string[] EffectOptions = new[] { "Static", "Breathing", "Spectrum", "Off" }.Select(effect => FindString($"Legion.Lighting.{effect}")).ToArray();
        /// <summary>
        /// How many colours each effect shows: colour 0, then colour 0 alt.
        /// </summary>
        public static readonly int[] ColorCount = { 1, 2, 0, 0 };
    }
}
