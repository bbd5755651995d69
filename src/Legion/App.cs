using System;
using System.Windows;
using Galbetor.Module.G90proX;
using Galbetor.Service;
using ReactiveUI;
using Splat;

namespace Legion.Haller
{
    /// <summary>
    /// The start: ReactiveUI's WPF parts, the daemon, the G90proX module and its device, then the
    /// main window, which connects the device.
    /// </summary>
    public class App : Application
    {
        [STAThread]
        public static void Main() => new App().Run();
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            new ReactiveUI.Wpf.Registrations().Register((factory, type) => Locator.CurrentMutable.RegisterConstant(factory(), type));
            Locator.CurrentMutable.RegisterConstant<IDeamonClient>(new DeamonStandIn());
            Locator.CurrentMutable.Register(() => new ProfileView(), typeof(IViewFor<ProfileViewModel>));
            DeviceClient.InitDeviceClient();
            var Device = new PrimitiveDevice() { ModelName = DeviceClient.SupportedDeviceModule(), DevicePath = "stand-in/G90proX", Session = "G90proX-1" };
            var Window = new MainWindow(() => new DeviceClient(Device));
            Window.Show();
            Window.Connect();
        }
    }
}
