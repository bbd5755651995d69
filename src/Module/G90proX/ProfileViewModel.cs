/*
 * Keeps a stored profile and its view in step through a single byte array. ProfilePacket edits
 * ProfileRaw's own packet bytes in place. Every property setter writes a field there, saves the
 * record with Updata, raises the change and sends a contract message on the client's bus. Messages
 * on that bus for this profile flow the other way: a remapped button or a DPI change reported by
 * the device updates the packet and the view without sending anything back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Media;
using Galbetor.Module.G90proX.Protocol;
using Galbetor.Module.G90proX.Protocol.Layout.Mutation;
using Galbetor.Service;
using Galbetor.UI.Indicator;
using Galbetor.UI.KeyAction;
using Galbetor.UI.KeyAction.Interface;
using Galbetor.UI.KeyLayout;
using Galbetor.UI.Macro;
using Galbetor.UI.Navigation;
using ReactiveUI;

namespace Galbetor.Module.G90proX
{
    /// <summary>
    /// A stored profile as ProfileView shows it. Every value is read from the profile packet. A
    /// change from the view writes the packet, saves the profile and sends on the client's bus the
    /// message that DeviceClient forwards to the device.
    /// </summary>
    public class ProfileViewModel : ReactiveObject
    {
        /// <summary>
        /// This wraps ProfileRaw.ProfileRawPacket itself, not a copy, so each packet write already
        /// changes the bytes that Updata saves.
        /// </summary>
        private readonly ProfilePacket Packet;
        private readonly MessageBus Bus;
        private readonly List<DeviceButtonAction> Buttons;
        public ProfileViewModel(ProfileRaw profile, DeviceClient client, PrimitiveDevice device)
        {
            ProfileRaw = profile;
            // A profile saved without macros gets an empty list, so ChangeKeyAction can remove and
            // add entries.
            ProfileRaw.ProfileMacroData = ProfileRaw.ProfileMacroData ?? new List<byte[]>();
            Packet = new ProfilePacket(profile.ProfileRawPacket);
            Bus = client.Bus;
            Device_Path = device;
            // Each button pairs its factory action, decoded from DefaultProfile, with its current
            // action, decoded from this packet.
            var Defaults = new ProfilePacket(DefaultProfile.Raw);
            Buttons = Enumerable.Range(0, ProfilePacket.ButtonCount)
                .Select(i => new DeviceButtonAction(i, ProfilePacket.ToAction(Defaults.GetButton(i)), ProfilePacket.ToAction(Packet.GetButton(i)))).ToList();
            KeyActionViewModel = new KeyboardLayoutViewModel(client, Buttons);
            CommandColor0 = ReactiveCommand.Create(() => { Color0 = PickColor(Color0); });
            CommandColor0Alt = ReactiveCommand.Create(() => { Color0Alt = PickColor(Color0Alt); });
            // Add is enabled only below 4 levels and Remove only above 1, which keeps DPILevel
            // within the packet's 1 to 4 range.
            CommandPerformanceAddLevel = ReactiveCommand.Create(() => { DPILevel++; }, this.WhenAnyValue(x => x.DPILevel, level => level < 4));
            CommandPerformanceRemoveLevel = ReactiveCommand.Create(() => { DPILevel--; }, this.WhenAnyValue(x => x.DPILevel, level => level > 1));
            // Lights the indicator of the button under the pointer and clears the others. A null
            // button clears them all.
            Splat.Locator.Current.GetService<ActiveDeviceButtonAction>(device.DevicePath).WhenAnyValue(x => x.Current).Subscribe(active =>
            {
                for (int i = 0; i < ButtonIndicator.Count; i++)
                    ButtonIndicator[i].IsHighlight = active?.Index == i;
            });
            // Every profile of the client shares this bus, so only changes aimed at this profile
            // are applied.
            Bus.Listen<(IRoutableDeviceProfile, IDeviceButtonAction, IBareButtonAction)>("ProfileChangeKeyAction")
                .Where(change => change.Item1?.Detail == this)
                .Subscribe(change => ChangeKeyAction(change.Item2.Index, change.Item3));
            // The device changed its DPI level itself: saved and shown, not sent back.
            Bus.Listen<(IRoutableDeviceProfile, int, int, int)>("OnCurrentProfileIndexChanged")
                .Where(change => change.Item1?.Detail == this)
                .Subscribe(change =>
                {
                    // Example: (profile, 2, 1600, 1600) makes level 2 active and sets its X and Y
                    // to 1600, then raises DPIActiveIndex and DPI2.
                    Packet.DPIActiveIndex = change.Item2;
                    Packet.SetDPI(change.Item2, change.Item3, change.Item4);
                    ProfileRaw.Updata();
                    this.RaisePropertyChanged(nameof(DPIActiveIndex));
                    this.RaisePropertyChanged($"DPI{change.Item2}");
                });
        }
        public ProfileRaw ProfileRaw { get; }
        public PrimitiveDevice Device_Path { get; }
        /// <summary>
        /// One indicator per packet button, indexed like Buttons.
        /// </summary>
        public List<CircularIndicatorViewModel> ButtonIndicator { get; } = Enumerable.Range(0, ProfilePacket.ButtonCount).Select(_ => new CircularIndicatorViewModel()).ToList();
        public KeyboardLayoutViewModel KeyActionViewModel { get; set; }
        public ReactiveCommand<Unit, Unit> CommandColor0 { get; }
        public ReactiveCommand<Unit, Unit> CommandColor0Alt { get; }
        public ReactiveCommand<Unit, Unit> CommandPerformanceAddLevel { get; }
        public ReactiveCommand<Unit, Unit> CommandPerformanceRemoveLevel { get; }
        public int LightingEffect0
        {
            get => Packet.Effect;
            set
            {
                // The effect list shows no selection (-1) while its items are being replaced.
                if (value == Packet.Effect || value < 0) return;
                Packet.Effect = value;
                // The lighting message carries the effect and both colours, so any of these
                // changes sends all seven bytes.
                SaveAndSend(nameof(LightingEffect0), Packet.LightingData, "WriteLightingPacket");
                // The colour pickers follow the new effect's ColorCount. Effect 1 shows both
                // pickers, and effects 2 and 3 show neither.
                this.RaisePropertyChanged(nameof(VisibilityColor0));
                this.RaisePropertyChanged(nameof(VisibilityColor0Alt));
            }
        }
        public Color Color0 { get => GetColor(0); set => SetColor(0, value, nameof(Color0)); }
        public Color Color0Alt { get => GetColor(1); set => SetColor(1, value, nameof(Color0Alt)); }
        public Visibility VisibilityColor0 => Lighting.ColorCount[Packet.Effect] > 0 ? Visibility.Visible : Visibility.Collapsed;
        public Visibility VisibilityColor0Alt => Lighting.ColorCount[Packet.Effect] > 1 ? Visibility.Visible : Visibility.Collapsed;
        /// <summary>
        /// Only X is shown and edited, and SetDPI writes the same value to X and Y.
        /// </summary>
        public int DPI0 { get => Packet.GetDPI(0).X; set => SetDPI(0, value); }
        public int DPI1 { get => Packet.GetDPI(1).X; set => SetDPI(1, value); }
        public int DPI2 { get => Packet.GetDPI(2).X; set => SetDPI(2, value); }
        public int DPI3 { get => Packet.GetDPI(3).X; set => SetDPI(3, value); }
        public int DPIActiveIndex
        {
            get => Packet.DPIActiveIndex;
            set => Write(value, Packet.DPIActiveIndex, v => Packet.DPIActiveIndex = v, nameof(DPIActiveIndex), "WriteDPIActiveIndexPacket");
        }
        public int DPILevel
        {
            get => Packet.DPILevel;
            set
            {
                // The active level stays among the levels in use.
                if (Write(value, Packet.DPILevel, v => Packet.DPILevel = v, nameof(DPILevel), "WriteDPIMaxLevelPacket") && DPIActiveIndex >= value)
                    DPIActiveIndex = value - 1;
            }
        }
        public int ReportRate
        {
            get => Packet.ReportRate;
            set => Write(value, Packet.ReportRate, v => Packet.ReportRate = v, nameof(ReportRate), "WriteReportRatePacket");
        }
        /// <summary>
        /// Writes a packet field that the view changed; false when the field had the value already.
        /// </summary>
        private bool Write(int value, int current, Action<int> write, string property, string contract)
        {
            if (value == current) return false;
            // The packet changes first, so the saved record, the change notice and the message all
            // carry the new value.
            write(value);
            SaveAndSend(property, value, contract);
            return true;
        }
        private void SetDPI(int level, int value)
        {
            if (value == Packet.GetDPI(level).X) return;
            Packet.SetDPI(level, value, value);
            // The message is (level, x, y), for example (1, 1600, 1600).
            SaveAndSend($"DPI{level}", (level, value, value), "WritePerformanceValuePacket");
        }
        private Color GetColor(int which)
        {
            var Rgb = Packet.GetColor(which);
            // The packet holds the colour as three bytes: R, G, B.
            return Color.FromRgb(Rgb[0], Rgb[1], Rgb[2]);
        }
        private void SetColor(int which, Color value, string property)
        {
            // Setting the colour already shown sends nothing.
            if (value == GetColor(which)) return;
            Packet.SetColor(which, value.R, value.G, value.B);
            SaveAndSend(property, Packet.LightingData, "WriteLightingPacket");
        }
        /// <summary>
        /// A button remapped from its menu; a macro's bytes are kept as [button index, bytes...].
        /// </summary>
        private void ChangeKeyAction(int index, IBareButtonAction action)
        {
            // Macro stays null unless the action is a MacroAction that carries data.
            var Macro = (action as MacroAction)?.Data;
            Packet.SetButton(index, ProfilePacket.ToButton(action, index));
            // Any earlier macro of this button is dropped first, so the button keeps at most one
            // entry. Example: index 2 with macro bytes AA BB stores [2, AA, BB].
            ProfileRaw.ProfileMacroData.RemoveAll(macro => macro[0] == index);
            if (Macro != null)
                ProfileRaw.ProfileMacroData.Add(new[] { (byte)index }.Concat(Macro).ToArray());
            // The layout's key for this button is bound to Action.Name, so it shows the new
            // action.
            Buttons[index].Action = action;
            ProfileRaw.Updata();
            // For a mouse action with scancode 1 at index 0, the button bytes are 01 01 00 00, so
            // the hex is "01010000", followed by no macro hex.
            Bus.SendMessage((Packet.KeyData(index, Macro), index), "WriteActionPacket");
        }
        private void SaveAndSend<T>(string property, T message, string contract)
        {
            ProfileRaw.Updata();
            this.RaisePropertyChanged(property);
            Bus.SendMessage(message, contract);
        }
        private static Color PickColor(Color current)
        {
            var Dialog = new System.Windows.Forms.ColorDialog() { Color = System.Drawing.Color.FromArgb(current.R, current.G, current.B), FullOpen = true };
            // Cancelling returns the current colour, which the colour setter then skips as
            // unchanged.
            if (Dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) return current;
            return Color.FromRgb(Dialog.Color.R, Dialog.Color.G, Dialog.Color.B);
        }
    }
}
