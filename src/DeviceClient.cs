/*
 * Connects one mouse to the UI, a per-module LiteDB database and a daemon client. Settings that
 * the UI publishes on the message bus become "pipe-1.0" messages to the daemon. Replies come back
 * through OnMessage. InitDeviceClient must register the database before any DeviceClient is built,
 * because the constructor resolves it from Splat. OnDeviceConnected asks the device for a sync.
 * ProcessProfile compares that reply with the active profile stored in the database, pushes the
 * stored one if they differ, and fills the profile list on the UI thread. CurrentConfiguration and
 * ProfilesCollection hold the state that the profile methods share.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using LiteDB;
using Galbetor.Service;
using NLog;
using Galbetor.UI.KeyAction;
using Galbetor.UI.KeyAction.Interface;
using System.Windows.Controls;
using Galbetor.UI.Menu;
using Galbetor.UI.Macro;
using DynamicData;
using System.Windows.Media.Imaging;
using System.Reactive.Subjects;
using ReactiveUI;
using Galbetor.Database.Macro;
using System.Reactive.Disposables;
using Galbetor.UI.KeyAction.Mouse;
using System.Windows.Input;
using Galbetor.Utility;
using System.Windows.Media;
using System.Reactive;
using Newtonsoft.Json.Linq;
using Galbetor.UI.Navigation;
using Galbetor.Module.G90proX.Protocol;
using Galbetor.Module.G90proX.Protocol.Layout.Mutation;
using static ReactiveUI.ReactiveCommand;
using static Legion.Haller.Internationalization;
namespace Galbetor.Module.G90proX
{
    public class DeviceClient : Common.KeyboardMouse.BaseDeviceClient
    {
        /// <summary>
        /// Shared by every instance, so log lines from all connected devices of this model go to
        /// one logger.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Profiles for this model. ProcessProfile, CreateProfile, RenameProfile and DeleteProfile
        /// all read or write through this collection.
        /// </summary>
        private readonly ILiteCollection<ProfileRaw> ProfilesCollection;
        /// <summary>
        /// Resolved once in the constructor. RestoreToFactory uses it again to rebind a fresh
        /// Configuration.
        /// </summary>
        private readonly LiteDatabase CurrentDatabase;
        /// <summary>
        /// The single configuration record of the database. Its ActivedProfile id decides which
        /// stored profile is treated as the one on the device.
        /// </summary>
        private Configuration CurrentConfiguration;
        /// <summary>
        /// The constructor publishes whether this value is greater than 1 as "CanSetLeftButton".
        /// With the initial 0 that message is false.
        /// </summary>
        protected int LeftButton = 0;
        public static string SupportedDeviceModule() => "G90proX";
        /// <summary>
        /// Must run before the constructor: the constructor asks Splat for a LiteDatabase by
        /// contract name, and this is where that singleton is registered.
        /// </summary>
        public static void InitDeviceClient()
        {
            // The file name is built from the module name, giving "legion_user_G90proX.db".
            // RestoreToFactory deletes a sibling "_color" file built the same way.
            var DatabasePath = CommonPath.GetFilePath($@"legion_user_{SupportedDeviceModule()}.db");
            Logger.Trace($"G90proX database file at: {DatabasePath}");
            // Registered lazily, so the database file is only opened when the first DeviceClient
            // resolves it. Every client of this module then shares that one instance.
            Splat.Locator.CurrentMutable.RegisterLazySingleton(() => new LiteDatabase(DatabasePath), SupportedDeviceModule());
        }
        public override int ProfileCountLimitation => 268435455;
        /// <summary>
        /// Builds the Media submenu: six entries, each bound to the shared command together with
        /// the button being edited. Entries appear in the order listed.
        /// </summary>
        protected ObservableCollection<Control> LoadMedia(IDeviceButtonAction deviceButtonAction, ReactiveCommand<(IDeviceButtonAction, IBareButtonAction), Unit> Command)
        {
            return new ObservableCollection<Control>(){
                MenuUtility.CreateFromAction(deviceButtonAction, MouseActionTable.PlayPause, Command),
                MenuUtility.CreateFromAction(deviceButtonAction, MouseActionTable.PrevTrack, Command),
                MenuUtility.CreateFromAction(deviceButtonAction, MouseActionTable.NextTrack, Command),
                MenuUtility.CreateFromAction(deviceButtonAction, MouseActionTable.VolUp, Command),
                MenuUtility.CreateFromAction(deviceButtonAction, MouseActionTable.VolDown, Command),
                MenuUtility.CreateFromAction(deviceButtonAction, MouseActionTable.VolMute, Command),
            };
        }
        /// <summary>
        /// Builds the Mouse submenu: the three main buttons, DPI up and down, and the two side
        /// buttons. XButton2 is listed before XButton1.
        /// </summary>
        protected ObservableCollection<Control> LoadMouse(IDeviceButtonAction deviceButtonAction, ReactiveCommand<(IDeviceButtonAction, IBareButtonAction), Unit> Command)
        {
            return new ObservableCollection<Control>(){
                MenuUtility.CreateFromAction(deviceButtonAction, new MouseButtonAction(MouseButton.Left),Command),
                MenuUtility.CreateFromAction(deviceButtonAction, new MouseButtonAction(MouseButton.Right), Command),
                MenuUtility.CreateFromAction(deviceButtonAction, new MouseButtonAction(MouseButton.Middle), Command),

                MenuUtility.CreateFromAction(deviceButtonAction, new MouseButtonAction(MouseButtonAction.DPIUp), Command),
                MenuUtility.CreateFromAction(deviceButtonAction, new MouseButtonAction(MouseButtonAction.DPIDown), Command),
                MenuUtility.CreateFromAction(deviceButtonAction, new MouseButtonAction(MouseButton.XButton2), Command),
                MenuUtility.CreateFromAction(deviceButtonAction, new MouseButtonAction(MouseButton.XButton1), Command)
            };
        }
        /// <summary>
        /// Sets up the database state first, then the macro manager, and then the bus
        /// subscriptions. Each subscription is added to Disposables, so Dispose ends them all.
        /// </summary>
        public DeviceClient(PrimitiveDevice device) : base(device)
        {
            {
                // Resolves the database by Device.ModelName. This only finds the instance if that
                // name matches the contract InitDeviceClient used.
                CurrentDatabase = Splat.Locator.Current.GetService<LiteDatabase>(Device.ModelName);
                var Configurations = CurrentDatabase.GetCollection<Configuration>();
                // Only the first stored configuration is used. On a fresh database none exists, so
                // a new one is created and saved straight away by Upsert.
                CurrentConfiguration = Configurations.FindAll().FirstOrDefault();
                if (CurrentConfiguration == null)
                    CurrentConfiguration = new Configuration();
                // Binds the record to its collection so that later Upsert, Updata and Delete calls
                // on the record write to the database.
                Database.BaseModel.EnableOpeartion(Configurations, CurrentConfiguration);
                CurrentConfiguration.Upsert();
            }
            ProfilesCollection = CurrentDatabase.GetCollection<ProfileRaw>();
            CurrentMacroManager = new MacroManager(this, CurrentDatabase.GetCollection<MacroModel>(), true, true);
            NotifyKeyActionContextMenuChange();
            Bus.SendMessage(LeftButton > 1, "CanSetLeftButton");
            // One ActiveDeviceButtonAction is registered per device path. Dispose unregisters it
            // with the same key.
            Splat.Locator.CurrentMutable.RegisterLazySingleton(()=>new ActiveDeviceButtonAction(), Device.DevicePath);
            var Client = Splat.Locator.Current.GetService<IDeamonClient>();
            // The handlers below share one pattern: one bus payload becomes one Method 1 message
            // on a device-specific path, tagged with the device session, with a 1000 ms timeout
            // unless noted.
            Bus.Listen<string>("WriteLightingPacket").Subscribe((lighting) =>
            {
                var Content = new JObject(new JProperty("lighting_data", lighting));
                Client.SendMessage(new PrimitiveMessage()
                {
                    Schema = "pipe-1.0",
                    Path = "/G90proX/lighting",
                    Method = 1,
                    Session = Device.Session,
                    Content = Content
                }, 1000);
            }).DisposeWith(Disposables);
            // Context-menu commands publish "ChangeKeyAction". Here the pair is forwarded with the
            // currently selected profile attached, so the profile view can apply the change.
            Bus.Listen<(IDeviceButtonAction, IBareButtonAction)>("ChangeKeyAction").Subscribe((param) =>
            {
                Bus.SendMessage((DeviceViewModel.GetSelectedProfile(), param.Item1, param.Item2), "ProfileChangeKeyAction");
            }).DisposeWith(Disposables);
            Bus.Listen<int>("WriteDPIMaxLevelPacket").Subscribe((max_level) =>
            {
                var Content = new JObject(new JProperty("max_level", max_level));
                Client.SendMessage(new PrimitiveMessage()
                {
                    Schema = "pipe-1.0",
                    Path = "/G90proX/set_dpi_max_level",
                    Method = 1,
                    Session = Device.Session,
                    Content = Content
                }, 1000);
            }).DisposeWith(Disposables);
            Bus.Listen<int>("WriteDPIActiveIndexPacket").Subscribe((active) =>
            {                
                var Content = new JObject(new JProperty("active_level", active));
                Client.SendMessage(new PrimitiveMessage()
                {
                    Schema = "pipe-1.0",
                    Path = "/G90proX/set_dpi_active_index",
                    Method = 1,
                    Session = Device.Session,
                    Content = Content
                },1000);
            }).DisposeWith(Disposables);
            // The tuple is (index, x, y): the DPI slot to change and its horizontal and vertical
            // values.
            Bus.Listen<(int, int, int)>("WritePerformanceValuePacket").Subscribe((DPI) =>
            {                
                var Content = new JObject(new[] {
                    new JProperty("index",DPI.Item1),
                    new JProperty("x", DPI.Item2),
                    new JProperty("y", DPI.Item3)
                });
                Client.SendMessage(new PrimitiveMessage()
                {
                    Schema = "pipe-1.0",
                    Path = "/G90proX/set_dpi_value",
                    Method = 1,
                    Session = Device.Session,
                    Content = Content
                }, 1000);
            }).DisposeWith(Disposables);
            Bus.Listen<int>("WriteReportRatePacket").Subscribe((report_rate) =>
            {                
                var Content = new JObject(new JProperty("report_rate", report_rate));
                Client.SendMessage(new PrimitiveMessage()
                {
                    Schema = "pipe-1.0",
                    Path = "/G90proX/set_report_rate",
                    Method = 1,
                    Session = Device.Session,
                    Content = Content
                }, 1000);
            }).DisposeWith(Disposables);
            // The tuple is (key data string, key index); note that the JSON properties are written
            // in the opposite order. Longer payloads get more time: an 80-character key_data gets
            // 2000 ms, while a 64-character one keeps 1000 ms.
            Bus.Listen<(string,int)>("WriteActionPacket").Subscribe((act) =>
            {
                var Content = new JObject(new [] {
                    new JProperty("key_index", act.Item2),
                    new JProperty("key_data", act.Item1)
                });
                int Timeout = 1000;
                if (act.Item1.Length > 64)
                {
                    Timeout = 2000;
                }
                Client.SendMessage(new PrimitiveMessage()
                {
                    Schema = "pipe-1.0",
                    Path = "/G90proX/set_keyaction",
                    Method = 1,
                    Session = Device.Session,
                    Content = Content
                }, Timeout);
            }).DisposeWith(Disposables);
            Bus.SendMessage(true, "CanDeleteProfile");
        }
        /// <summary>
        /// Handles the reply to the "/G90proX/sync" request. Any exception thrown here is swallowed
        /// by OnMessage, so a malformed reply leaves the UI profile list unfilled.
        /// </summary>
        protected void ProcessProfile(PrimitiveMessage response)
        {
            var JsonResponse = (JObject)response.Content;
            var ProfileJson = JsonResponse["profiles"];
            // A reply without "profiles" is read as the device having gone away, so it is reported
            // through "OnDeviceRemove" and nothing else is done.
            if (ProfileJson == null)
            {
                Logger.Debug($"Device remove: {Device.ModelName} at {Device.DevicePath}");
                ReactiveUI.MessageBus.Current.SendMessage(Device.Session, "OnDeviceRemove");
                return;
            }
            // The decoded block must be at least 8 bytes long, or the array allocation below
            // throws. The copy drops bytes 3–6 and the last four bytes; for example, a 20-byte
            // block gives 12 bytes, taken from indexes 0–2 and 7–15.
            byte[] FullData = Convert.FromBase64String(ProfileJson.ToString());
            byte[] DataProfile = new byte[FullData.Length - 8];
            int index = 0;
            for(int i=0;i< FullData.Length - 4;++i)
            {
                if (i == 3|| i == 4 || i == 5 || i == 6)
                    continue;
                DataProfile[index] = FullData[i];
                index++;
            }
            // Macros are optional. Each entry is its own base64 string, decoded into one byte
            // array and kept in order.
            var MacroData = JsonResponse["macros"];
            var MacroList = new List<byte[]>();
            if (MacroData != null)
            {
                var MacrosEntries = JsonResponse["macros"].ToObject<List<string>>();
                foreach (var entry in MacrosEntries)
                {
                    MacroList.Add(Convert.FromBase64String(entry));
                }
            }
            SyncPacket Packet = new SyncPacket(Device, DataProfile, MacroList);
            ProfileRaw CurrentProfile = null;
            {
                // If the active id is missing or points to a deleted record, a default profile is
                // inserted and made active, so the comparison below always has a stored profile to
                // use.
                if (CurrentConfiguration.ActivedProfile != null)
                {
                    CurrentProfile = ProfilesCollection.FindById(CurrentConfiguration.ActivedProfile);
                }
                if (CurrentProfile == null)
                {
                    Logger.Error($"G90proX database is broken");
                    CurrentProfile = new ProfileRaw()
                    {
                        ProfileName = $"{FindString("Legion.Profile")} 1",
                        ProfileRawPacket = DefaultProfile.Raw
                    };
                    ProfilesCollection.Insert(CurrentProfile);
                    CurrentConfiguration.ActivedProfile = CurrentProfile.Id;
                    CurrentConfiguration.Updata();
                }
                // The database wins: when the stored active profile differs from what the device
                // reports, the stored packet and its macros are sent to the device. The device's
                // version is not saved.
                if (!CurrentProfile.CompareWith(Packet.Profiles[0].ProfileRawPacket, Packet.Profiles[0].ProfileMacroData))
                {
                    var Client = Splat.Locator.Current.GetService<IDeamonClient>();
                    string encoded = System.Convert.ToBase64String(CurrentProfile.ProfileRawPacket);
                    var Content = new JObject(new JProperty("profile_packet", encoded), new JProperty("profile_macro", CurrentProfile.ProfileMacroData));
                    Client.SendMessage(new PrimitiveMessage()
                    {
                        Schema = "pipe-1.0",
                        Path = "/G90proX/send_profile",
                        Session = Device.Session,
                        Content = Content
                    }, 1000);
                }
                IRoutableDeviceProfile CurrentDeviceProfile = null;
                // Every stored profile becomes a list item, and the one whose id matches
                // ActivedProfile becomes the current profile. The Add calls are queued on the UI
                // scheduler because this code runs off the daemon reply.
                var profiles = ProfilesCollection.FindAll();
                foreach (var profile in profiles)
                {
                    Database.BaseModel.EnableOpeartion(ProfilesCollection, profile);
                    var ProfileItem = new DeviceProfileItemViewModel(this,
                          new ProfileViewModel(profile, this, Device), profile.ProfileName,
                          DeviceViewModel.SelectProfileCommand, DeviceViewModel.DeleteProfileCommand, DeviceViewModel.RenameProfileCommand);
                    if (profile.Id == CurrentConfiguration.ActivedProfile)
                        CurrentDeviceProfile = ProfileItem;
                    RxApp.MainThreadScheduler.Schedule(() => DeviceViewModel.Profiles.Add(ProfileItem));
                }
                // Queued after all the Add calls, so the current profile is set only once its item
                // is in the list. If no item matched, null is passed.
                RxApp.MainThreadScheduler.Schedule(() =>
                {
                    DeviceViewModel.SetCurrentProfile(CurrentDeviceProfile);
                    DeviceViewModel.ProfileLoadded();
                });
            }
        }
        /// <summary>
        /// Dispatches daemon replies by path; unknown paths are ignored. Each branch swallows its
        /// own exceptions, so a bad or partial reply drops only that message.
        /// </summary>
        protected override void OnMessage(PrimitiveMessage response)
        {
            switch (response.Path)
            {
                case "/G90proX/sync":
                    {
                        try
                        {
                            ProcessProfile(response);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    break;
                case "/G90proX/current_profile":
                    {
                        try
                        {
                            var Content = response.Content;

                            // A missing field or a non-integer value throws here, so the message
                            // below is not sent.
                            var ProfileID = Content["profile_id"].ToObject<int>();
                            var Index = Content["index"].ToObject<int>();

                            var X = Content["x"].ToObject<int>();
                            var Y = Content["y"].ToObject<int>();
                            Bus.SendMessage((DeviceViewModel.GetSelectedProfile(), Index, X, Y), "OnCurrentProfileIndexChanged");

                        }
                        catch (Exception)
                        {
                        }
                    }
                    break;
                // Handled the same way as "/G90proX/current_profile" and published under the same
                // bus message, so listeners cannot tell the two sources apart.
                case "/G90proX/DPIchanged":
                    {
                        try
                        {
                            var Content = response.Content;

                            var ProfileID = Content["profile_id"].ToObject<int>();
                            var Index = Content["index"].ToObject<int>();

                            var X = Content["x"].ToObject<int>();
                            var Y = Content["y"].ToObject<int>();
                            Bus.SendMessage((DeviceViewModel.GetSelectedProfile(), Index, X, Y), "OnCurrentProfileIndexChanged");

                        }
                        catch (Exception)
                        {

                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Starts the sync exchange. The reply comes back through OnMessage on the "/G90proX/sync"
        /// path and is handled by ProcessProfile.
        /// </summary>
        public override void OnDeviceConnected()
        {
            Splat.Locator.Current.GetService<IDeamonClient>().SendMessageWithoutStatus(new PrimitiveMessage()
            {
                Schema = "pipe-1.0",
                Path = "/G90proX/sync",
                Method = 0,
                Session = Device.Session
            });
        }
        /// <summary>
        /// Disposing Disposables ends every bus subscription made in the constructor, so no later
        /// bus message reaches the daemon for this device.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            Disposables.Dispose();
            Splat.Locator.CurrentMutable.UnregisterAll<ActiveDeviceButtonAction>(Device.DevicePath);
        }
        /// <summary>
        /// Local data is wiped before the device is told to reset. With every profile deleted, the
        /// next sync takes the missing-profile branch of ProcessProfile and recreates a default
        /// profile.
        /// </summary>
        public override void RestoreToFactory()
        {
            //Database
            ProfilesCollection.DeleteMany(_ => true);
            CurrentConfiguration.Delete();
            CurrentConfiguration = new Configuration();
            // The new configuration must be bound and saved, or later ActivedProfile updates would
            // not reach the database.
            Database.BaseModel.EnableOpeartion(CurrentDatabase.GetCollection<Configuration>(), CurrentConfiguration);
            CurrentConfiguration.Upsert();
            CurrentMacroManager.Restory();
            // File.Delete does not throw when the file is absent, so this step is harmless on a
            // device that never saved colors.
            System.IO.File.Delete(CommonPath.GetFilePath($@"legion_user_{SupportedDeviceModule()}_color.db"));
            //Restore
            var Client = Splat.Locator.Current.GetService<IDeamonClient>();
            var JsonObject = new JObject();
            Client.SendMessage(new PrimitiveMessage
            {
                Schema = "pipe-1.0",
                Path = "/G90proX/restore_factory",
                Method = 1,
                Session = Device.Session,
                Content = JsonObject
            }, 1000);
        }
        public override ImageSource GetDeviceIcon() => new BitmapImage(new Uri("\\Module\\G90proX\\Media\\DeviceIcon.png", UriKind.Relative));
        /// <summary>
        /// Every entry ends in a "ChangeKeyAction" bus message, which the constructor forwards with
        /// the selected profile. The menu order is Macro, Mouse, Media, the disable entry, and
        /// restore-default.
        /// </summary>
        public override ObservableCollection<Control> GenerateKeyActionContextMenu(IDeviceButtonAction deviceButtonAction)
        {
            var Command = Create<(IDeviceButtonAction, IBareButtonAction), Unit>((param) =>
            {
                Bus.SendMessage(param, "ChangeKeyAction");
                return Unit.Default;
            });
            var ResetCommand = Create<IDeviceButtonAction, Unit>(param =>
            {
                Bus.SendMessage((param, param.DefaultAction), "ChangeKeyAction");
                return Unit.Default;
            });
            var DisableCommand = Create<IDeviceButtonAction, Unit>(param =>
            {
                Bus.SendMessage((param, (IBareButtonAction)new MouseButtonAction(MouseButtonAction.Disable1)), "ChangeKeyAction");
                return Unit.Default;
            });
            Control DisableControl = MenuUtility.Create(FindString("Legion.Action.Disable"), deviceButtonAction, DisableCommand);
            // If the button's default action is itself one of the two disable codes, the Disable
            // entry instead sends that default code back, keeping the label but assigning the
            // default disable action.
            if(deviceButtonAction.DefaultAction is MouseButtonAction action)
            {
                if(action.Scancode == MouseButtonAction.Disable1  || action.Scancode == MouseButtonAction.Disable2)
                {
                    var EnableCommand = Create<IDeviceButtonAction, Unit>(param =>
                    {
                        Bus.SendMessage((param, (IBareButtonAction)new MouseButtonAction(action.Scancode)), "ChangeKeyAction");
                        return Unit.Default;
                    });
                    DisableControl = MenuUtility.Create(FindString("Legion.Action.Disable"), deviceButtonAction, EnableCommand);
                }
            }
            return new ObservableCollection<Control>() {
                MenuUtility.CreateSubmenu(FindString("Legion.Macro"), CurrentMacroManager.GenerateContextMenuItems(deviceButtonAction, Command)),
                MenuUtility.CreateSubmenu(FindString("Legion.Mouse"), LoadMouse(deviceButtonAction, Command)),
                MenuUtility.CreateSubmenu(FindString("Legion.Media"), LoadMedia(deviceButtonAction, Command)),
                DisableControl,
                MenuUtility.Create(FindString("Legion.RestoreToDefault"), deviceButtonAction, ResetCommand),
            };
        }
        /// <summary>
        /// Renames and saves only when the profile's detail is a ProfileViewModel. Any other detail
        /// type is left unchanged.
        /// </summary>
        public override void RenameProfile(IRoutableDeviceProfile current, string name)
        {
            if (current.Detail is ProfileViewModel modelView)
            {
                modelView.ProfileRaw.ProfileName = name;
                modelView.ProfileRaw.Updata();
            }
        }
        /// <summary>
        /// The new profile starts from the default packet with an empty macro list and is saved
        /// immediately. It is not written to the device or made active here.
        /// </summary>
        public override IRoutableDeviceProfile CreateProfile(string name)
        {
            var profile = new ProfileRaw
            {
                ProfileName = name,
                ProfileRawPacket = DefaultProfile.Raw,
                ProfileMacroData = new List<byte[]>()
            };
            Database.BaseModel.EnableOpeartion(ProfilesCollection, profile);
            profile.Upsert();
            return new DeviceProfileItemViewModel( 
                this, 
                new ProfileViewModel(profile, this, Device), 
                name, 
                DeviceViewModel.SelectProfileCommand, DeviceViewModel.DeleteProfileCommand, DeviceViewModel.RenameProfileCommand);
        }
        /// <summary>
        /// Makes the profile active in the database before sending it, so the next sync compares
        /// against this profile. The timeout grows with the macro count: three macros give 1500 + 3
        /// × 1500 = 6000 ms.
        /// </summary>
        public override void WriteCurrentProfileToDevice(IRoutableDeviceProfile profile)
        {
            if (profile.Detail is ProfileViewModel modelView)
            {
                var Client = Splat.Locator.Current.GetService<IDeamonClient>();
                CurrentConfiguration.ActivedProfile = modelView.ProfileRaw.Id;
                CurrentConfiguration.Upsert();
                string encoded = System.Convert.ToBase64String(modelView.ProfileRaw.ProfileRawPacket);
                var Content = new JObject(new JProperty("profile_packet", encoded), new JProperty("profile_macro", modelView.ProfileRaw.ProfileMacroData));
                int Timeout = 1500;
                if (modelView.ProfileRaw.ProfileMacroData != null)
                {
                    Timeout += modelView.ProfileRaw.ProfileMacroData.Count * 1500;
                }
                Client.SendMessage(new PrimitiveMessage()
                {
                    Schema = "pipe-1.0",
                    Path = "/G90proX/send_profile",
                    Session = Device.Session,
                    Content = Content
                }, Timeout);
            }
        }
        /// <summary>
        /// Only a ProfileViewModel detail deletes a database record. The selection check compares
        /// references, and the deleted item is excluded when choosing the replacement.
        /// </summary>
        public override void DeleteProfile(IRoutableDeviceProfile profile)
        {
            if (profile.Detail is ProfileViewModel modelView)
            {
                modelView.ProfileRaw.Delete();
            }
            // Deleting the selected profile moves the selection to the first remaining profile and
            // writes it to the device, if one remains.
            if (profile == DeviceViewModel.GetSelectedProfile())
            {
                var next = DeviceViewModel.Profiles.Where(x => x != profile).FirstOrDefault();
                DeviceViewModel.SetCurrentProfile(next);
                if (next != null)
                    WriteCurrentProfileToDevice(next);
            }
        }
    }
}
