/*
 * One entry of a device's profile list: it holds the module's detail object and a name that raises
 * change notifications, and carries the select, delete and rename commands passed in by its
 * creator. Those commands take a profile as their parameter, so the same device-level command
 * objects can serve every entry.
 */
using System.Reactive;
using Galbetor.Module.Common.KeyboardMouse;
using ReactiveUI;

namespace Galbetor.UI.Navigation
{
    /// <summary>
    /// A profile in a device's profile list; Detail is the module's view model of it.
    /// </summary>
    public interface IRoutableDeviceProfile
    {
        object Detail { get; }
        string Name { get; set; }
    }
    public class DeviceProfileItemViewModel : ReactiveObject, IRoutableDeviceProfile
    {
        private string _Name;
        public DeviceProfileItemViewModel(BaseDeviceClient client, object detail, string name,
            ReactiveCommand<IRoutableDeviceProfile, Unit> selectCommand,
            ReactiveCommand<IRoutableDeviceProfile, Unit> deleteCommand,
            ReactiveCommand<(IRoutableDeviceProfile, string), Unit> renameCommand)
        {
            Detail = detail;
            _Name = name;
            SelectCommand = selectCommand;
            DeleteCommand = deleteCommand;
            RenameCommand = renameCommand;
        }
        public object Detail { get; }
        /// <summary>
        /// RaiseAndSetIfChanged notifies only when the name really differs; DeviceViewModel's
        /// rename command sets this after the client has renamed the profile.
        /// </summary>
        public string Name { get => _Name; set => this.RaiseAndSetIfChanged(ref _Name, value); }
        public ReactiveCommand<IRoutableDeviceProfile, Unit> SelectCommand { get; }
        public ReactiveCommand<IRoutableDeviceProfile, Unit> DeleteCommand { get; }
        public ReactiveCommand<(IRoutableDeviceProfile, string), Unit> RenameCommand { get; }
    }
}
