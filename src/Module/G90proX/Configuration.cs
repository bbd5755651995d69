using LiteDB;

namespace Galbetor.Module.G90proX
{
    public class Configuration : Database.BaseModel
    {
        /// <summary>
        /// The Id of the stored profile that is on the device.
        /// </summary>
        public ObjectId ActivedProfile { get; set; }
    }
}
