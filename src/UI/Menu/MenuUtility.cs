using System.Collections.ObjectModel;
using System.Reactive;
using System.Windows.Controls;
using Galbetor.UI.KeyAction.Interface;
using ReactiveUI;

namespace Galbetor.UI.Menu
{
    public static class MenuUtility
    {
        /// <summary>
        /// An item named after the action; its command gets the button and the action.
        /// </summary>
        public static Control CreateFromAction(IDeviceButtonAction deviceButtonAction, IBareButtonAction action, ReactiveCommand<(IDeviceButtonAction, IBareButtonAction), Unit> command)
        {
            return new MenuItem() { Header = action.Name, Command = command, CommandParameter = (deviceButtonAction, action) };
        }
        /// <summary>
        /// An item whose command gets the button.
        /// </summary>
        public static Control Create(string header, IDeviceButtonAction deviceButtonAction, ReactiveCommand<IDeviceButtonAction, Unit> command)
        {
            return new MenuItem() { Header = header, Command = command, CommandParameter = deviceButtonAction };
        }
        public static Control CreateSubmenu(string header, ObservableCollection<Control> items)
        {
            return new MenuItem() { Header = header, ItemsSource = items };
        }
    }
}
