/*
 * Holds per-user options, with background music, sound effects and the tutorial on by default,
 * plus a list of hidden cartoon Ids, and converts them to and from JSON. GetAllowedCartoons
 * applies the hidden list to a catalogue, CheckVideoFilters prunes that list, and CompareDates
 * uses LastUpdate to pick the newer of two copies.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using EvvaRo;

[Serializable]
public class UserSettings
{
    [JsonProperty("BabyMode")]
    public bool BabyMode;

    [JsonProperty("AllowedBGM")]
    public bool AllowedBGM = true;

    [JsonProperty("AllowedSFX")]
    public bool AllowedSFX = true;

    [JsonProperty("AllowedMobileData")]
    public bool AllowedMobileData;

    [JsonProperty("SleepMode")]
    public bool SleepMode;

    [JsonProperty("SleepTimer")]
    public float SleepTimerDuration;

    [JsonProperty("Tutorial")]
    public bool Tutorial = true;

    [JsonProperty("Filters")]
    public List<int> VideoFilters = new List<int>();

    [JsonProperty("UserId")]
    public string UserId = "";

    [JsonProperty("LastUpdate")]
    public DateTime LastUpdate = DateTime.MinValue;

    public void CheckVideoFilters(List<Cartoon> cartoons)
    {
        // Pruning runs only when the catalogue holds fewer cartoons than there are filter entries;
        // every entry that is the Id of no cartoon is removed. Example: filters [3,7,9,4] and
        // cartoons 7 and 2 give 2 < 4, leaving [7].
        if (cartoons.Count < VideoFilters.Count)
        {
            UnityEngine.Debug.Log("#ALEX# There's content to be removed from Video Filters");

            for (int i = VideoFilters.Count - 1; i >= 0; i--)
            {
                var filterId = VideoFilters[i];
                if (!cartoons.Exists(cartoon => cartoon.Id == filterId))
                {
                    VideoFilters.RemoveAt(i);
                    UnityEngine.Debug.LogFormat("#ALEX# Removed {0} from Filters", filterId);
                }
            }
        }
    }

    public List<Cartoon> GetAllowedCartoons(List<Cartoon> cartoons)
    {
        return cartoons.FindAll(
            (cartoon) => !VideoFilters.Contains(cartoon.Id)
            );
    }

    public override string ToString()
        => string.Format("[UserSettings: VideoFilters = {0}]", VideoFilters.Count);

    public int CompareDates(UserSettings otherSettings)
    {
        // A null other copy counts as older and gives 1; otherwise the sign follows
        // DateTime.CompareTo, negative when this copy is older.
        int result = 1;

        if (otherSettings != null)
        {
            result = this.LastUpdate.CompareTo(otherSettings.LastUpdate);
        }

        return result;
    }

    public static UserSettings FromJson(string json)
        => JsonConvert.DeserializeObject<UserSettings>(json, Converter.Settings);

    public static string ToJson(UserSettings self)
        => JsonConvert.SerializeObject(self, Converter.Settings);

    void _stripClasses()
    {
        var _stripClassInstance = new UserSettings();
    }
}
