/*
 * Holds the account payload mapped by Newtonsoft.Json from the listed JSON keys: the user record,
 * settings, profiles, registered devices and the access, id and refresh tokens. Keys absent from
 * the JSON leave fields at their defaults: null for objects and strings, false for flags.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace EvvaRo
{
    // ReSharper disable InconsistentNaming
    public class Data : IDataResponse
    {
        [JsonProperty("user")]
        public User User;

        [JsonProperty("settings")]
        public UserSettings Settings;

        [JsonProperty("profiles")]
        public List<Profile> Profiles;

        /// <summary>
        /// Devices arrive as a fixed array, while Profiles is a List and can be grown after
        /// parsing.
        /// </summary>
        [JsonProperty("devices")]
        public Device[] Devices;

        [JsonProperty("accessToken")]
        public string AccessToken;

        [JsonProperty("idToken")]
        public string IdToken;

        [JsonProperty("refreshToken")]
        public string RefreshToken;
    }

    public class Device
    {
        [JsonProperty("Platform")]
        public string Platform;

        /// <summary>
        /// Dates stay as raw strings with no parsing, so any comparison on them is textual.
        /// </summary>
        [JsonProperty("CreationDate")]
        public string CreationDate;

        [JsonProperty("DeviceId")]
        public string DeviceId;

        [JsonProperty("UserId")]
        public string UserId;

        [JsonProperty("DeviceModel")]
        public string DeviceModel;
    }
    public class User
    {
        [JsonProperty("CreationDate")]
        public string CreationDate;

        [JsonProperty("ValidUntil")]
        public string ValidUntil;

        [JsonProperty("Birthday")]
        public string Birthday;
        [JsonProperty("Gender")]
        public string Gender;

        [JsonProperty("Verified")]
        public bool Verified;
        [JsonProperty("Authorized")]
        public bool Authorized;
        [JsonProperty("Id")]
        public string Id;
        [JsonProperty("Email")]
        public string Email;

        [JsonProperty("LastUpdate")]
        public string LastUpdate;
        [JsonProperty("Name")]
        public string Name;
        /// <summary>
        /// Unlike the other user keys, this one is matched in lower camel case.
        /// </summary>
        [JsonProperty("itemId")]
        public string ItemId;
    }
    // ReSharper restore InconsistentNaming
}
