using UnityEngine;
using System.IO;

namespace LansaTo.Utility
{
    public static class FileManager
    {
        /// <summary>
        /// Name of the provider content file.
        /// </summary>
        public const string contentFileName = "content.json";

        /// <summary>
        /// Deletes a file on the Document Path.
        /// </summary>
        public static void DeleteFile(string fileName)
        {
            // A null name is ignored without error, and a missing file is not an error either, so
            // repeated erase requests are harmless.
            if (fileName != null)
            {
                // The name is resolved against the document folder, so callers pass a bare file
                // name rather than a full path.
                string path = PathUtil.Instance.GetDocumentFilePath(fileName);

                // Check if the file exists
                if (File.Exists(path))
                {
                    Debug.LogFormat("#FILE-MANAGER# Requested to delete File: {0}", path);

                    // Delete the file
                    File.Delete(path);
                }
            }
        }
    }
}
