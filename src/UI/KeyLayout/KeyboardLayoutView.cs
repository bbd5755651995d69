using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Galbetor.Module.Common.KeyboardMouse;
using Galbetor.UI.KeyAction;
using ReactiveUI;

namespace Galbetor.UI.KeyLayout
{
    /// <summary>
    /// The device's buttons with the action each has now.
    /// </summary>
    public class KeyboardLayoutViewModel
    {
        public KeyboardLayoutViewModel(BaseDeviceClient client, List<DeviceButtonAction> buttons)
        {
            Client = client;
            Buttons = buttons;
        }
        public BaseDeviceClient Client { get; }
        public List<DeviceButtonAction> Buttons { get; }
    }
    /// <summary>
    /// One key a button: a click opens the client's key action menu for it, and the key under the
    /// pointer is the device's ActiveDeviceButtonAction. The left button (the first) is enabled
    /// only while the module sends "CanSetLeftButton" true.
    /// </summary>
    public class KeyboardLayoutView : ReactiveUserControl<KeyboardLayoutViewModel>
    {
        private readonly SerialDisposable Subscriptions = new SerialDisposable();
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == ViewModelProperty && ViewModel != null)
                Build(ViewModel);
        }
        private void Build(KeyboardLayoutViewModel model)
        {
            var Active = Splat.Locator.Current.GetService<ActiveDeviceButtonAction>(model.Client.Device.DevicePath);
            var Keys = model.Buttons.Select(button =>
            {
                var Key = new Button() { ContextMenu = new ContextMenu() };
                Key.SetBinding(ContentProperty, new Binding("Action.Name") { Source = button });
                Key.Click += (s, e) => Key.ContextMenu.IsOpen = true;
                Key.MouseEnter += (s, e) => Active.Current = button;
                Key.MouseLeave += (s, e) => Active.Current = null;
                return Key;
            }).ToList();
            Subscriptions.Disposable = new CompositeDisposable(
                model.Client.Bus.ListenIncludeLatest<bool>("CanSetLeftButton").Subscribe(can => Keys[0].IsEnabled = can),
                model.Client.Bus.ListenIncludeLatest<Unit>("KeyActionContextMenuChange").Subscribe(_ =>
                {
                    for (int i = 0; i < Keys.Count; i++)
                        Keys[i].ContextMenu.ItemsSource = model.Client.GenerateKeyActionContextMenu(model.Buttons[i]);
                }));
            var Panel = new StackPanel();
            Keys.ForEach(key => Panel.Children.Add(key));
            Content = Panel;
        }
    }
}
