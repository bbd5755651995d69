using System;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using Galbetor.Service;
using Galbetor.UI.KeyAction.Interface;
using Galbetor.UI.Macro;
using Galbetor.UI.Navigation;
using ReactiveUI;

namespace Galbetor.Module.Common.KeyboardMouse
{
    /// <summary>
    /// What the keyboard and mouse modules' clients share: the device, a message bus of the
    /// client's own, the profile list, and the daemon's messages for the device's session, handed
    /// to OnMessage on the main thread.
    /// </summary>
    public abstract class BaseDeviceClient : IDisposable
    {
        private readonly IDisposable DeamonMessages;
        protected BaseDeviceClient(PrimitiveDevice device)
        {
            Device = device;
            DeviceViewModel = new DeviceViewModel(this);
            DeamonMessages = Splat.Locator.Current.GetService<IDeamonClient>().Messages
                .Where(message => message.Session == Device.Session)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(OnMessage);
        }
        public PrimitiveDevice Device { get; }
        public MessageBus Bus { get; } = new MessageBus();
        public CompositeDisposable Disposables { get; } = new CompositeDisposable();
        public DeviceViewModel DeviceViewModel { get; }
        public MacroManager CurrentMacroManager { get; protected set; }
        public abstract int ProfileCountLimitation { get; }
        protected abstract void OnMessage(PrimitiveMessage response);
        public abstract void OnDeviceConnected();
        public abstract void RestoreToFactory();
        public abstract ImageSource GetDeviceIcon();
        public abstract ObservableCollection<Control> GenerateKeyActionContextMenu(IDeviceButtonAction deviceButtonAction);
        public abstract void RenameProfile(IRoutableDeviceProfile current, string name);
        public abstract IRoutableDeviceProfile CreateProfile(string name);
        public abstract void WriteCurrentProfileToDevice(IRoutableDeviceProfile profile);
        public abstract void DeleteProfile(IRoutableDeviceProfile profile);
        /// <summary>
        /// Layout views build their buttons' menus again on this message.
        /// </summary>
        public void NotifyKeyActionContextMenuChange() => Bus.SendMessage(Unit.Default, "KeyActionContextMenuChange");
        public virtual void Dispose() => DeamonMessages.Dispose();
    }
}
