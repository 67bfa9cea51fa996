/*
 * Reads and writes a JSON array through JsonUtility, which only takes objects, by wrapping it in
 * {"array":[...]}.
 */
using System;
using UnityEngine;

namespace JsonTools
{
    public static class JsonHelper
    {
        public static T[] getJsonArray<T>(string json)
        {
            return JsonUtility.FromJson<Wrapper<T>>(json).array;
        }

        public static string arrayToJson<T>(T[] array)
        {
            return JsonUtility.ToJson(new Wrapper<T> { array = array });
        }

        [Serializable]
        private class Wrapper<T>
        {
            public T[] array;
        }
    }
}
