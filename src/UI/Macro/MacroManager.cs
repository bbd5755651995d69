using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Windows.Controls;
using Galbetor.Database.Macro;
using Galbetor.Module.Common.KeyboardMouse;
using Galbetor.UI.KeyAction.Interface;
using Galbetor.UI.Menu;
using LiteDB;
using ReactiveUI;

namespace Galbetor.UI.Macro
{
    /// <summary>
    /// A stored macro set on a button: its name and its bytes.
    /// </summary>
    public class MacroAction : IBareButtonAction
    {
        public MacroAction(string name, byte[] data)
        {
            Name = name;
            Data = data;
        }
        public string Name { get; }
        public byte[] Data { get; }
    }
    /// <summary>
    /// The macros stored in a module's database, offered in the key action menu when listMacros
    /// is set and deleted on a factory restore when deleteOnRestore is set.
    /// </summary>
    public class MacroManager
    {
        private readonly ILiteCollection<MacroModel> Macros;
        private readonly bool ListMacros, DeleteOnRestore;
        public MacroManager(BaseDeviceClient client, ILiteCollection<MacroModel> macros, bool listMacros, bool deleteOnRestore)
        {
            Macros = macros;
            ListMacros = listMacros;
            DeleteOnRestore = deleteOnRestore;
        }
        public ObservableCollection<Control> GenerateContextMenuItems(IDeviceButtonAction deviceButtonAction, ReactiveCommand<(IDeviceButtonAction, IBareButtonAction), Unit> command)
        {
            var Items = ListMacros ? Macros.FindAll() : Enumerable.Empty<MacroModel>();
            return new ObservableCollection<Control>(Items.Select(macro => MenuUtility.CreateFromAction(deviceButtonAction, new MacroAction(macro.Name, macro.Data), command)));
        }
        public void Restory()
        {
            if (DeleteOnRestore)
                Macros.DeleteAll();
        }
    }
}
