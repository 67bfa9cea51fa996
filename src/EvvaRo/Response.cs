/*
 * The envelope every API reply shares: status flag, message, status code and error fields, kept
 * in lower-case serialized fields so that both Newtonsoft.Json and JsonUtility read them. Also the
 * shared Newtonsoft settings, the user reply and the marker interface of reply payloads.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;

namespace EvvaRo
{
    // ReSharper disable InconsistentNaming
    public interface IDataResponse
    {
    }

    [Serializable]
    public class Response
    {
        [SerializeField, JsonProperty("status")] private bool status;
        [SerializeField, JsonProperty("message")] private string message;
        [SerializeField, JsonProperty("statusCode")] private int statusCode;
        [SerializeField, JsonProperty("errorMessage")] private string errorMessage;
        [SerializeField, JsonProperty("errorCode")] private int errorCode;

        [JsonIgnore] public bool Status { get => status; set => status = value; }
        [JsonIgnore] public string Message { get => message; set => message = value; }
        [JsonIgnore] public int StatusCode { get => statusCode; set => statusCode = value; }
        [JsonIgnore] public string ErrorMessage { get => errorMessage; set => errorMessage = value; }
        [JsonIgnore] public int ErrorCode { get => errorCode; set => errorCode = value; }
    }

    public class UserResponse : Response
    {
        [JsonProperty("data")] public Data Data;

        public static UserResponse FromJson(string json) => JsonConvert.DeserializeObject<UserResponse>(json, Converter.Settings);
    }

    public static class Converter
    {
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            Converters = { new IsoDateTimeConverter { DateTimeStyles = DateTimeStyles.AssumeUniversal } },
        };
    }
    // ReSharper restore InconsistentNaming
}
