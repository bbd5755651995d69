/*
 * Button state for the layout view: each DeviceButtonAction pairs a packet position with its
 * factory and current action and raises change notices on Action.
 */
using Galbetor.UI.KeyAction.Interface;
using ReactiveUI;

namespace Galbetor.UI.KeyAction
{
    public class DeviceButtonAction : ReactiveObject, IDeviceButtonAction
    {
        private IBareButtonAction _Action;
        public DeviceButtonAction(int index, IBareButtonAction defaultAction, IBareButtonAction action)
        {
            Index = index;
            DefaultAction = defaultAction;
            // The field is set directly, so building the object raises no change notice.
            _Action = action;
        }
        public int Index { get; }
        public IBareButtonAction DefaultAction { get; }
        /// <summary>
        /// Setting the same action reference again raises nothing.
        /// </summary>
        public IBareButtonAction Action { get => _Action; set => this.RaiseAndSetIfChanged(ref _Action, value); }
    }
    /// <summary>
    /// The button under the pointer in the layout view, or null; one per device path.
    /// </summary>
    public class ActiveDeviceButtonAction : ReactiveObject
    {
        private IDeviceButtonAction _Current;
        public IDeviceButtonAction Current { get => _Current; set => this.RaiseAndSetIfChanged(ref _Current, value); }
    }
}
