using LansaToCrypto;
using EvvaRo;
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public class DataJsonUtil
{
    public static string pathJson = "content.json"; //path to reach
    static string filePath = null;

    public Content content;


    /// <summary>
    /// Loads the games data file
    /// </summary>
    /// <returns>Content object if the file exists and content was loaded, otherwise null</returns>
    public static Content LoadGameData()
    {
        CheckInitialize();

        Content newContent = null;

        try
        {
            //Test if file exists
            if (File.Exists(filePath))
            {
                //Load crypted data and decrypts
                newContent = Content.FromJson(Crypter.LoadAndDecryptRC4(pathJson, "RC4_KEY_PLACEHOLDER"));

                if (newContent.AssetBundle == null || newContent.AssetBundleManifest == null)
                {
                    throw new ArgumentNullException("AssetBundle cannot be null", nameof(newContent.AssetBundle));
                }

                var enabledCartoons = newContent.Cartoons.Where(cartoon => cartoon.Enabled).ToArray();
            }
        }
        catch (Exception ex)
        {
            Debug.LogErrorFormat("#DATAJSONUTIL# LoadContent failed with exception {0}", ex);

            File.Delete(filePath);

            newContent = null;
        }

        return newContent;
    }

    private static void CheckInitialize()
    {
        if (filePath == null)
        {
            filePath = PathUtil.Instance.GetDocumentFilePath(pathJson, true);
        }
    }

    /// <summary>
    /// Encrypts and saves the data to a local file
    /// </summary>
    /// <param name="content">Content to be saved</param>
    public static void SaveGameData(Content content)
    {
        CheckInitialize();

        string jsonContent = Content.ToJson(content);

        PathUtil.SetFileVisibility(filePath, false);

        Crypter.EncryptAndSaveRC4(pathJson, jsonContent, "RC4_KEY_PLACEHOLDER"); //file name and path (with extension), content of file

        PathUtil.SetFileVisibility(filePath, true);
    }
}
