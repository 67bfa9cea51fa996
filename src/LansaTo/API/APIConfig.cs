/*
 * Holds writable static settings used elsewhere: an identity pool id and its region, three storage
 * key names, a video bucket name and a debug switch.
 */
namespace LansaTo.API
{
    public static class APIConfig
    {
        public static string IdentityPoolId = "IDENTITY_POOL_ID_PLACEHOLDER";
        public static string CognitoIdentityRegion = "us-east-1";

        public static string FACEBOOK_TOKEN_KEY = "cognito_fb_key";
        public static string USER_KEY = "current_user";
        public static string USER_PREFS = "user_prefs";

        public static string S3VideosBucketName = "example-videos";
        public static bool IS_DEBUG = true;
    }
}
