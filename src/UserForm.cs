/*
 * Holds one account's login tokens, credentials, premium and verified flags, personal information
 * and profiles, and converts the whole object to and from JSON through the shared
 * Converter.Settings, with each field mapped to a camelCase key by its JsonProperty attribute. The
 * constructor starts every account as non-premium with an empty profile list. NotRegistered fills
 * Information with placeholder guest values, and IsComplete checks that a refresh token, an email
 * and a name are all present.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using EvvaRo;
using SQLite4Unity3d;

[Serializable]
public class UserForm
{
    [JsonProperty("userId")]
    public string UserId;

    [JsonProperty("idToken")]
    public string IdToken;

    [JsonProperty("accessToken")]
    public string AccessToken;

    [JsonProperty("refreshToken")]
    public string RefreshToken;

    [JsonProperty("fbToken")]
    public string FBToken;

    [JsonProperty("premiumAccount")]
    public bool PremiumAccount;

    [JsonProperty("email")]
    public string Email;

    [JsonProperty("password")]
    public string Password;

    [JsonProperty("information")]
    public UserInformation Information;

    [JsonProperty("activeProfile")]
    public Profile ActiveProfile;

    [JsonProperty("profiles")]
    public List<Profile> Profiles;

    [JsonProperty("verified")]
    public bool Verified;

    [JsonProperty("itemId")]
    public string ItemId;

    public List<Profile> ProfilesToDelete = new List<Profile>();

    /// <summary>
    /// Row key of the local user database (SQLiteManager's UserForm table): SQLite4Unity3d maps
    /// properties only, and a table needs at least one column.
    /// </summary>
    [JsonIgnore, PrimaryKey, AutoIncrement]
    public int Id { get; set; }

    public UserForm()
    {
        PremiumAccount = false;
        Profiles = new List<Profile>();
    }

    void _stripClasses()
    {
        var _stripClassInstance = new UserForm();
    }

    /// <summary>
    /// Uses &amp; rather than &amp;&amp;, so all three tests always run; Information must be
    /// non-null before this is read, even when the token or email is already empty.
    /// </summary>
    [JsonIgnore]
    public bool IsComplete => 
          !string.IsNullOrEmpty(RefreshToken)
        & !string.IsNullOrEmpty(Email)
        & !string.IsNullOrEmpty(Information.name);

    public void NotRegistered()
    {
        // The birth fields are set in the initializer, so Birthday runs only after day, month and
        // year already hold 1.
        Information = new UserInformation("", "", "")
        {
            name = "Não registrado",
            birth_Day = 1,
            birth_Month = 1,
            birth_Year = 1,
        };

        Information.Birthday();            
        Information.gender = "Não registrado";
    }

    public static UserForm FromJson(string json)
        => JsonConvert.DeserializeObject<UserForm>(json, Converter.Settings);

    public static string ToJson(UserForm self)
        => JsonConvert.SerializeObject(self, Converter.Settings);
}
