// Stand-in for the daemon and the G90proX behind it, which can't be had here. It keeps one
// device in memory, its profile packet and macros (factory default at start), applies each
// request to them through the module's packet layout, answers a sync with them in the wire form,
// and reports "/G90proX/DPIchanged" after the active DPI level changes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using Galbetor.Module.G90proX.Protocol;
using Galbetor.Module.G90proX.Protocol.Layout.Mutation;
using Newtonsoft.Json.Linq;

namespace Galbetor.Service
{
    public class DeamonStandIn : IDeamonClient
    {
        private readonly Subject<PrimitiveMessage> Replies = new Subject<PrimitiveMessage>();
        private byte[] Packet = DefaultProfile.Raw;
        private List<byte[]> Macros = new List<byte[]>();
        public IObservable<PrimitiveMessage> Messages => Replies;
        public bool SendMessage(PrimitiveMessage message, int timeout)
        {
            SendMessageWithoutStatus(message);
            return true;
        }
        public void SendMessageWithoutStatus(PrimitiveMessage message)
        {
            var Content = message.Content;
            var Profile = new ProfilePacket(Packet);
            switch (message.Path)
            {
                case "/G90proX/sync":
                    // On the wire the packet has 4 more bytes after byte 2 and 4 at the end.
                    var Wire = Packet.Take(3).Concat(new byte[4]).Concat(Packet.Skip(3)).Concat(new byte[4]).ToArray();
                    Reply(message, "/G90proX/sync", new JObject(
                        new JProperty("profiles", Convert.ToBase64String(Wire)),
                        new JProperty("macros", new JArray(Macros.Select(Convert.ToBase64String)))));
                    break;
                case "/G90proX/send_profile":
                    Packet = Convert.FromBase64String((string)Content["profile_packet"]);
                    Macros = Content["profile_macro"].ToObject<List<byte[]>>() ?? new List<byte[]>();
                    break;
                case "/G90proX/restore_factory":
                    Packet = DefaultProfile.Raw;
                    Macros.Clear();
                    break;
                case "/G90proX/set_report_rate":
                    Profile.ReportRate = (int)Content["report_rate"];
                    break;
                case "/G90proX/set_dpi_max_level":
                    Profile.DPILevel = (int)Content["max_level"];
                    break;
                case "/G90proX/set_dpi_value":
                    Profile.SetDPI((int)Content["index"], (int)Content["x"], (int)Content["y"]);
                    break;
                case "/G90proX/set_dpi_active_index":
                    Profile.DPIActiveIndex = (int)Content["active_level"];
                    var (X, Y) = Profile.GetDPI(Profile.DPIActiveIndex);
                    Reply(message, "/G90proX/DPIchanged", new JObject(
                        new JProperty("profile_id", 0), new JProperty("index", Profile.DPIActiveIndex), new JProperty("x", X), new JProperty("y", Y)));
                    break;
                case "/G90proX/lighting":
                    Profile.SetLightingData((string)Content["lighting_data"]);
                    break;
                case "/G90proX/set_keyaction":
                    var Index = (int)Content["key_index"];
                    var KeyData = ProfilePacket.FromHex((string)Content["key_data"]);
                    Profile.SetButton(Index, KeyData);
                    Macros.RemoveAll(macro => macro[0] == Index);
                    if (KeyData[0] == ProfilePacket.KindMacro)
                        Macros.Add(new[] { (byte)Index }.Concat(KeyData.Skip(4)).ToArray());
                    break;
            }
        }
        private void Reply(PrimitiveMessage request, string path, JObject content)
        {
            Replies.OnNext(new PrimitiveMessage() { Schema = request.Schema, Path = path, Session = request.Session, Content = content });
        }
    }
}
