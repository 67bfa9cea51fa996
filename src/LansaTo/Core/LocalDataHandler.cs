/*
 * Saves and loads two fixed JSON files, one for content and one for scenes, through Crypter with
 * one fixed key. SaveData<T> turns an object into JSON with Unity's JsonUtility and passes it to
 * the string overload. That overload resolves the path and file name from the FileType, turns the
 * file's visibility off through PathUtil, writes the encrypted text, then turns visibility back
 * on. LoadData<T> resolves the same path, decrypts it and parses the text with Json.NET, so a
 * saved type must read back under Json.NET the way JsonUtility wrote it.
 */
using System;
using LansaToCrypto;
using Newtonsoft.Json;
using UnityEngine;

namespace LansaTo.Core
{
    public static class LocalDataHandler
    {
        private const string ContentJson = "content.json";
        private const string ScenesJson = "scenes.json";
        private const string EncryptionKey = "RC4_KEY_PLACEHOLDER";
        public enum FileType
        {
            Content,
            Scene
        }

        public static void SaveData<T>(T content, FileType type)
        {
            var json = JsonUtility.ToJson(content);

            SaveData(json, type);
        }

        public static void SaveData(string json, FileType type)
        {
            var localPath = string.Empty;
            var fileName = string.Empty;
            switch (type)
            {
                case FileType.Content:
                    localPath = PathUtil.Instance.GetDocumentFilePath(ContentJson, true);
                    fileName = ContentJson;
                    break;
                case FileType.Scene:
                    localPath = PathUtil.Instance.GetDocumentFilePath(ScenesJson, true);
                    fileName = ScenesJson;
                    break;
                default:
                    // Any value outside the two enum members, such as a cast integer, throws
                    // before any file is touched.
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }

            PathUtil.SetFileVisibility(localPath, false);
            Crypter.EncryptAndSaveRC4(fileName, json, EncryptionKey);
            PathUtil.SetFileVisibility(localPath, true);
        }

        public static T LoadData<T>(FileType type)
        {
            var localPath = string.Empty;

            switch (type)
            {
                case FileType.Content:
                    localPath = PathUtil.Instance.GetDocumentFilePath(ContentJson, true);
                    break;
                case FileType.Scene:
                    localPath = PathUtil.Instance.GetDocumentFilePath(ScenesJson, true);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }

            return JsonConvert.DeserializeObject<T>(Crypter.LoadAndDecryptRC4(localPath, EncryptionKey));
        }
    }
}
