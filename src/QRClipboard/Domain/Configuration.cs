/*
 * Keeps the user's settings as name/value strings in one per-user text file and exposes each as a
 * typed static property. Every getter and setter goes through Get or Set, which take one lock and
 * work on a dictionary that Load fills from the file on first use and keeps for the rest of the
 * run. Each Set rewrites the whole file from that dictionary, so the file mirrors the values in
 * memory; booleans are stored as True or False and the zoom as an invariant-culture number.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace QRClipboard.Domain
{
    /// <summary>
    /// The user's settings. Each set is written at once to a small per-user file (one name=value
    /// line a setting, under the user's application data folder), which the next run reads back.
    /// </summary>
    public static class Configuration
    {
        /// <summary>
        /// Guards both the cache and the file; Load is called only inside this lock.
        /// </summary>
        private static readonly object Sync = new object();
        /// <summary>
        /// Cache of all settings, null until the first Get or Set reads the file.
        /// </summary>
        private static Dictionary<string, string> values;

        private static string FilePath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "QRClipboard", "settings.txt");
            }
        }

        public static string RegistrationKey { get { return Get("RegistrationKey"); } set { Set("RegistrationKey", value); } }
        public static string CodeDisplayWindowState { get { return Get("CodeDisplayWindowState"); } set { Set("CodeDisplayWindowState", value); } }
        public static string CodeScanWindowState { get { return Get("CodeScanWindowState"); } set { Set("CodeScanWindowState", value); } }
        public static string LastCaptureDeviceMoniker { get { return Get("LastCaptureDeviceMoniker"); } set { Set("LastCaptureDeviceMoniker", value); } }
        public static string LastCaptureDeviceName { get { return Get("LastCaptureDeviceName"); } set { Set("LastCaptureDeviceName", value); } }

        public static bool ShowBlankBackgroundDuringScanning { get { return GetBool("ShowBlankBackgroundDuringScanning"); } set { SetBool("ShowBlankBackgroundDuringScanning", value); } }
        public static bool IsAutoCopyOnDecodeEnabled { get { return GetBool("IsAutoCopyOnDecodeEnabled"); } set { SetBool("IsAutoCopyOnDecodeEnabled", value); } }
        public static bool AutoFixIlluminance { get { return GetBool("AutoFixIlluminance"); } set { SetBool("AutoFixIlluminance", value); } }
        public static bool IsScannerVideoPlaybackFlipped { get { return GetBool("IsScannerVideoPlaybackFlipped"); } set { SetBool("IsScannerVideoPlaybackFlipped", value); } }
        public static bool ShowScannerSpyDebugger { get { return GetBool("ShowScannerSpyDebugger"); } set { SetBool("ShowScannerSpyDebugger", value); } }

        public static float CaptureDevicePlaybackZoom
        {
            get
            {
                float zoom;
                // An unset or unparsable value reads as 1; a stored "1.5" gives 1.5 and a missing
                // entry gives 1.
                return float.TryParse(Get("CaptureDevicePlaybackZoom"), NumberStyles.Float, CultureInfo.InvariantCulture, out zoom) ? zoom : 1f;
            }
            // The round-trip format with the invariant culture writes a float that the TryParse
            // above reads back unchanged on any locale.
            set { Set("CaptureDevicePlaybackZoom", value.ToString("R", CultureInfo.InvariantCulture)); }
        }

        private static bool GetBool(string name)
        {
            // Only the exact text True counts; an unset setting, False or any other text reads as
            // false.
            return Get(name) == "True";
        }

        private static void SetBool(string name, bool value)
        {
            Set(name, value ? "True" : "False");
        }

        /// <summary>An unset setting reads as null.</summary>
        private static string Get(string name)
        {
            lock (Sync)
            {
                string value;
                return Load().TryGetValue(name, out value) ? value : null;
            }
        }

        /// <summary>Stores the value and writes every setting to the file; null removes the setting.</summary>
        private static void Set(string name, string value)
        {
            lock (Sync)
            {
                var settings = Load();
                if (value == null)
                {
                    settings.Remove(name);
                }
                else
                {
                    // Line breaks become spaces because each setting must fit on one line of the
                    // file.
                    settings[name] = value.Replace("\r", " ").Replace("\n", " ");
                }

                // Creates the folder on the first write; this does nothing when the folder already
                // exists.
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                var lines = new List<string>();
                foreach (var setting in settings)
                {
                    lines.Add(setting.Key + "=" + setting.Value);
                }
                File.WriteAllLines(FilePath, lines);
            }
        }

        private static Dictionary<string, string> Load()
        {
            if (values == null)
            {
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                {
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        // Splits at the first '=', so a value may itself contain '=': "a=b=c"
                        // gives the name a and the value b=c.
                        int split = line.IndexOf('=');
                        // Skips lines with no '=' or with an empty name; a name seen twice keeps
                        // its last value.
                        if (split > 0)
                        {
                            values[line.Substring(0, split)] = line.Substring(split + 1);
                        }
                    }
                }
            }
            return values;
        }
    }
}
