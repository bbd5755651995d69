using System.IO;
using Newtonsoft.Json.Linq;

namespace Legion.Haller
{
    /// <summary>
    /// The program's text, from the English string table shipped inside it (Strings.json).
    /// </summary>
    public static class Internationalization
    {
        private static readonly JObject Strings = JObject.Parse(new StreamReader(
            typeof(Internationalization).Assembly.GetManifestResourceStream("Legion.Haller.Strings.json")).ReadToEnd());
        /// <summary>
        /// A key the table lacks comes back as it is.
        /// </summary>
        public static string FindString(string key) => (string)Strings[key] ?? key;
    }
}
