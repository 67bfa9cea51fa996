/*
 * The remote configuration (config) and the scenes list (scenes). The configuration names the
 * content and scenes addresses at its root and the account addresses, the Cognito pool and the
 * language files under data. The scenes list holds each scene with the bundles it loads from.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace EvvaRo
{
    // ReSharper disable InconsistentNaming
    public class AppConfig : Response
    {
        [JsonProperty("contentURL")] public string ContentURL;
        [JsonProperty("scenesURL")] public string ScenesURL;
        [JsonProperty("data")] public AppConfigData Data;

        public static AppConfig FromJson(string json) => JsonConvert.DeserializeObject<AppConfig>(json, Converter.Settings);
    }

    public class AppConfigData : IDataResponse
    {
        [JsonProperty("languages")] public List<string> Languages = new List<string>();
        [JsonProperty("poolConfig")] public PoolConfig PoolConfig;
        [JsonProperty("userFacebookLoginUrl")] public string UserFacebookLoginUrl;
        [JsonProperty("userEmailMarketingUrl")] public string UserEmailMarketingUrl;
        [JsonProperty("userPaymentUrl")] public string UserPaymentUrl;
        [JsonProperty("userSettingsUrl")] public string UserSettingsUrl;
        [JsonProperty("updateUserSettingsUrl")] public string UpdateUserSettingsUrl;
        [JsonProperty("userProfilesUrl")] public string UserProfilesUrl;
        [JsonProperty("usersLogoutUrl")] public string UsersLogoutUrl;
        [JsonProperty("usersRegisterDeviceUrl")] public string UsersRegisterDeviceUrl;
    }

    public class PoolConfig
    {
        [JsonProperty("clientId")] public string ClientId;
        [JsonProperty("userPoolId")] public string UserPoolId;
        [JsonProperty("poolName")] public string PoolName;
    }

    public class AppScenes : Response
    {
        [JsonProperty("data")] public Scenes Content;
    }

    public class Scenes : IDataResponse
    {
        [JsonProperty("scenes")] public List<Scene> ScenesList = new List<Scene>();
    }

    public class Scene
    {
        [JsonProperty("name")] public string Name;
        [JsonProperty("bundles")] public List<SceneBundle> Bundles = new List<SceneBundle>();
    }

    public class SceneBundle
    {
        [JsonProperty("assetBundle")] public AssetBundleData AssetBundle;
        [JsonProperty("manifest")] public AssetBundleData Manifest;
    }
    // ReSharper restore InconsistentNaming
}
