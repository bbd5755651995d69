using System;
using Newtonsoft.Json.Linq;

namespace Galbetor.Service
{
    /// <summary>
    /// The daemon that owns the devices. Requests and replies are "pipe-1.0" messages; replies and
    /// device reports arrive on Messages, tagged with the device's Session.
    /// </summary>
    public interface IDeamonClient
    {
        IObservable<PrimitiveMessage> Messages { get; }
        bool SendMessage(PrimitiveMessage message, int timeout);
        void SendMessageWithoutStatus(PrimitiveMessage message);
    }
    public class PrimitiveMessage
    {
        public string Schema { get; set; }
        public string Path { get; set; }
        public int Method { get; set; }
        public string Session { get; set; }
        public JToken Content { get; set; }
    }
    public class PrimitiveDevice
    {
        public string ModelName { get; set; }
        public string DevicePath { get; set; }
        public string Session { get; set; }
    }
}
