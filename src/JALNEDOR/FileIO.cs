using System.IO;
using UnityEngine;

namespace JALNEDOR
{
    /// <summary>
    /// Text files kept under the app's persistent data folder, by file name.
    /// </summary>
    public static class FileIO
    {
        public static void WriteStringToFile(string text, string fileName)
        {
            File.WriteAllText(Path.Combine(Application.persistentDataPath, fileName), text);
        }

        /// <summary>
        /// Null when the file does not exist yet.
        /// </summary>
        public static string ReadStringFromFile(string fileName)
        {
            string path = Path.Combine(Application.persistentDataPath, fileName);
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }
    }
}
