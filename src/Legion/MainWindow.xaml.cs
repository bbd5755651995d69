/*
 * Shows one device client at a time. Connect builds a client from the factory given at
 * construction, binds the device's profile list and selected profile to the window, and then lets
 * the client start. Disconnect undoes this and disposes the client. Connect must have run before
 * the profile buttons are used, because their handlers read Client. An "OnDeviceRemove" message
 * for the client's session disconnects the window, and Restore rebuilds the client after a factory
 * reset.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using Galbetor.Module.Common.KeyboardMouse;
using Galbetor.UI.Navigation;
using ReactiveUI;
using static Legion.Haller.Internationalization;

namespace Legion.Haller
{
    /// <summary>
    /// The device icon, its profile list, and the selected profile's view.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Raised when the window is activated, as on coming back from the firmware updater.
        /// </summary>
        public static event Action Fw_Msg;
        private readonly Func<BaseDeviceClient> CreateClient;
        /// <summary>
        /// Assigning a new value disposes the previous one, so reconnecting leaves no old
        /// subscriptions running.
        /// </summary>
        private readonly SerialDisposable Connection = new SerialDisposable();
        private BaseDeviceClient Client;
        public MainWindow(Func<BaseDeviceClient> createClient)
        {
            InitializeComponent();
            CreateClient = createClient;
            ButtonNew.Content = FindString("Legion.Profile.New");
            ButtonRename.Content = FindString("Legion.Profile.Rename");
            ButtonRestore.Content = FindString("Legion.RestoreToFactory");
            Activated += (s, e) => Fw_Msg?.Invoke();
            // Only a removal of the session held by this window's client disconnects it.
            MessageBus.Current.Listen<string>("OnDeviceRemove").Where(session => session == Client?.Device.Session).Subscribe(_ => Disconnect());
        }
        public void Connect()
        {
            Client = CreateClient();
            var Device = Client.DeviceViewModel;
            DeviceIcon.Source = Client.GetDeviceIcon();
            ProfileList.ItemsSource = Device.Profiles;
            // WhenAnyValue reports the current values at once, so the list state and selection are
            // shown as soon as these subscriptions are set, before OnDeviceConnected runs.
            Connection.Disposable = new CompositeDisposable(
                Device.WhenAnyValue(x => x.IsLoaded).Subscribe(loaded => ProfileActions.IsEnabled = loaded),
                Device.WhenAnyValue(x => x.SelectedProfile).Subscribe(profile =>
                {
                    ProfileList.SelectedItem = profile;
                    ProfileHost.Content = profile == null ? null : View(profile.Detail);
                }));
            Client.OnDeviceConnected();
        }
        private void Disconnect()
        {
            // The bindings go first, so selection changes stop reaching the controls while they
            // are cleared.
            Connection.Disposable = null;
            ProfileActions.IsEnabled = false;
            ProfileList.ItemsSource = null;
            ProfileHost.Content = null;
            Client.Dispose();
            Client = null;
        }
        private static IViewFor View(object detail)
        {
            var View = ViewLocator.Current.ResolveView(detail);
            View.ViewModel = detail;
            return View;
        }
        private void ProfileList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ProfileList.SelectedItem is DeviceProfileItemViewModel item && item != Client.DeviceViewModel.GetSelectedProfile())
                item.SelectCommand.Execute(item).Subscribe();
        }
        private void New_Click(object sender, RoutedEventArgs e)
        {
            var Profiles = Client.DeviceViewModel.Profiles;
            // At ProfileCountLimitation the click does nothing. For example, with 2 profiles and a
            // limit of 5, the new profile is named with the table's "Legion.Profile" text and 3.
            if (Profiles.Count < Client.ProfileCountLimitation)
                Profiles.Add(Client.CreateProfile($"{FindString("Legion.Profile")} {Profiles.Count + 1}"));
        }
        private void Rename_Click(object sender, RoutedEventArgs e)
        {
            // A blank name is ignored, and the name is trimmed before the rename.
            if (ProfileList.SelectedItem is DeviceProfileItemViewModel item && ProfileName.Text.Trim() != "")
                item.RenameCommand.Execute((item, ProfileName.Text.Trim())).Subscribe();
        }
        private void Restore_Click(object sender, RoutedEventArgs e)
        {
            // After the reset the client is built again from the factory, so the window reloads
            // the device's profiles from the start.
            Client.RestoreToFactory();
            Disconnect();
            Connect();
        }
    }
}
