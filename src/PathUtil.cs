using System.IO;
using UnityEngine;

/// <summary>
/// Resolves bare file names into the app's documents folder under the persistent data path.
/// </summary>
public class PathUtil
{
    private static PathUtil _instance;

    public static PathUtil Instance => _instance ?? (_instance = new PathUtil());

    public string GetDocumentFolderPath()
    {
        return Application.persistentDataPath;
    }

    /// <summary>
    /// An absolute path is returned unchanged. With createFolder the folder is made when missing.
    /// </summary>
    public string GetDocumentFilePath(string fileName, bool createFolder = true)
    {
        var folder = GetDocumentFolderPath();

        if (createFolder && !Directory.Exists(folder))
        {
            Directory.CreateDirectory(folder);
        }

        return Path.Combine(folder, fileName);
    }

    /// <summary>
    /// Shows or hides an existing file; a missing file is ignored.
    /// </summary>
    public static void SetFileVisibility(string path, bool visible)
    {
        if (!File.Exists(path))
        {
            return;
        }

        var attributes = File.GetAttributes(path);
        File.SetAttributes(path, visible ? attributes & ~FileAttributes.Hidden : attributes | FileAttributes.Hidden);
    }
}
