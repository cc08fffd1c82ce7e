using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;

namespace Assets.MeldeFen.Common.Utils
{
    /// <summary>
    /// JSON reading and writing of the game's data classes (public fields and properties, lists,
    /// dictionaries; enums by name). Bare file names are taken in the persistent data folder.
    /// </summary>
    public abstract class FileUtils_M3Core
    {
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            // Collections a class fills in its initialiser are replaced by the stored ones, not
            // added to.
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            Converters = { new StringEnumConverter() }
        };

        public static string Serialize<T>(T obj)
        {
            return JsonConvert.SerializeObject(obj, JsonSettings);
        }

        /// <summary>
        /// Throws JsonException on text that is not JSON of T.
        /// </summary>
        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, JsonSettings);
        }

        /// <summary>
        /// A missing file gives default(T).
        /// </summary>
        public static T LoadAndDeserialize<T>(string file)
        {
            var path = Path.Combine(NewFileUtils.persistentDataPath, file);
            return File.Exists(path) ? Deserialize<T>(File.ReadAllText(path)) : default(T);
        }

        /// <summary>
        /// A missing asset gives default(T).
        /// </summary>
        public static T LoadAndDeserializeFromAsset<T>(TextAsset asset)
        {
            return asset == null ? default(T) : Deserialize<T>(asset.text);
        }

        /// <summary>
        /// The text goes to "path.tmp" first and then replaces the file, whose last content is
        /// kept as "path.bak", so an interrupted write still leaves a whole copy to read.
        /// </summary>
        public static void SafeWrite(string path, string content)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            var tmp = path + ".tmp";
            File.WriteAllText(tmp, content);
            if (File.Exists(path))
            {
                File.Copy(path, path + ".bak", true);
            }
            File.Move(tmp, path, true);
        }

        /// <summary>
        /// T names what the content holds; the text is written as given.
        /// </summary>
        public static void SafeWrite<T>(string path, string content)
        {
            SafeWrite(path, content);
        }

        public static void SafeWriteToFile(object obj, string file)
        {
            SafeWrite(Path.Combine(NewFileUtils.persistentDataPath, file), Serialize(obj));
        }
    }
}
