// Stand-in for the Xam.Plugins.Settings package, which NuGet doesn't serve here: string values kept
// as key=value lines in a file in the user's local application-data folder, so they survive a restart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue, string fileName = null);
        bool AddOrUpdateValue(string key, string value, string fileName = null);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();
    }

    class FileSettings : ISettings
    {
        static string PathOf(string fileName) => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create),
            (fileName ?? "FireAlert") + ".settings");

        static Dictionary<string, string> Read(string path) => !File.Exists(path) ? new Dictionary<string, string>()
            : File.ReadAllLines(path).Select(l => l.Split(new[] { '=' }, 2)).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]);

        public string GetValueOrDefault(string key, string defaultValue, string fileName = null) =>
            Read(PathOf(fileName)).TryGetValue(key, out var value) ? value : defaultValue;

        public bool AddOrUpdateValue(string key, string value, string fileName = null)
        {
            lock (this)
            {
                var path = PathOf(fileName);
                var values = Read(path);
                values[key] = value ?? "";
                File.WriteAllLines(path, values.Select(p => p.Key + "=" + p.Value));
                return true;
            }
        }
    }
}
