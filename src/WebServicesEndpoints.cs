/// <summary>
/// Selects the API address, config address, authentication parameter name and version label for one
/// of two server setups, using a single read-only flag that is fixed when the class loads. Each
/// getter checks the same flag, so callers always receive a matching set and never a mix of the
/// two. The two setups also use different authentication parameter names, so callers need
/// AuthenticationParam rather than a literal. The production label is empty, so nothing extra
/// appears beside the version there.
/// </summary>
public static class WebServicesEndpoints
{
    private static readonly bool isDevelopmentEndpoint = false;

    // url da nuvem que aponta para os recursos da api
    private static readonly string apiUrlDev = "https://dev.cartoonservice.example/";
    private static readonly string configUrlDev = "https://dev.cartoonservice.example/config";
    private static readonly string authenticationParamDev = "Authorization";
    private static readonly string displayVersionTypeDev = "(DEV)";

    // LANSATO_API_URL points the production set at another server.
    private static readonly string apiUrlProd = System.Environment.GetEnvironmentVariable("LANSATO_API_URL") ?? "https://api.cartoonservice.example/";
    private static readonly string configUrlProd = apiUrlProd + "config";
    private static readonly string authenticationParamProd = "Auth";
    private static readonly string displayVersionTypeProd = "";

    public static string ApiUrl
    {
        get
        {
            if (isDevelopmentEndpoint)
            {
                return apiUrlDev;
            }

            return apiUrlProd;
        }
    }
    public static string ConfigUrl
    {
        get
        {
            if (isDevelopmentEndpoint)
            {
                return configUrlDev;
            }

            return configUrlProd;
        }
    }

    public static string AuthenticationParam
    {
        get
        {
            if (isDevelopmentEndpoint)
            {
                return authenticationParamDev;
            }

            return authenticationParamProd;
        }
    }

    public static string DisplayVersionType
    {
        get
        {
            if (isDevelopmentEndpoint)
            {
                return displayVersionTypeDev;
            }

            return displayVersionTypeProd;
        }
    }
}
