/*
 * Keeps static function-name strings for the login, user creation and lost password calls, and an
 * instance holds nothing.
 */
namespace LansaTo.API
{
    internal class APIFunctionTable
    {
        //LAMBDAS

        public static string AWSFacebookLogin = "LambdAuthFBLogin";
        public static string AWSPlainLogin = "LambdAuthLogin";
        public static string AWSCreateUser = "LambdAuthCreateUser";
        public static string AWSLostPassword = "LambdAuthLostPassword";

        public APIFunctionTable()
        {
        }
    }
}
