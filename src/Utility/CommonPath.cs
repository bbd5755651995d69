using System;
using System.IO;

namespace Galbetor.Utility
{
    public static class CommonPath
    {
        /// <summary>
        /// A file in the user's application-data folder; the folder is created when missing.
        /// </summary>
        public static string GetFilePath(string name)
        {
            var Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Galbetor");
            Directory.CreateDirectory(Folder);
            return Path.Combine(Folder, name);
        }
    }
}
