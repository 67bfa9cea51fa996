/*
 * Acts as the app's client for its backend HTTP API. It builds each request from the fixed ApiUrl
 * or from URLs held in the loaded app configuration, serializes the body with JsonUtility or
 * Newtonsoft, and sends it through the inherited GetWebRequest, PostWebRequest or PutWebRequest.
 * The reply is parsed and reported through the caller's callbacks. Authenticated calls share one
 * header dictionary whose ID token is set by UserLogin and replaced after a refresh. When the
 * server answers 401, most user calls run RefreshIdToken, store the new tokens on the
 * GameManagerSingleton user and in the header, then call themselves again with the same arguments.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using LansaTo.Core;
using UnityEngine.Networking;
using EvvaRo;
using LansaToCrypto;
using Newtonsoft.Json;
using LansaTo;
using UniRx;

namespace LansaTo.Network
{
    public class WebServices : GenericWebServices<WebServices>
    {
        /// <summary>
        /// Fixed endpoints are built by appending a path to ApiUrl, for example ApiUrl +
        /// "user/login". Settings, profiles, payment, logout and device-registration URLs come from
        /// App.Instance.Configuration instead.
        /// </summary>
        public static readonly string ApiUrl = WebServicesEndpoints.ApiUrl;
        public static readonly string ConfigUrl = WebServicesEndpoints.ConfigUrl;

        /// <summary>
        /// Name of the header entry that carries the ID token. RequestHeader and
        /// UpdateRequestHeader both key on this value, so every authenticated request sends the
        /// token under the same name.
        /// </summary>
        public static readonly string AuthenticationParam = WebServicesEndpoints.AuthenticationParam;
        public static readonly string DisplayVersionType = WebServicesEndpoints.DisplayVersionType;

        /* URL */
		private const string VersionParameter = "?v=";
		/// <summary>
		/// These fragments start with "&amp;", so they only form a valid query after
		/// VersionParameter has opened it with "?". GetConfig appends them in exactly that order.
		/// </summary>
		private const string PlatformParameter = "&p=";
        private const string UnauthTokenParameter = "&unauth_token=";

        /* APP HEADER */
        private const string AppUserAgent = "lansatoapp-";
        /// <summary>
        /// Appended to the plain password before UserLogin hashes it, so the server receives a hash
        /// of password + PasswordSalt rather than of the password alone.
        /// </summary>
        private const string PasswordSalt = "_lansatoapp";
        private string CognitoToken;

        private string CognitoSecretKey;
        private string CognitoAccessKey;
        private string IdentityPoolId = "YOUR_IDENTITY_POOL_ID";

        /// <summary>
        /// Set once in Start from the platform's unique device identifier. A fixed fallback string
        /// is used when Unity reports "n/a".
        /// </summary>
        private string _deviceId = string.Empty;
        /// <summary>
        /// Tokens taken from the last successful UserLogin reply. _awsIdToken is read only when
        /// RequestHeader first creates the shared header, so later token changes reach requests
        /// through UpdateRequestHeader.
        /// </summary>
        private string _awsIdToken = "";
        private string _awsAccessToken = "";
        private string _awsRefreshToken = "";
        /// <summary>
        /// Single header dictionary reused by every authenticated request. It is created lazily by
        /// RequestHeader, and its token entry is overwritten in place by UpdateRequestHeader.
        /// </summary>
        private Dictionary<string, string> _requestHeader;

        /// <summary>
        /// Unity lifecycle hook that records the device identifier. "n/a" is the value Unity gives
        /// when no identifier is available, so that case is replaced by a fixed string.
        /// </summary>
        private void Start()
        {
            Debug.Log("#WEB-SERVICES# Started Web Services");

            _deviceId = ("n/a" != SystemInfo.deviceUniqueIdentifier) ? SystemInfo.deviceUniqueIdentifier : "placeholder-identifier";
        }

        /// <summary>
        /// These three properties read the user-pool settings from the current app configuration on
        /// every access, so they reflect whatever configuration App holds at the moment of the
        /// call.
        /// </summary>
        public string AppClientID
        {
            get
            {
                return App.Instance.Configuration.Data.PoolConfig.ClientId;
            }
        }
        public string UserPoolId
        {
            get
            {
                return App.Instance.Configuration.Data.PoolConfig.UserPoolId;
            }
        }
        public string UserPoolName
        {
            get
            {
                return App.Instance.Configuration.Data.PoolConfig.PoolName;
            }
        }

        public void GetUnauthenticatedAccess(Action<string> onSuccess, Action onFailure = null)
        {
        }

        /// <summary>
        /// Fetches the app configuration with a GET and hands back the raw JSON text, not the
        /// parsed AppConfig. The reply is parsed here only to read its Status flag.
        /// </summary>
        public void GetConfig(string version, int platform, string unauthToken, Action<string> onSuccess, Action<Exception> onFailure = null)
		{
            string urlConfig = ConfigUrl;
            // Example: version "1.4", platform 2 and unauthToken "t9" give ConfigUrl +
            // "?v=1.4&p=2&unauth_token=t9". This assumes ConfigUrl carries no query string of its
            // own.
            string url = urlConfig + VersionParameter + version + PlatformParameter + platform + UnauthTokenParameter + unauthToken;

			var header = new Dictionary<string, string>() {
				{ "Content-Type", "application/json" }
			};

			GetWebRequest(url, header, delegate(string _responseJson) {
				AppConfig response = AppConfig.FromJson(_responseJson);
				// A reply that parses but has a false Status reaches onFailure with a null
				// exception. Callers therefore have to accept null as well as a transport error
				// wrapped in an Exception.
				if (response.Status) {
                    onSuccess?.Invoke(_responseJson);
				} else {
					onFailure?.Invoke(null);
				}
			}, delegate(string error) {
                onFailure?.Invoke(new Exception(error));
			});
		}

        /// <summary>
        /// POSTs a platform/version body to the given URL and deserializes the reply into Videos
        /// with Newtonsoft. onSuccess runs only when Status is true.
        /// </summary>
        public void GetContent(string url, string version, int platform, string unauthToken, Action<Videos> onSuccess, Action<Exception> onFailure = null)
		{
            var header = new Dictionary<string, string>() {
				{ "Content-Type", "application/json" }
			};

			// Body serialized by JsonUtility becomes {"platform":"Android","version":<version>},
			// with the platform value fixed by the next line.
			GetContentBody reqBody = new GetContentBody();
			reqBody.platform = "Android";
			reqBody.version = version;
			string postData = string.Empty;
			postData = JsonUtility.ToJson(reqBody);

			PostWebRequest(url, header, postData, delegate (string _response) {
				// Deserialization runs inside try so that malformed JSON reaches onFailure as the
				// thrown exception rather than escaping the request callback.
				try {
                    Videos response = JsonConvert.DeserializeObject<Videos>(_response);
					if (response.Status) {
						onSuccess?.Invoke(response);
					} else {
						onFailure?.Invoke(null);
					}
				} catch (System.Exception ex){
					onFailure?.Invoke(ex);
				}
			}, delegate (string error) {
                onFailure?.Invoke(new Exception(error));
			});
		}

        /// <summary>
        /// Same request shape as GetContent, but the reply is parsed as AppScenes. On a true Status
        /// both the raw JSON and the parsed object go to onSuccess, so the caller can keep the text
        /// as well as use the data.
        /// </summary>
        public void GetScenes(string url, string version, int platform, string unauthToken, Action<string, AppScenes> onSuccess, Action<Exception> onFailure = null)
        {
            var header = new Dictionary<string, string>() {
                { "Content-Type", "application/json" }
            };

            GetContentBody reqBody = new GetContentBody();
            reqBody.platform = "Android";
            reqBody.version = version;
            string postData = string.Empty;
            postData = JsonUtility.ToJson(reqBody);

            PostWebRequest(url, header, postData, delegate (string response) 
            {
                try
                {
                    AppScenes appScenes = JsonConvert.DeserializeObject<AppScenes>(response);
                    
                    if (appScenes.Status)
                    {
                        // The raw response string is passed alongside the parsed scenes so the
                        // caller can store it without serializing the object again.
                        onSuccess?.Invoke(response, appScenes);
                    }
                    else
                    {
                        onFailure?.Invoke(null);
                    }
                }
                catch (System.Exception ex)
                {
                    onFailure?.Invoke(ex);
                }
            }, delegate (string error)
            {
                onFailure?.Invoke(new Exception(error));
            });
        }
        
        /// <summary>
        /// Downloads several JSON files in parallel. Each entry of languages is used directly as a
        /// URL, and results are reported only after every download has finished.
        /// </summary>
        public void GetContentListJSON(List<string> languages, string unauthToken, Action<string[], string[]> onSuccess, Action<Exception> onFailure = null)
        {
            List<IObservable<string>> requests = new List<IObservable<string>>();
            List<string> listUrlFiles = new List<string>();

            foreach (string language in languages)
            {
                // The entry is the full URL. The token fragment begins with "&", so the entry must
                // already contain a query string. For example, "a.json?v=3" with token "k" becomes
                // "a.json?v=3&unauth_token=k".
                string url = language;

                if (unauthToken != null)
                {
                    url += UnauthTokenParameter + unauthToken;
                }

                var header = new Dictionary<string, string>() {
                    { "Content-Type", "application/json" }
                };
                
                // ObserveOn moves the result onto Unity's main thread using a scheduler that
                // ignores Time.timeScale. This keeps the callbacks, which may touch Unity objects,
                // running even while the game is paused.
                IObservable<string> req = ObservableWWW.Get(url, header)
                                            .ObserveOn(Scheduler.MainThreadIgnoreTimeScale);

                requests.Add(req);
                listUrlFiles.Add(url);
            }

            // WhenAll yields the bodies in the order the requests were added. Since listUrlFiles
            // is filled in the same loop, index i of both arrays refers to the same file. If any
            // request errors, the error path runs instead of onSuccess.
            Observable.WhenAll(requests)
                    .Subscribe(
                        arrDataLanguages => {
                            onSuccess?.Invoke(listUrlFiles.ToArray(), arrDataLanguages);
                        },
                        error => {
                            onFailure?.Invoke(error);
                        }
                    );
        }

        protected override void ConfigureClass() { }

        #region User

        /// <summary>
        /// JsonUtility writes these public fields under their exact names, so the server receives
        /// lower-case keys email, name, birthday, gender and password.
        /// </summary>
        [Serializable]
        public class UserRegisterRequest
        {
            public string email;
            public string name;
            public string birthday;
            public string gender;
            public string password;
        }

        /// <summary>
        /// Creates an account by POSTing the form to ApiUrl + "cognito/signin" with the shared
        /// header. The reply's status field selects success, and its code field distinguishes an
        /// existing username from other failures.
        /// </summary>
        public void UserRegister(UserForm form, Action<RegisterResponse> onSuccess, Action<RegisterError> onFailure = null)
        {
            string url = ApiUrl + "cognito/signin";
            var header = RequestHeader;
            string postData = string.Empty;

            // Birthday is built as a DateTime and formatted, so day 7, month 3, year 1990 is sent
            // as "1990-03-07". An impossible date such as 30 February makes the DateTime
            // constructor throw before any request is sent.
            postData = JsonUtility.ToJson(new UserRegisterRequest
            {
                email = form.Email,
                password = form.Password,
                gender = form.Information.gender,
                name = form.Information.name,
                birthday = new System.DateTime(form.Information.birth_Year, form.Information.birth_Month, form.Information.birth_Day).ToString("yyyy-MM-dd")
            });

            PostWebRequest(url, header, postData, delegate (string _responseJson) {
                SimpleJSON.JSONNode userParsedNode = SimpleJSON.JSON.Parse(_responseJson);
                bool status = userParsedNode["status"].AsBool;

                if (status)
                {
                    RegisterResponse userRegisterResp = new RegisterResponse(true, true, RegisterError.None);
                    onSuccess?.Invoke(userRegisterResp);
                }
                else
                {
                    Debug.Log("#WEB-SERVICES# REGISTER Response Error: " + _responseJson);

                    // Only the exact code "UsernameExistsException" maps to UserAlreadyExist. Any
                    // other failing reply becomes Unknown.
                    if (userParsedNode["code"].Value == "UsernameExistsException")
                    {
                        onFailure?.Invoke(RegisterError.UserAlreadyExist);
                    }
                    else
                    {
                        onFailure?.Invoke(RegisterError.Unknown);
                    }
                }
            }, delegate (string error) {

                // A transport failure, as opposed to a reply with status false, is reported as
                // InternetError.
                Debug.Log("#WEB-SERVICES# REGISTER Response Error: " + error);
                RegisterResponse userRegisterResp = new RegisterResponse(false, false, RegisterError.InternetError);
                onFailure?.Invoke(RegisterError.InternetError);
            });
        }

        /// <summary>
        /// Body for UserLogin. The password field holds the salted SHA-1 hash, and device_id comes
        /// from GameManagerSingleton rather than from _deviceId.
        /// </summary>
        [Serializable]
        class UserLoginRequest
        {
            public string email;
            public string password;
            public string device_id;
        }

        /// <summary>
        /// Body for FacebookLogin. Field names are capitalized, so the JSON keys are Id, Email,
        /// Name, Birthday and Gender.
        /// </summary>
        [Serializable]
        public class FbLoginRequest
        {
            public string Id;
            public string Email;
            public string Name;
            public string Birthday;
            public string Gender;
        }

        /// <summary>
        /// Logs in with email and password. On success it stores the returned tokens, puts the ID
        /// token into the shared header and then registers the device. onFinish receives the full
        /// LoginResponse only after RegisterDevice succeeds. Every outcome is reported through
        /// onFinish with a WebServicesException value.
        /// </summary>
        public void UserLogin(string email, string password, Action<LoginResponse, WebServicesException> onFinish)
        {
            string url = ApiUrl + "user/login";
            var header = RequestHeader;
            string postData = string.Empty;

            // The password is hashed together with PasswordSalt. For example, the password "abc"
            // is hashed as "abc_lansatoapp".
            string passwordEncrypted = Crypter.GetSha1Hash(password + PasswordSalt);

            postData = JsonUtility.ToJson(new UserLoginRequest
            {
                email = email,
                password = passwordEncrypted,
                device_id = GameManagerSingleton.Instance.DeviceId
            });

            PostWebRequest(url, header, postData, delegate (string _responseJson) {
                EvvaRo.UserResponse response = EvvaRo.UserResponse.FromJson(_responseJson);

                if (response.Status)
                {
                    EvvaRo.User userData = response.Data.User;

                    // Tokens are kept on this object. The ID token is then pushed into the shared
                    // header so that RegisterDevice and later calls authenticate with it.
                    _awsIdToken = response.Data.IdToken;
                    _awsAccessToken = response.Data.AccessToken;
                    _awsRefreshToken = response.Data.RefreshToken;

                    // This has to come before RegisterDevice, which builds its request from
                    // RequestHeader. Without it the device call would carry the previous or empty
                    // token.
                    UpdateRequestHeader(_awsIdToken);

                    // RegisterDevice is given an onFailure handler here, so any failing device
                    // reply goes to that handler. The limit and email-update branches inside
                    // RegisterDevice run only when no handler is passed.
                    RegisterDevice(email, delegate() {
                        LoginResponse userLoginResponse = new LoginResponse(
                            userData.Id,
                            response.Data.IdToken,
                            response.Data.AccessToken,
                            response.Data.User.Authorized,
                            true,
                            userData.Verified,
                            response.Data.RefreshToken,
                            userData.ItemId,
                            true,
                            ""
                        )
                        {
                            User = userData,
                            UserSettings = response.Data.Settings,
                            UserProfiles = response.Data.Profiles
                        };
                        // The email typed by the user overrides whatever email the server returned
                        // on the user object.
                        userLoginResponse.User.Email = email;

                        onFinish?.Invoke(userLoginResponse, WebServicesException.None);
                    }, delegate (EvvaRo.Response ex) {
                        // Any RegisterDevice failure, whatever its code, is reported to the caller
                        // as ExceededUsers and no login result is returned.
                        onFinish?.Invoke(null, WebServicesException.ExceededUsers);
                    });
                }
                else
                {
                    // Errors are matched by substring in Message, in this order. The first match
                    // wins, and "exceeded" is compared case-insensitively. A message that matches
                    // none of them becomes NotQualified.
                    if (response.Message.Contains("UserNotFoundException"))
                    {
                        onFinish?.Invoke(null, WebServicesException.UserNotFoundException);
                    }
                    else if (response.Message.Contains("UserNotConfirmedException"))
                    {
                        onFinish?.Invoke(null, WebServicesException.UserNotConfirmedException);
                    }
                    else if (response.Message.Contains("NotAuthorizedException"))
                    {
                        onFinish?.Invoke(null, WebServicesException.NotAuthorizedException);
                    }
                    else if (response.Message.ToLower().Contains("exceeded"))
                    {
                        onFinish?.Invoke(null, WebServicesException.ExceededUsers);
                    }
                    else
                    {
                        onFinish?.Invoke(null, WebServicesException.NotQualified);
                    }
                }

            }, delegate (string error) {
                // A transport failure is also reported as NotQualified, the same value used for
                // unrecognised server errors.
                onFinish?.Invoke(null, WebServicesException.NotQualified);
            });
        }

        /// <summary>
        /// Lists the devices registered for an email. Each item in the reply's data array becomes a
        /// Device. On a 401 error the method refreshes the tokens and calls itself again with the
        /// same callbacks.
        /// </summary>
        public void GetDeviceList(string email, Action<DevicesResponse> onSuccess = null, Action<EvvaRo.Response> onFailure = null)
        {
            string url = ApiUrl + "user/devices-list";
            var header = RequestHeader;
            string postData = string.Empty;

            postData = JsonUtility.ToJson(new GetContentBody2
            {
                email = email
            });

            PostWebRequest(url, header, postData, delegate (string _responseJson) {
                JSONNode response = JSON.Parse(_responseJson);
                // Each attribute of a device item is an object whose value sits under the key "S",
                // so DeviceId is read from data[i]["DeviceId"]["S"]. An empty data array produces
                // a DevicesResponse with no devices.
                JSONNode data = response["data"].AsArray;

                DevicesResponse devicesResponse = new DevicesResponse();

                for (int i = 0; i < data.Count; i++)
                {
                    Device device = new Device()
                    {
                        DeviceId = data[i]["DeviceId"]["S"].Value,
                        DeviceModel = data[i]["DeviceModel"]["S"].Value,
                        CreationDate = data[i]["CreationDate"]["S"].Value
                    };
                        
                    devicesResponse.Devices.Add(device);
                }

                onSuccess?.Invoke(devicesResponse);
            }, delegate (string error) {
                // The error string is parsed as JSON. errorCode 401 triggers a refresh, and any
                // other code is copied field by field into a Response for onFailure.
                JSONNode errorResponse = JSON.Parse(error);
                if(errorResponse["errorCode"].AsInt == 401)
                {
                    // A null user makes RefreshIdToken use the current GameManagerSingleton user.
                    // A failed refresh goes straight to this method's onFailure.
                    RefreshIdToken(null, (RefreshIdTokenResponse refreshIdResponse) => {
                        UpdateUserTokens(refreshIdResponse);

                        GetDeviceList(email, onSuccess, onFailure);
                    }, onFailure);
                }
                else
                {
                    EvvaRo.Response response = new EvvaRo.Response()
                    {
                        Message = errorResponse["message"].Value,
                        StatusCode = errorResponse["statusCode"].AsInt,
                        Status = errorResponse["status"].AsBool,
                        ErrorMessage = errorResponse["errorMessage"].Value,
                        ErrorCode = errorResponse["errorCode"].AsInt,
                    };

                    onFailure?.Invoke(response);
                }               
            });
        }

        /// <summary>
        /// Body shared by GetContent and GetScenes, giving the JSON keys platform and version.
        /// </summary>
        private struct GetContentBody
        {
            public string platform;
            public string version;
        }

        /// <summary>
        /// Body with only an email key, used by GetDeviceList and GetUser.
        /// </summary>
        [Serializable]
        private struct GetContentBody2
        {
            public string email;
        }

        /// <summary>
        /// POSTs the email to ApiUrl + "user/get". Success is decided by whether Data was present
        /// in the reply, not by its Status flag. A missing Data produces a "User does not exist"
        /// exception.
        /// </summary>
        public void GetUser(string email, Action<EvvaRo.UserResponse> onSuccess, Action<Exception> onFailure = null)
        {

            string url = ApiUrl + "user/get";
            var header = RequestHeader;
            string postData = string.Empty;

            postData = JsonUtility.ToJson(new GetContentBody2
            {
                email = email
            });

            PostWebRequest(url, header, postData, delegate (string _responseJson) {

                EvvaRo.UserResponse response = EvvaRo.UserResponse.FromJson(_responseJson);
                if (response.Data != null)
                    onSuccess?.Invoke(response);
                else
                    onFailure?.Invoke(new System.Exception("User does not exist on database"));

            }, delegate (string error) {
                onFailure?.Invoke(new System.Exception(error));
            });
        }

        /// <summary>
        /// Body for UpdateDeviceEmail. JsonUtility sends the keys email and deviceId.
        /// </summary>
        [Serializable]
        private struct DeviceEmailRequest
        {
            public string email;
            public string deviceId;
        }

        /// <summary>
        /// Tells the server which email now owns a device ID, using the shared header. On a
        /// successful reply the method parses the response and logs a warning. RegisterDevice calls
        /// it when the server answers with the "updateDeviceEmail" message.
        /// </summary>
        public void UpdateDeviceEmail(string email, string deviceId, Action<EvvaRo.UserResponse> onSuccess, Action<Exception> onFailure = null)
        {

            string url = ApiUrl + "user/device-update-email";
            var header = RequestHeader;
            string postData = string.Empty;

            postData = JsonUtility.ToJson(new DeviceEmailRequest
            {
                email = email,
                deviceId = deviceId
            });

            PostWebRequest(url, header, postData, delegate (string _responseJson) {
                EvvaRo.UserResponse.FromJson(_responseJson);
                Debug.LogWarning("#SERVER# UPDATED " + email + " for deviceID: " + deviceId);
            }, null);
        }

        /// <summary>
        /// Logs in with a Facebook ID. The token is saved in PlayerPrefs under "AUTH_TOKEN_FB", the
        /// request goes to the configured UserFacebookLoginUrl, and the reply's Status chooses
        /// between onSuccess and onFailure, both of which receive the parsed UserResponse.
        /// </summary>
        public void FacebookLogin(string fbId, string fbToken, UserForm form, Action<EvvaRo.UserResponse> onSuccess, Action<EvvaRo.Response> onFailure = null)
        {
            // The token is stored before the request is sent, so it stays in PlayerPrefs even if
            // the login fails.
            PlayerPrefs.SetString("AUTH_TOKEN_FB", fbToken);
            string url = App.Instance.Configuration.Data.UserFacebookLoginUrl;
            string postData = string.Empty;

            FbLoginRequest req = new FbLoginRequest();
            req.Id = fbId;

            // Without a form or its Information, only Id is set and the other fields keep their
            // default values in the body.
            if (form?.Information != null)
            {
                req.Name = form.Information.name;
                req.Email = form.Email;
                req.Birthday = form.Information.Birthday();
                req.Gender = form.Information.gender;
            }

            postData = JsonUtility.ToJson(req);

            // No header is passed, so this request does not carry the shared ID-token header.
            PostWebRequest(url, null, postData, delegate (string _response) {
                EvvaRo.UserResponse response = EvvaRo.UserResponse.FromJson(_response);

                if (response.Status)
                {
                    onSuccess?.Invoke(response);
                }
                else
                {
                    onFailure?.Invoke(response);
                }
            }, null);
        }

        [Serializable]
        private class UserLostPasswordRequest
        {
            public string email;
        }

        /// <summary>
        /// Requests a password reset email. A reply with status true calls onSuccess. Otherwise the
        /// server's message text, or the transport error string, is passed to onFailure.
        /// </summary>
        public void UserLostPassword(string email, Action onSuccess, Action<string> onFailure = null)
        {
            string url = ApiUrl + "user/lost-password";
            var header = RequestHeader;
            string postData = string.Empty;

            postData = JsonUtility.ToJson(new UserLostPasswordRequest
            {
                email = email
            });

            PostWebRequest(url, header, postData, delegate (string _responseJson) {

                Debug.Log("#WEBSERVICES# LOST PASSWORD RESPONSE: " + _responseJson);

                JSONNode _response = SimpleJSON.JSON.Parse(_responseJson);
                bool status = _response["status"].AsBool;

                if (status)
                {
                    onSuccess?.Invoke();
                }
                else
                {
                    // A reply that parses but has status false passes the server's "message" field
                    // to onFailure. This is the same string parameter that receives transport
                    // errors.
                    onFailure?.Invoke(_response["message"].Value);
                }
            }, delegate (string error) {

                onFailure?.Invoke(error);

            });
        }

        public void UserChangePassword(string email, string newPassword, string resetCode, Action onSuccess, Action<Exception> onFailure = null)
        {
        }
        #endregion

        #region Payment

        /// <summary>
        /// Body for RegisterEmail, holding only the email key.
        /// </summary>
        [Serializable]
        private class UserEmailMarketingRequest
        {
            public string email;
            public UserEmailMarketingRequest(string email)
            {
                this.email = email;
            }
        }

        /// <summary>
        /// PUTs the current user's email to the configured marketing URL without the shared header.
        /// Success is decided by Status parsed with JsonUtility, and a false Status passes that
        /// Response to onFailure.
        /// </summary>
        public void RegisterEmail(Action onSuccess = null, Action<EvvaRo.Response> onFailure = null)
        {
            string url = App.Instance.Configuration.Data.UserEmailMarketingUrl;
            string postData = string.Empty;
            postData = JsonUtility.ToJson(new UserEmailMarketingRequest(GameManagerSingleton.Instance.User.Email));

            PutWebRequest(url, null, postData, delegate (string _response) {
                EvvaRo.Response resp = JsonUtility.FromJson<EvvaRo.Response>(_response);

                if (resp.Status)
                {
                    UserPaymentResponse response = JsonUtility.FromJson<UserPaymentResponse>(_response);
                    onSuccess?.Invoke();
                }
                else
                {
                    onFailure?.Invoke(resp);
                }
            }, null);
        }

        /// <summary>
        /// Common fields for a purchase upload. The platform subclasses below set them in their
        /// constructors and add their own store-specific fields.
        /// </summary>
        [Serializable]
        private class UserPaymentRequest
        {
            public string itemId = string.Empty;
            public string platform = string.Empty;
            public string email = string.Empty;
            public string completeReceipt = string.Empty;
            public bool overWrite;
        }

        /// <summary>
        /// Android purchase body. purchase_token carries the Google purchase token that SendReceipt
        /// extracts from the receipt, and completeReceipt carries the whole receipt text.
        /// </summary>
        [Serializable]
        private class AndroidUserPaymentRequest : UserPaymentRequest
        {
            public string purchase_token = string.Empty;
            public bool overwrite;

            public AndroidUserPaymentRequest(string id, string platform, string email, string purchase_token, string completeReceipt = "", bool overwrite = false)
            {
                this.itemId = id;
                this.platform = platform;
                this.email = email;
                this.purchase_token = purchase_token;
                this.completeReceipt = completeReceipt;
                this.overwrite = overwrite;
            }
        }

        /// <summary>
        /// Payment reply shape, adding the updated flag and data.user.authorized to the base
        /// Response.
        /// </summary>
        [Serializable]
        private class UserPaymentResponse : EvvaRo.Response
        {
            public bool updated;
            public Data data;
            [Serializable]
            public class Data
            {
                public User user;

                [Serializable]
                public class User
                {
                    public bool authorized;
                }
            }
        }

        /// <summary>
        /// Body used for every non-Android purchase. The constructor's purchase_token argument is
        /// stored in receipt, and SendReceipt fills it with the Apple Payload. isSandbox defaults
        /// to false.
        /// </summary>
        [Serializable]
        private class iOSUserPaymentRequest : UserPaymentRequest
        {
            public string receipt = string.Empty;
            public bool overwrite;
            public bool isSandbox;

            public iOSUserPaymentRequest(string id, string platform, string email, string purchase_token, string completeReceipt = "", bool overwrite = false, bool isSandbox = false)
            {
                this.itemId = id;
                this.platform = platform;
                this.email = email;
                this.receipt = purchase_token;
                this.completeReceipt = completeReceipt;
                this.overwrite = overwrite;
                this.isSandbox = isSandbox;
            }
        }

        /// <summary>
        /// Outer receipt envelope with Store, TransactionID and Payload. On Android the Payload is
        /// itself a JSON string.
        /// </summary>
        [Serializable]
        private class GooglePurchaseReceipt
        {
            public string Store;
            public string TransactionID;
            public string Payload;
        }

        /// <summary>
        /// Inner Google payload: json holds the purchase data as a string, and signature holds its
        /// signature.
        /// </summary>
        [Serializable]
        private class GooglePayload
        {
            public string json;
            public string signature;
        }

        /// <summary>
        /// Google purchase data parsed from GooglePayload.json. Only purchaseToken is read by
        /// SendReceipt.
        /// </summary>
        [Serializable]
        private class GooglePayloadJson
        {
            public string orderId;
            public string packageName;
            public string productId;
            public int purchaseTime;
            public int purchaseState;
            public string purchaseToken;
            public bool autoRenewing;
        }

        /// <summary>
        /// Receipt envelope for Apple purchases. Its Payload is sent as the receipt field.
        /// </summary>
        [Serializable]
        private class ApplePurchaseReceipt
        {
            public string Store;
            public string TransactionID;
            public string Payload;
        }

        [Serializable]
        private class UserStatusPaymentResponse : EvvaRo.Response
        {
            public bool Authorized;
        }

        /// <summary>
        /// Uploads a store receipt for the current user to the configured payment URL with a PUT
        /// and no header. On Android the purchase token is unwrapped from three nested JSON layers.
        /// A 401 reply, whether it arrives as a reply or as an error, triggers a refresh and a
        /// second call.
        /// </summary>
        public void SendReceipt(string itemId, string receipt, Action onSuccess, Action<EvvaRo.Response> onFailure = null, bool toOverwrite = true)
        {
            Debug.Log("#IAP# SEND RECEIPT from item " + itemId);
            string url = App.Instance.Configuration.Data.UserPaymentUrl;
            string postData = string.Empty;

            // Only Android takes the Google path. Every other runtime platform, including the
            // editor, is sent with the "iOS" body.
            if (Application.platform == RuntimePlatform.Android)
            {
                // The receipt is unwrapped in three steps: the receipt text gives Payload, Payload
                // gives json, and json gives purchaseToken. Each step parses the string produced
                // by the one before it.
                var googlePurchaseReceipt = JsonUtility.FromJson<GooglePurchaseReceipt>(receipt);
                var googlePayload = JsonUtility.FromJson<GooglePayload>(googlePurchaseReceipt.Payload);
                var googlePayloadJson = JsonUtility.FromJson<GooglePayloadJson>(googlePayload.json);

                postData = JsonUtility.ToJson(new AndroidUserPaymentRequest(itemId, "Android", GameManagerSingleton.Instance.User.Email, googlePayloadJson.purchaseToken, receipt, toOverwrite));
            }
            else
            {
                Debug.Log("#IAP# Sending receipt iOS...");
                var applePurchaseReceipt = JsonUtility.FromJson<ApplePurchaseReceipt>(receipt);

                // The Apple Payload goes into the receipt field, the full receipt into
                // completeReceipt, and isSandbox is fixed at false.
                postData = JsonUtility.ToJson(new iOSUserPaymentRequest(itemId, "iOS", GameManagerSingleton.Instance.User.Email, applePurchaseReceipt.Payload, receipt, toOverwrite, false));
            }

            PutWebRequest(url, null, postData, delegate (string _response) {
                EvvaRo.Response resp = JsonConvert.DeserializeObject<EvvaRo.Response>(_response);

                Debug.Log("#IAP# SEND RECEIPT Web request success, status: " + resp.Status.ToString());

                if (resp.Status)
                {
                    var response = JsonConvert.DeserializeObject<UserPaymentResponse>(_response);
                    onSuccess?.Invoke();
                }
                else
                {
                    Debug.Log("#IAP# SEND RECEIPT Web request Error code: " + resp.ErrorCode + " Error: " + resp.ErrorMessage);
                    // A 401 can come back inside a reply that parsed, as well as through the error
                    // path below. Both trigger a refresh followed by a fresh SendReceipt with the
                    // same item and receipt.
                    if (resp.ErrorCode == 401)
                    {
                        RefreshIdToken(null, (RefreshIdTokenResponse refreshIdResponse) => {
                            UpdateUserTokens(refreshIdResponse);

                            SendReceipt(itemId, receipt, onSuccess, onFailure);
                        }, onFailure);
                    }
                    else
                    {
                        Debug.Log("#IAP# SEND RECEIPT Error, call on failure");
                        onFailure?.Invoke(resp);
                    }
                }
            }, delegate (string error) {
                Debug.Log("#IAP# SEND RECEIPT Web request fail");
                // The error string is expected to be a JSON Response, and its ErrorCode decides
                // between refreshing and reporting to onFailure.
                EvvaRo.Response resp = JsonConvert.DeserializeObject<EvvaRo.Response>(error);

                if (resp.ErrorCode == 401)
                {
                    RefreshIdToken(null, (RefreshIdTokenResponse refreshIdResponse) => {
                        UpdateUserTokens(refreshIdResponse);

                        SendReceipt(itemId, receipt, onSuccess, onFailure);
                    }, onFailure);
                }
                else
                {
                    onFailure?.Invoke(resp);
                }
            });
        }

        /// <summary>
        /// Reports the subscription state from a UserResponse the caller already holds. A true
        /// Status passes Data.User.Authorized to onSuccess. If onFailure is null, a failing
        /// response produces no callback and no refresh.
        /// </summary>
        public void CheckSubscription(UserResponse userResponse, Action<bool> onSuccess = null, Action<EvvaRo.Response> onFailure = null) {
            if (userResponse.Status)
            {
                onSuccess(userResponse.Data.User.Authorized);
            }
            else {

                if (onFailure != null)
                {
                    //User Unauhotirized
                    if (userResponse.ErrorCode == 401)
                    {
                        RefreshIdToken(null, (RefreshIdTokenResponse refreshIdResponse) => {
                            UpdateUserTokens(refreshIdResponse);
                            string token = null;
                            // After refreshing, the string overload is called, so the user is
                            // fetched again from the server instead of the stale response being
                            // reread.
                            CheckSubscription(token, onSuccess, onFailure);
                        }, onFailure);
                    }
                    else
                    {
                        onFailure(userResponse);
                    }
                }
            }
        }

        /// <summary>
        /// Fetches the current user by email and reports whether they are authorized. The token
        /// parameter is only passed along to retries. GetUser is given no failure callback, so a
        /// transport error or a reply without Data ends without calling either callback.
        /// </summary>
        public void CheckSubscription(string token = null, Action<bool> onSuccess = null, Action<EvvaRo.Response> onFailure = null)
        {
            GetUser(GameManagerSingleton.Instance.User.Email, delegate (EvvaRo.UserResponse simpleResponse) {
                if (simpleResponse.Status)
                {
                    if (simpleResponse.Data.User.Authorized)
                    {
                        // For an authorized user, the server's ItemId is copied to the local user
                        // and the user form is saved to PlayerPrefs, so the purchased item
                        // survives a restart.
                        GameManagerSingleton.Instance.User.ItemId = simpleResponse.Data.User.ItemId;
                        Debug.Log("#IAP# itemId setted to local user: " + GameManagerSingleton.Instance.User.ItemId);
                        GameManagerSingleton.Instance.SavePlayerPrefsUserForm();
                    }

                    // onSuccess receives the Authorized flag whether it is true or false. Only a
                    // false Status takes the failure path.
                    onSuccess(simpleResponse.Data.User.Authorized);
                }
                else
                {
                    if (onFailure != null)
                    {
                        //User Unauhotirized
                        if (simpleResponse.ErrorCode == 401)
                        {
                            RefreshIdToken(null, (RefreshIdTokenResponse refreshIdResponse) => {

                                UpdateUserTokens(refreshIdResponse);

                                CheckSubscription(token, onSuccess, onFailure);

                            }, onFailure);
                        }
                        else
                        {
                            onFailure(simpleResponse);
                        }
                    }
                }
            }, null);
        }
        #endregion

        #region User

        [Serializable]
        private class GetUserSettingsResponse : EvvaRo.Response
        {
            public UserSettings settings;
        }

        [Serializable]
        private class UpdateUserSettingsRequest
        {
            public string auth_token;
            public UserSettings settings;

            public UpdateUserSettingsRequest(string token, UserSettings settings) {
                this.auth_token = token;
                this.settings = settings;
            }
        }

        [Serializable]
        private class UpdateUserSettingsResponse : EvvaRo.Response
        {
            public string email;
            public UserSettings settings;
            public bool updated;
        }

        /// <summary>
        /// GETs the user's settings with the token in the query string and the shared header. A
        /// true Status passes response.settings to onSuccess. A 401 reply triggers a refresh and
        /// retry, but only when onFailure is set.
        /// </summary>
        public void GetUserSettings(string token, Action<UserSettings> onSuccess = null, Action<EvvaRo.Response> onFailure = null)
        {
            string urlConfig = App.Instance.Configuration.Data.UserSettingsUrl;
            string paramToken = "?token=";
            // Example: a token "abc" gives UserSettingsUrl + "?token=abc".
            string url = urlConfig + paramToken + token;

            var header = RequestHeader;

            GetWebRequest(url, header, delegate (string _response) {
                GetUserSettingsResponse response = JsonConvert.DeserializeObject<GetUserSettingsResponse>(_response);

                if (response.Status)
                {
                    onSuccess?.Invoke(response.settings);
                }
                else
                {
                    if (onFailure != null)
                    {
                        //User Unauhotirized
                        if (response.ErrorCode == 401)
                        {
                            RefreshIdToken(null, (RefreshIdTokenResponse refreshIdResponse) => {

                                UpdateUserTokens(refreshIdResponse);

                                GetUserSettings(token, onSuccess, onFailure);
                            }, onFailure);
                        }
                        else
                        {
                            onFailure(response);
                        }
                    }
                }
            }, delegate (string error) {
                Debug.LogError("#WEB-SERVICE# Error on get settings " + error);
                // A transport error becomes a Response with ErrorCode -1, a code that the 401
                // checks elsewhere do not treat as a reason to refresh.
                onFailure?.Invoke(new EvvaRo.Response() { ErrorMessage = error, ErrorCode = -1, Status = false });
                return;
            });
        }

        /// <summary>
        /// PUTs settings to the configured URL with the shared header. A null settings argument
        /// means the GameManagerSingleton's current settings are sent.
        /// </summary>
        public void UpdateUserSettings(UserSettings settings = null, Action onSuccess = null, Action<EvvaRo.Response> onFailure = null)
        {
            string url = App.Instance.Configuration.Data.UpdateUserSettingsUrl;
            string postData = string.Empty;

            if (settings == null)
                settings = GameManagerSingleton.Instance.UserSettings;

            // An empty UserId is filled from the current user. This writes into the settings
            // object itself, so the caller's instance is changed too.
            if (string.IsNullOrEmpty(settings.UserId))
                settings.UserId = GameManagerSingleton.Instance.User.UserId;

            postData = UserSettings.ToJson(settings);

            var header = RequestHeader;

            PutWebRequest(url, header, postData, delegate (string _response) {
                EvvaRo.Response simpleResponse = JsonUtility.FromJson<EvvaRo.Response>(_response);

                if (simpleResponse.Status)
                {
                    onSuccess?.Invoke();
                }
                else
                {
                    if (onFailure != null)
                    {
                        //User Unauhotirized
                        if (simpleResponse.ErrorCode == 401)
                        {
                            // This refresh branch writes the new tokens inline, doing the same
                            // work as UpdateUserTokens, before resending the same settings object.
                            RefreshIdToken(null, (RefreshIdTokenResponse refreshIdResponse) => {
                                UserForm user = GameManagerSingleton.Instance.User;
                                user.IdToken = refreshIdResponse.data.id_token;
                                user.AccessToken = refreshIdResponse.data.access_token;
                                user.RefreshToken = refreshIdResponse.data.refresh_token;
                                UpdateRequestHeader(user.IdToken);

                                UpdateUserSettings(settings, onSuccess, onFailure);
                            }, onFailure);
                        }
                        else
                        {
                            onFailure(simpleResponse);
                        }
                    }
                }
            }, delegate (string error) {
                // Parsing the error is wrapped in try, because the error string may not be JSON.
                // If parsing throws, onFailure is called with null.
                try {
                    EvvaRo.Response response = JsonConvert.DeserializeObject<EvvaRo.Response>(error);
                    //User Unauhotirized
                    if (response.ErrorCode == 401)
                    {
                        RefreshIdToken(null, (RefreshIdTokenResponse refreshIdResponse) => {

                            UpdateUserTokens(refreshIdResponse);

                            UpdateUserSettings(settings, onSuccess, onFailure);
                        }, onFailure);
                    }
                    else
                    {
                        onFailure?.Invoke(response);
                    }
                }
                catch {
                    onFailure?.Invoke(null);
                }
            });
        }

        [Serializable]
        private class GetUserProfilesResponse : EvvaRo.Response
        {
            public List<EvvaRo.Profile> profiles;
        }

        /// <summary>
        /// GETs the profile list for the current user's UserId with the shared header. The reply is
        /// parsed with JsonUtility into GetUserProfilesResponse, and a 401 on either path triggers
        /// a refresh and retry.
        /// </summary>
        public void GetUserProfiles(string token, Action<List<EvvaRo.Profile>> onSuccess = null, Action<EvvaRo.Response> onFailure = null)
        {
            // Example: UserId "42" gives UserProfilesUrl + "/42". The token parameter is not part
            // of the URL and is only passed to retries.
            string url = App.Instance.Configuration.Data.UserProfilesUrl + "/" + GameManagerSingleton.Instance.User.UserId;
            var header = RequestHeader;

            GetWebRequest(url, header, delegate (string _response) {
                GetUserProfilesResponse response = JsonUtility.FromJson<GetUserProfilesResponse>(_response);

                if (response.Status)
                {
                    onSuccess?.Invoke(response.profiles);
                }
                else
                {
                    if (onFailure != null)
                    {
                        //User Unauhotirized
                        if (response.ErrorCode == 401)
                        {
                            RefreshIdToken(null, (RefreshIdTokenResponse refreshIdResponse) => {
                                UserForm user = GameManagerSingleton.Instance.User;
                                user.IdToken = refreshIdResponse.data.id_token;
                                user.AccessToken = refreshIdResponse.data.access_token;
                                user.RefreshToken = refreshIdResponse.data.refresh_token;
                                UpdateRequestHeader(user.IdToken);

                                GetUserProfiles(token, onSuccess, onFailure);
                            }, onFailure);
                        }
                        else
                        {
                            onFailure(response);
                        }
                    }
                }
            }, delegate (string error) {
                // The error string is parsed as a Response, and a 401 code leads to a refresh
                // followed by the same call again.
                EvvaRo.Response response = JsonConvert.DeserializeObject<EvvaRo.Response>(error);
                //User Unauhotirized
                if (response.ErrorCode == 401)
                {
                    RefreshIdToken(null, (RefreshIdTokenResponse refreshIdResponse) => {

                        UpdateUserTokens(refreshIdResponse);

                        GetUserProfiles(token, onSuccess, onFailure);
                    }, onFailure);
                }
                else
                {
                    onFailure(response);
                }

            });
        }

        [Serializable]
        private class UpdateUserProfileRequest
        {
            public EvvaRo.Profile[] profiles;
            public UpdateUserProfileRequest(EvvaRo.Profile[] profiles)
            {
                this.profiles = profiles;
            }
        }

        [Serializable]
        private class UpdateUserProfileResponse : EvvaRo.Response
        {
            public string email;
            public List<EvvaRo.Profile> profiles;
            public bool updated;
        }

        /// <summary>
        /// POSTs the full profile list to ApiUrl + "user/profiles/". Passing null sends the current
        /// user's Profiles. A 401 on either path refreshes the tokens and retries.
        /// </summary>
        public void UpdateUserProfiles(List<EvvaRo.Profile> profiles = null, Action onSuccess = null, Action<EvvaRo.Response> onFailure = null)
        {
            // The method returns without sending anything, and without calling either callback,
            // while the current user is not IsComplete.
            if (!GameManagerSingleton.Instance.User.IsComplete)
                return;

            if (profiles == null)
                profiles = GameManagerSingleton.Instance.User.Profiles;

            // An empty list also ends the call silently, so neither onSuccess nor onFailure runs.
            if (profiles.Count == 0)
                return;

            string url = ApiUrl + "user/profiles/";
            string postData = string.Empty;

            // Newtonsoft serializes the list as an array under "profiles", giving
            // {"profiles":[...]}.
            postData = JsonConvert.SerializeObject(new UpdateUserProfileRequest(profiles.ToArray()));

            var header = RequestHeader;

            PostWebRequest(url, header, postData, delegate (string _response) {
                EvvaRo.Response simpleResponse = JsonConvert.DeserializeObject<EvvaRo.Response>(_response);

                if (simpleResponse.Status)
                {
                    onSuccess?.Invoke();
                }
                else
                {
                    //User Unauhotirized
                    if (simpleResponse.ErrorCode == 401)
                    {
                        RefreshIdToken(null, (RefreshIdTokenResponse refreshIdResponse) => {

                            UpdateUserTokens(refreshIdResponse);

                            // The retry receives the list chosen above, so a call made with null
                            // still resends the same list object it resolved before the refresh.
                            UpdateUserProfiles(profiles, onSuccess, onFailure);
                        }, onFailure);
                    }
                    else
                    {
                        onFailure?.Invoke(simpleResponse);
                    }
                }
            }, delegate (string error) {
                Debug.LogError("#WEB SERVICE# UpdateUserProfiles error, " + error);
                EvvaRo.Response response = JsonConvert.DeserializeObject<EvvaRo.Response>(error);
                //User Unauhotirized
                if (response.ErrorCode == 401)
                {
                    RefreshIdToken(null, (RefreshIdTokenResponse refreshIdResponse) => {

                        UpdateUserTokens(refreshIdResponse);

                        UpdateUserProfiles(profiles, onSuccess, onFailure);
                    }, onFailure);
                }
                else
                {
                    onFailure?.Invoke(response);
                }
            });
        }

        /// <summary>
        /// Body identifying one profile by its owner userId and its own id.
        /// </summary>
        [Serializable]
        private class RemoveUserProfileRequest
        {
            public string userId;
            public string id;
            public RemoveUserProfileRequest(string userId, string id)
            {
                this.userId = userId;
                this.id = id;
            }
        }

        [Serializable]
        private class RemoveUserProfileResponse
        {
            public EvvaRo.Profile Attributes;
        }

        /// <summary>
        /// POSTs the profile's UserId and Id to ApiUrl + "user/profiles/remove" with the shared
        /// header. Like UpdateUserProfiles, it returns silently while the user is not IsComplete,
        /// and it refreshes and retries on 401.
        /// </summary>
        public void RemoveUserProfile(EvvaRo.Profile profile, Action onSuccess = null, Action<EvvaRo.Response> onFailure = null)
        {
            if (!GameManagerSingleton.Instance.User.IsComplete)
                return;

            string url = ApiUrl + "user/profiles/remove";
            string postData = string.Empty;

            postData = JsonConvert.SerializeObject(new RemoveUserProfileRequest(profile.UserId, profile.Id));

            var header = RequestHeader;

            PostWebRequest(url, header, postData, delegate (string _response) {
                EvvaRo.Response simpleResponse = JsonConvert.DeserializeObject<EvvaRo.Response>(_response);

                if (simpleResponse.Status)
                {
                    onSuccess?.Invoke();
                }
                else
                {
                    if (onFailure != null)
                    {
                        //User Unauhotirized
                        if (simpleResponse.ErrorCode == 401)
                        {
                            RefreshIdToken(null, (RefreshIdTokenResponse refreshIdResponse) => {

                                UpdateUserTokens(refreshIdResponse);

                                RemoveUserProfile(profile, onSuccess, onFailure);
                            }, onFailure);
                        }
                        else
                        {
                            onFailure(simpleResponse);
                        }
                    }
                }
            }, delegate (string error) {
                EvvaRo.Response response = JsonConvert.DeserializeObject<EvvaRo.Response>(error);
                //User Unauhotirized
                if (response.ErrorCode == 401)
                {
                    RefreshIdToken(null, (RefreshIdTokenResponse refreshIdResponse) => {

                        UpdateUserTokens(refreshIdResponse);

                        RemoveUserProfile(profile, onSuccess, onFailure);
                    }, onFailure);
                }
                else
                {
                    onFailure(response);
                }
            });
        }

        /// <summary>
        /// Body with email, deviceId and deviceModel. Logout sends it with an empty model, and
        /// RegisterDevice sends it with the name and model of the device.
        /// </summary>
        [Serializable]
        private class LogoutRequest
        {
            public string email;
            public string deviceId;
            public string deviceModel;

            public LogoutRequest(string email, string device_id, string device_model)
            {
                this.email = email;
                this.deviceId = device_id;
                this.deviceModel = device_model;
            }
        }

        /// <summary>
        /// POSTs the current user's email and device ID to the configured logout URL. A 401
        /// triggers a refresh and a new Logout. When a failing reply arrives and onFailure is null,
        /// the server's message is only logged.
        /// </summary>
        public void Logout(Action onSuccess, Action<EvvaRo.Response> onFailure = null)
        {
            string url = string.Empty;
            string postData = string.Empty;

            url = App.Instance.Configuration.Data.UsersLogoutUrl;

            // Uses the same "n/a" test as Start, but falls back to an empty string instead of a
            // fixed name.
            string deviceId = ("n/a" != SystemInfo.deviceUniqueIdentifier) ? SystemInfo.deviceUniqueIdentifier : string.Empty;

            postData = JsonConvert.SerializeObject(new LogoutRequest(GameManagerSingleton.Instance.User.Email, deviceId, ""));

            var header = RequestHeader;

            PostWebRequest(url, header, postData, delegate (string _response) {
                EvvaRo.Response simpleResponse = JsonConvert.DeserializeObject<EvvaRo.Response>(_response);

                if (simpleResponse.Status)
                {
                    onSuccess?.Invoke();
                }
                else
                {
                    // The return below skips the error log whenever a failure handler exists, so
                    // the log is reached only when onFailure is null.
                    if (onFailure != null)
                    {
                        //User Unauhotirized
                        if (simpleResponse.ErrorCode == 401)
                        {
                            RefreshIdToken(null, (RefreshIdTokenResponse refreshIdResponse) => {
                                UserForm user = GameManagerSingleton.Instance.User;

                                user.IdToken = refreshIdResponse.data.id_token;
                                user.AccessToken = refreshIdResponse.data.access_token;
                                user.RefreshToken = refreshIdResponse.data.refresh_token;

                                UpdateRequestHeader(user.IdToken);

                                Logout(onSuccess, onFailure);
                            }, onFailure);
                        }
                        else
                        {
                            onFailure(simpleResponse);
                        }
                        return;
                    }
                    Debug.LogErrorFormat("#SERVER# There was an error during Logout: {0}", simpleResponse.Message);
                }
            }, delegate (string error) {
                EvvaRo.Response response = JsonConvert.DeserializeObject<EvvaRo.Response>(error);
                //User Unauhotirized
                if (response.ErrorCode == 401)
                {
                    RefreshIdToken(null, (RefreshIdTokenResponse refreshIdResponse) => {

                        UpdateUserTokens(refreshIdResponse);

                        Logout(onSuccess, onFailure);
                    }, onFailure);
                }
                else
                {
                    onFailure(response);
                }
            });
        }

        /// <summary>
        /// Returns the platform device identifier, or an empty string when Unity reports "n/a".
        /// This matches the device ID that Logout and RegisterDevice send.
        /// </summary>
        public string GetDevideId()
        {
            if ("n/a" != SystemInfo.deviceUniqueIdentifier)
            {
                return SystemInfo.deviceUniqueIdentifier;
            }
            else
            {
                return "";
            }
        }
        /// <summary>
        /// Registers this device for an email at the configured URL with the shared header.
        /// UserLogin calls it right after storing the new tokens. A 401 refreshes and retries. A
        /// failing reply with no onFailure is examined for two exact server messages.
        /// </summary>
        public void RegisterDevice(string email, Action onSuccess, Action<EvvaRo.Response> onFailure = null)
        {
            string url = string.Empty;
            string postData = string.Empty;

            url = App.Instance.Configuration.Data.UsersRegisterDeviceUrl;

            string deviceId = ("n/a" != SystemInfo.deviceUniqueIdentifier) ? SystemInfo.deviceUniqueIdentifier : string.Empty;
            Debug.Log("#DEVICEMODEL# " + SystemInfo.deviceName + " " + SystemInfo.deviceModel);
            // The model is sent as device name and model separated by a space. The fallback on the
            // next lines applies only when both values are null, not when just one is.
            var deviceModel = SystemInfo.deviceName + " " + SystemInfo.deviceModel;
            if(SystemInfo.deviceName == null && SystemInfo.deviceModel == null) {
                deviceModel = "nao_identificado";
            }
            postData = JsonConvert.SerializeObject(new LogoutRequest(email, deviceId, deviceModel));

            var header = RequestHeader;

            PostWebRequest(url, header, postData, delegate (string _response) {
                EvvaRo.Response simpleResponse = JsonConvert.DeserializeObject<EvvaRo.Response>(_response);

                if (simpleResponse.Status)
                {
                    onSuccess?.Invoke();
                }
                else
                {
                    // With a failure handler present, a non-401 failure goes to the handler and
                    // the method returns. The loading and message handling that follows runs only
                    // when onFailure is null.
                    if (onFailure != null)
                    {
                        //User Unauhotirized
                        if (simpleResponse.ErrorCode == 401)
                        {
                            RefreshIdToken(null, (RefreshIdTokenResponse refreshIdResponse) => {
                                UserForm user = GameManagerSingleton.Instance.User;

                                user.IdToken = refreshIdResponse.data.id_token;
                                user.AccessToken = refreshIdResponse.data.access_token;
                                user.RefreshToken = refreshIdResponse.data.refresh_token;

                                UpdateRequestHeader(user.IdToken);

                                RegisterDevice(email, onSuccess, onFailure);
                            }, onFailure);
                        }
                        else
                        {
                            onFailure(simpleResponse);
                        }
                        return;
                    }
                    // The loading indicator is closed before the messages are checked, so it
                    // closes on every failing reply that reaches this point.
                    NotificationPanelController.Instance
                    .DestroyLoading();
                    Debug.LogErrorFormat("#SERVER# simpleResponse {0} ", simpleResponse );
                    // Messages are compared for exact equality. The limit message opens an error
                    // popup, the device-email message updates the device owner and then reports
                    // success, and any other message is only logged.
                    if (simpleResponse.Message.ToString() == "Error on Register Device limitExceeded"){
                        NotificationPanelController.Instance.DisplayPopupError("Limite de usuários excedido", null);
                    }
                    else if (simpleResponse.Message.ToString() == "Error on Register Device updateDeviceEmail") {
                        // The device already belongs to another email, so ownership is moved to
                        // this email and the registration is treated as successful without waiting
                        // for that update.
                        UpdateDeviceEmail(email, deviceId, null, null);
                        onSuccess?.Invoke();
                    }
                    Debug.LogErrorFormat("#SERVER# Error {0} - There was an error during RegisterDevice: {1}", simpleResponse.StatusCode, simpleResponse.Message);
                }
            }, delegate (string error) {
                try
                {
                    EvvaRo.Response response = JsonConvert.DeserializeObject<EvvaRo.Response>(error);
                    //User Unauhotirized
                    if (response.ErrorCode == 401)
                    {
                        RefreshIdToken(null, (RefreshIdTokenResponse refreshIdResponse) => {

                            UpdateUserTokens(refreshIdResponse);

                            RegisterDevice(email, onSuccess, onFailure);
                        }, onFailure);
                    }
                    else
                    {
                        onFailure(response);
                    }
                }
                catch (Exception ex)
                {
                    // An error string that cannot be parsed is reported as a synthetic
                    // Unauthorized Response with ErrorCode 401 and StatusCode 200. No refresh is
                    // attempted in this case.
                    onFailure(new EvvaRo.Response() { ErrorMessage = " Unauthorized", Message = "Unauthorized", ErrorCode = 401, Status = false, StatusCode = 200 });
                }
            });
        }

        /// <summary>
        /// The body key is accessToken, and ValidateIdToken fills it with the user's IdToken.
        /// </summary>
        [Serializable]
        public class ValidateIdTokenRequest
        {
            public string accessToken;
            public ValidateIdTokenRequest(string accessToken)
            {
                this.accessToken = accessToken;
            }
        }

        /// <summary>
        /// POSTs the user's ID token to ApiUrl + "token/validation". Status decides between
        /// onSuccess and onFailure. No error callback is given for transport failures.
        /// </summary>
        public void ValidateIdToken(UserForm user, Action onSuccess = null, Action<EvvaRo.Response> onFailure = null) 
        {
            string url = string.Empty;
            string postData = string.Empty;

            url = ApiUrl + "token/validation";

            postData = JsonConvert.SerializeObject(new ValidateIdTokenRequest(user.IdToken));

            var header = RequestHeader;

            PostWebRequest(url, header, postData, delegate (string _response) {
                EvvaRo.Response simpleResponse = JsonConvert.DeserializeObject<EvvaRo.Response>(_response);

                if (simpleResponse.Status)
                {
                    onSuccess?.Invoke();
                }
                else
                {
                    onFailure?.Invoke(simpleResponse);
                }
            }, null);
        }

        /// <summary>
        /// Refresh body in which username is the user's email and refreshToken is the stored
        /// refresh token.
        /// </summary>
        [Serializable]
        public class RefreshIdTokenRequest
        {
            public string username;
            public string refreshToken;
            public RefreshIdTokenRequest(string username, string refreshToken)
            {
                this.username = username;
                this.refreshToken = refreshToken;
            }
        }

        /// <summary>
        /// Refresh reply. The snake_case fields of data hold the new ID, access and refresh tokens
        /// that UpdateUserTokens copies onto the user.
        /// </summary>
        [Serializable]
        public class RefreshIdTokenResponse : EvvaRo.Response
        {
            public Data data;
            public class Data
            {
                public string id_token;
                public string access_token;
                public string refresh_token;
            }
        }

        /// <summary>
        /// Exchanges the refresh token for new tokens at ApiUrl + "token/refresh". The caller's
        /// handlers do the storing, through UpdateUserTokens or the inline equivalent, before they
        /// retry their original request.
        /// </summary>
        public void RefreshIdToken(UserForm user, Action<RefreshIdTokenResponse> onSuccess = null, Action<EvvaRo.Response> onFailure = null)
        {
            // A null user means the current GameManagerSingleton user. If there is none, onFailure
            // receives null and no request is sent.
            if (user == null)
            {
                if (GameManagerSingleton.Instance.User == null)
                {
                    onFailure?.Invoke(null);
                    return;
                }

                Debug.Log("#WEB-SERVICES# RefreshIdToken");
                user = GameManagerSingleton.Instance.User;
            }

            string url = string.Empty;
            string postData = string.Empty;

            url = ApiUrl + "token/refresh";

            postData = JsonConvert.SerializeObject(new RefreshIdTokenRequest(user.Email, user.RefreshToken));

            var header = RequestHeader;

            PostWebRequest(url, header, postData, delegate (string _response) {
                // The reply is parsed twice: once as a base Response to read Status, and once as
                // RefreshIdTokenResponse to pass on with the tokens.
                EvvaRo.Response simpleResponse = JsonConvert.DeserializeObject<EvvaRo.Response>(_response);
                RefreshIdTokenResponse response = JsonConvert.DeserializeObject<RefreshIdTokenResponse>(_response);

                if (simpleResponse.Status)
                {
                    onSuccess?.Invoke(response);
                }
                else
                {
                    onFailure?.Invoke(simpleResponse);
                }
            }, delegate (string error) {
                // A transport failure gives ErrorCode -1. Because callers pass their own onFailure
                // here, a failed refresh ends the retry chain.
                onFailure?.Invoke(new EvvaRo.Response() { ErrorMessage = error, ErrorCode = -1, Status = false });
            });
        }

        /// <summary>
        /// Reads the promotion settings from the first element of body.items. The same parser is
        /// used for a live reply and for the copy cached in PlayerPrefs.
        /// </summary>
        PromotionParameters ParsePromotionParam(string json)
        {
            JSONNode root = JSON.Parse(json);
            
            return new PromotionParameters()
            {
                ChanceToShowPromotion = root["body"]["items"][0]["chanceToShowPromotion"].AsInt,
                ShowPromotionDelay = root["body"]["items"][0]["showPromotionDelay"].AsFloat,
                RandomVideos = root["body"]["items"][0]["randomVideos"].AsBool,
            };
        }

        /// <summary>
        /// GETs ApiUrl + "parameters". On success the raw reply is cached, and on a false status or
        /// a transport error the cached copy is used. onFailure runs only when no cached copy
        /// exists.
        /// </summary>
        public void GetPromotionParameters(Action<PromotionParameters> onSuccess = null, Action<string> onFailure = null)
        {
            string url = ApiUrl + "parameters";
            var header = RequestHeader;

            GetWebRequest(url, header, delegate (string _responseJson) {

                Debug.Log("#PROMOTION-PARAMETERS# GetPromotionParameters: " + _responseJson);
                JSONNode _body = SimpleJSON.JSON.Parse(_responseJson)["body"];
                bool status = _body["status"].AsBool;

                if (status)
                {
                    // The raw JSON is cached before parsing, so the next failing call can reuse
                    // exactly this reply through ParsePromotionParam.
                    PlayerPrefs.SetString("PROMOTION_PARAM", _responseJson);
                    onSuccess?.Invoke(ParsePromotionParam(_responseJson));
                    Debug.Log("#PROMOTION-PARAMETERS# GetPromotionParameters SUCCESS");
                }
                else
                {
                    Debug.LogError("#PROMOTION-PARAMETERS# GetPromotionParameters ERROR");
                    // A false body.status is handled like a network error: the cached parameters
                    // are used if present, otherwise a fixed message is passed to onFailure.
                    string localParams = PlayerPrefs.GetString("PROMOTION_PARAM", null);
                    if (string.IsNullOrEmpty(localParams))
                    {
                        onFailure?.Invoke("No promotion params saved locally");
                    } 
                    else
                    {
                        onSuccess?.Invoke(ParsePromotionParam(localParams));
                    }
                }
            },
            delegate (string error)
            {
                Debug.LogError("#PROMOTION-PARAMETERS# GetPromotionParameters Error: " + error);
                // A transport failure takes the same cache fallback, with the error text passed to
                // onFailure when nothing is cached.
                string localParams = PlayerPrefs.GetString("PROMOTION_PARAM", null);
                if (string.IsNullOrEmpty(localParams))
                {
                    onFailure?.Invoke(error);
                }
                else
                {
                    onSuccess?.Invoke(ParsePromotionParam(localParams));
                }
            });
        }

        /// <summary>
        /// Copies refreshed tokens onto the current GameManagerSingleton user and pushes the new ID
        /// token into the shared header, so the retried request authenticates with it. The _aws
        /// token fields are left as they are.
        /// </summary>
        private void UpdateUserTokens(RefreshIdTokenResponse refreshIdResponse)
        {
            UserForm user = GameManagerSingleton.Instance.User;
            user.IdToken = refreshIdResponse.data.id_token;
            user.AccessToken = refreshIdResponse.data.access_token;
            user.RefreshToken = refreshIdResponse.data.refresh_token;

            UpdateRequestHeader(user.IdToken);
        }
        #endregion

        #region Header
        /// <summary>
        /// Creates the header on first use with _awsIdToken as it is at that moment, which may
        /// still be empty. Every later call returns the same dictionary instance, which
        /// UpdateRequestHeader then edits in place.
        /// </summary>
        private Dictionary<string, string> RequestHeader
        {
            get
            {
                if (_requestHeader == null)
                    _requestHeader = new Dictionary<string, string>() {
                    { "Content-Type", "application/json" },
                    { AuthenticationParam, _awsIdToken }
                };

                return _requestHeader;
            }
        }

        /// <summary>
        /// Creates the header if it is missing; otherwise replaces only the token entry. Because
        /// RequestHeader hands out the same instance each time, later requests pick up the new
        /// token.
        /// </summary>
        public void UpdateRequestHeader(string newIdToken)
        {
            if (_requestHeader == null)
            {
                _requestHeader = new Dictionary<string, string>() {
                    { "Content-Type", "application/json" },
                    { AuthenticationParam, newIdToken }
                };
            }
            else
            {
                _requestHeader[AuthenticationParam] = newIdToken;
            }
        }
        #endregion
    }
}
