using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LansaTo.Core;
using Newtonsoft.Json;

/// <summary>
/// Looks texts up in the first language file the configuration lists, as ContentPatcher saved it
/// in the documents folder. A key it cannot find is returned as it is.
/// </summary>
public static class L10N
{
    private static string _loadedPath;
    private static DateTime _loadedTime;
    private static Dictionary<string, string> _texts = new Dictionary<string, string>();

    public static string Get(string key)
    {
        var languages = App.Instance.Configuration?.Data?.Languages;

        if (languages != null && languages.Count > 0)
        {
            var path = PathUtil.Instance.GetDocumentFilePath(new Uri(languages.First()).Segments.Last(), false);

            if (File.Exists(path) && (path != _loadedPath || File.GetLastWriteTimeUtc(path) != _loadedTime))
            {
                _texts = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path));
                _loadedPath = path;
                _loadedTime = File.GetLastWriteTimeUtc(path);
            }
        }

        return _texts.TryGetValue(key, out var text) ? text : key;
    }
}
