/*
 * A macro stored through BaseModel: a name and its raw bytes.
 */
namespace Galbetor.Database.Macro
{
    public class MacroModel : BaseModel
    {
        public string Name { get; set; }
        public byte[] Data { get; set; }
    }
}
