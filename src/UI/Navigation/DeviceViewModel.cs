/*
 * Holds a device's profile list and its selected profile, and exposes commands that act on the
 * device client and on the local state together: selecting writes the profile to the device,
 * deleting removes it from the client and then from the list, renaming updates the client and then
 * the profile's Name. The module fills Profiles and then calls ProfileLoadded, which sets
 * IsLoaded.
 */
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Linq;
using Galbetor.Module.Common.KeyboardMouse;
using ReactiveUI;

namespace Galbetor.UI.Navigation
{
    /// <summary>
    /// A device's profile list and the profile selected in it.
    /// </summary>
    public class DeviceViewModel : ReactiveObject
    {
        private IRoutableDeviceProfile _SelectedProfile;
        private bool _IsLoaded;
        public DeviceViewModel(BaseDeviceClient client)
        {
            SelectProfileCommand = ReactiveCommand.Create<IRoutableDeviceProfile>(profile =>
            {
                // Selection is set before the write, so it stays changed even if writing to the
                // device throws.
                SetCurrentProfile(profile);
                client.WriteCurrentProfileToDevice(profile);
            });
            // Deleting is enabled by the module ("CanDeleteProfile"), and never for the last profile.
            var CanDelete = client.Bus.ListenIncludeLatest<bool>("CanDeleteProfile")
                .CombineLatest(this.WhenAnyValue(x => x.Profiles.Count), (can, count) => can && count > 1);
            // CombineLatest emits only once the bus and Count have both produced a value. With two
            // profiles and the bus saying true, deleting one drops Count to 1 and disables the
            // command until another profile is added.
            DeleteProfileCommand = ReactiveCommand.Create<IRoutableDeviceProfile>(profile =>
            {
                // The client is called first, so if it throws, the command fails and the profile
                // stays in the list.
                client.DeleteProfile(profile);
                Profiles.Remove(profile);
            }, CanDelete);
            RenameProfileCommand = ReactiveCommand.Create<(IRoutableDeviceProfile, string)>(param =>
            {
                client.RenameProfile(param.Item1, param.Item2);
                // Item1 is the profile and Item2 the new name; as with deleting, the local name
                // changes only after the client call returns.
                param.Item1.Name = param.Item2;
            });
        }
        public ObservableCollection<IRoutableDeviceProfile> Profiles { get; } = new ObservableCollection<IRoutableDeviceProfile>();
        /// <summary>
        /// The setter is private; outside code changes the selection through SetCurrentProfile or
        /// SelectProfileCommand.
        /// </summary>
        public IRoutableDeviceProfile SelectedProfile { get => _SelectedProfile; private set => this.RaiseAndSetIfChanged(ref _SelectedProfile, value); }
        public bool IsLoaded { get => _IsLoaded; private set => this.RaiseAndSetIfChanged(ref _IsLoaded, value); }
        public ReactiveCommand<IRoutableDeviceProfile, Unit> SelectProfileCommand { get; }
        public ReactiveCommand<IRoutableDeviceProfile, Unit> DeleteProfileCommand { get; }
        public ReactiveCommand<(IRoutableDeviceProfile, string), Unit> RenameProfileCommand { get; }
        public IRoutableDeviceProfile GetSelectedProfile() => SelectedProfile;
        public void SetCurrentProfile(IRoutableDeviceProfile profile) => SelectedProfile = profile;
        /// <summary>
        /// The module calls this once every stored profile is in Profiles.
        /// </summary>
        public void ProfileLoadded() => IsLoaded = true;
    }
}
