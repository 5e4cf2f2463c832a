/*
 * Stores Settings as indented JSON in a fixed file under the common application data folder. Load
 * returns fresh Settings when the file is missing or the JSON deserializes to null. Save creates
 * the folder first if needed. LineData pairs a 3D point with an optional selected index.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Windows.Media.Media3D;
using UTMPlusArrow.Configuration;

namespace UTMPlusArrow
{
    public class LineData
    {
        public Point3D CenterPoint { get; set; }

        // -1 = not selected, otherwise index into the border types
        public int SelectedOption { get; set; } = -1;
    }

    public static class SettingsProvider
    {
        private static readonly string FilePath =
            Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Autodesk", "GTM.json");


        public static Settings Load()
        {
            // A missing file yields Settings with an empty BorderTypes list.
            if (!File.Exists(FilePath)) return new Settings();
            string json = File.ReadAllText(FilePath);
            // Malformed JSON throws here, and this method does not catch it.
            return JsonConvert.DeserializeObject<Settings>(json) ?? new Settings();
        }

        public static void Save(Settings s)
        {
            string dir = Path.GetDirectoryName(FilePath);

            // WriteAllText fails if the folder does not exist, so the folder is created first.
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);

            string json = JsonConvert.SerializeObject(s, Formatting.Indented);

            File.WriteAllText(FilePath, json);
        }
    }
}
