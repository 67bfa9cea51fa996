// Stands in for the app's backend accounts: sign-up, login, tokens, devices, settings, profiles, marketing e-mail and payments, in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace StandIn
{
    internal sealed class Account
    {
        public string Id, Email, Name, Birthday, Gender, PasswordHash, FacebookId, ItemId, ValidUntil, CreationDate, LastUpdate;
        public bool Confirmed, Verified, Authorized;
        public JsonObject Settings;
        public List<JsonObject> Profiles = new List<JsonObject>();
        public List<Device> Devices = new List<Device>();
    }

    internal sealed class Device
    {
        public string DeviceId, DeviceModel, CreationDate;
    }

    internal sealed class Session
    {
        public Account Account;
        public string IdToken, AccessToken, RefreshToken;
        public bool Expired;
    }

    /// <summary>
    /// Accounts seeded from data/accounts.json (passwords stored as the app sends them: lowercase hex SHA-1 of
    /// password + "_lansatoapp"). Authenticated routes read the id token from the "Auth" header and answer HTTP 401
    /// {"status":false,"errorCode":401,...} when it is unknown, ended or expired.
    /// </summary>
    internal static class Accounts
    {
        private const string PasswordSalt = "_lansatoapp";
        private const int DeviceLimit = 2;

        private delegate IResult Handler(JsonObject body, Session session, HttpContext context);

        private static readonly object Gate = new object();
        private static readonly Dictionary<string, Account> ByEmail = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
        private static readonly List<Session> Sessions = new List<Session>();
        private static readonly HashSet<string> MarketingEmails = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        static Accounts() => Reset();

        public static void Reset()
        {
            lock (Gate)
            {
                ByEmail.Clear(); Sessions.Clear(); MarketingEmails.Clear();
                foreach (var seed in Data.Load("accounts.json").AsArray().Select(n => n.AsObject()))
                {
                    var account = Create((string)seed["id"], (string)seed["email"], (string)seed["password"], (string)seed["name"],
                        (string)seed["birthday"], (string)seed["gender"], Http.Bool(seed, "confirmed"));
                    account.Authorized = Http.Bool(seed, "authorized");
                    account.ItemId = (string)seed["itemId"];
                    if (account.Authorized) account.ValidUntil = Now(30);
                    foreach (var device in seed["devices"]?.AsArray() ?? new JsonArray())
                        account.Devices.Add(new Device { DeviceId = (string)device["deviceId"], DeviceModel = (string)device["deviceModel"], CreationDate = account.CreationDate });
                }
            }
        }

        public static void ExpireTokens()
        {
            lock (Gate) Sessions.ForEach(s => s.Expired = true);
        }

        public static void Map(WebApplication app)
        {
            Route(app, "POST", "cognito/signin", false, SignUp);
            Route(app, "POST", "user/login", false, Login);
            Route(app, "POST", "user/facebook-login", false, FacebookLogin);
            Route(app, "POST", "user/lost-password", false, LostPassword);
            Route(app, "POST", "token/validation", false, Validate);
            Route(app, "POST", "token/refresh", false, Refresh);
            Route(app, "POST", "user/get", true, GetUser);
            Route(app, "POST", "user/devices-list", true, DevicesList);
            Route(app, "POST", "user/register-device", true, RegisterDevice);
            Route(app, "POST", "user/device-update-email", true, UpdateDeviceEmail);
            Route(app, "POST", "user/logout", true, Logout);
            Route(app, "GET", "user/settings", true, (body, session, context) => Http.Reply(new { status = true, settings = session.Account.Settings }));
            Route(app, "PUT", "user/settings", true, UpdateSettings);
            Route(app, "GET", "user/profiles/{userId}", true, GetProfiles);
            Route(app, "POST", "user/profiles", true, UpdateProfiles);
            Route(app, "POST", "user/profiles/remove", true, RemoveProfile);
            Route(app, "PUT", "user/email-marketing", false, MarketingEmail);
            Route(app, "PUT", "user/payment", false, Payment);
        }

        private static void Route(WebApplication app, string verb, string pattern, bool authenticated, Handler handler) =>
            app.MapMethods(pattern, new[] { verb }, async (HttpContext context) =>
            {
                JsonObject body = await Http.Body(context.Request);
                lock (Gate)
                {
                    Session session = authenticated ? FindSession(context.Request) : null;
                    if (authenticated && session == null)
                        return Http.Reply(new { status = false, message = "Unauthorized", statusCode = 401, errorMessage = "The incoming token is invalid or has expired", errorCode = 401 }, 401);
                    return handler(body, session, context);
                }
            });

        private static Session FindSession(HttpRequest request)
        {
            string token = request.Headers["Auth"].ToString();
            if (string.IsNullOrEmpty(token)) token = request.Headers.Authorization.ToString().Replace("Bearer ", "");
            if (string.IsNullOrEmpty(token)) token = request.Query["token"].ToString();
            return Sessions.FirstOrDefault(s => s.IdToken == token && !s.Expired);
        }

        private static IResult Fail(string message, int code = 400) =>
            Http.Reply(new { status = false, message, statusCode = code, errorMessage = message, errorCode = code });

        private static string Now(int days = 0) => DateTime.UtcNow.AddDays(days).ToString("yyyy-MM-ddTHH:mm:ss.fffZ");

        private static string Hash(string password) => Convert.ToHexStringLower(SHA1.HashData(Encoding.UTF8.GetBytes(password + PasswordSalt)));

        private static string NewToken(string kind) => kind + "-" + Guid.NewGuid().ToString("N");

        private static Account Find(JsonObject body) => ByEmail.GetValueOrDefault(Http.Str(body, "email") ?? "");

        private static Account Create(string id, string email, string password, string name, string birthday, string gender, bool confirmed)
        {
            var account = new Account
            {
                Id = id ?? "user-" + Guid.NewGuid().ToString("N").Substring(0, 12), Email = email, Name = name, Birthday = birthday, Gender = gender,
                PasswordHash = password == null ? null : Hash(password), Confirmed = confirmed, Verified = confirmed, CreationDate = Now(),
            };
            account.LastUpdate = account.CreationDate;
            account.Settings = new JsonObject
            {
                ["BabyMode"] = false, ["AllowedBGM"] = true, ["AllowedSFX"] = true, ["AllowedMobileData"] = false, ["SleepMode"] = false,
                ["SleepTimer"] = 0, ["Tutorial"] = true, ["Filters"] = new JsonArray(), ["UserId"] = account.Id, ["LastUpdate"] = account.CreationDate,
            };
            ByEmail[email] = account;
            return account;
        }

        private static object UserJson(Account a) => new
        {
            a.CreationDate, a.ValidUntil, a.Birthday, a.Gender, a.Verified, a.Authorized, a.Id, a.Email, a.LastUpdate, a.Name, itemId = a.ItemId,
        };

        private static object UserData(Account a, Session s) => new
        {
            user = UserJson(a), settings = a.Settings, profiles = a.Profiles,
            devices = a.Devices.Select(d => new { Platform = "Android", d.CreationDate, d.DeviceId, UserId = a.Id }),
            accessToken = s?.AccessToken, idToken = s?.IdToken, refreshToken = s?.RefreshToken,
        };

        private static IResult LoggedIn(Account account)
        {
            var session = new Session { Account = account, IdToken = NewToken("id"), AccessToken = NewToken("access"), RefreshToken = NewToken("refresh") };
            Sessions.Add(session);
            return Http.Reply(new { status = true, message = "Login successful", data = UserData(account, session) });
        }

        private static IResult SignUp(JsonObject body, Session session, HttpContext context)
        {
            string email = Http.Str(body, "email"), password = Http.Str(body, "password");
            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
                return Http.Reply(new { status = false, code = "InvalidParameterException", message = "E-mail and password are required" });
            if (ByEmail.ContainsKey(email))
                return Http.Reply(new { status = false, code = "UsernameExistsException", message = "An account with the given email already exists." });
            var account = Create(null, email, password, Http.Str(body, "name"), Http.Str(body, "birthday"), Http.Str(body, "gender"), true);
            return Http.Reply(new { status = true, message = "User created", data = new { userConfirmed = true, userSub = account.Id } });
        }

        private static IResult Login(JsonObject body, Session session, HttpContext context)
        {
            var account = Find(body);
            if (account == null) return Fail("UserNotFoundException: User does not exist.");
            if (account.PasswordHash == null || !string.Equals(account.PasswordHash, Http.Str(body, "password"), StringComparison.OrdinalIgnoreCase))
                return Fail("NotAuthorizedException: Incorrect username or password.");
            if (!account.Confirmed) return Fail("UserNotConfirmedException: User is not confirmed.");
            return LoggedIn(account);
        }

        private static IResult FacebookLogin(JsonObject body, Session session, HttpContext context)
        {
            string facebookId = Http.Str(body, "Id"), email = Http.Str(body, "Email");
            if (string.IsNullOrEmpty(facebookId)) return Fail("NotAuthorizedException: Missing Facebook id.");
            var account = ByEmail.Values.FirstOrDefault(a => a.FacebookId == facebookId) ?? ByEmail.GetValueOrDefault(email ?? "");
            if (account == null && string.IsNullOrEmpty(email)) return Fail("UserNotFoundException: Facebook account without e-mail.");
            account ??= Create(null, email, null, Http.Str(body, "Name"), Http.Str(body, "Birthday"), Http.Str(body, "Gender"), true);
            account.FacebookId = facebookId;
            return LoggedIn(account);
        }

        private static IResult LostPassword(JsonObject body, Session session, HttpContext context) =>
            Find(body) is Account account
                ? Http.Reply(new { status = true, message = "A recovery code was sent to " + account.Email })
                : Fail("UserNotFoundException: Username/client id combination not found.");

        private static IResult Validate(JsonObject body, Session session, HttpContext context)
        {
            string token = Http.Str(body, "accessToken");
            return Sessions.Any(s => !s.Expired && (s.IdToken == token || s.AccessToken == token))
                ? Http.Reply(new { status = true, message = "Token is valid" }) : Fail("Token is invalid or has expired", 401);
        }

        private static IResult Refresh(JsonObject body, Session session, HttpContext context)
        {
            string token = Http.Str(body, "refreshToken"), username = Http.Str(body, "username");
            var found = Sessions.FirstOrDefault(s => s.RefreshToken == token && string.Equals(s.Account.Email, username, StringComparison.OrdinalIgnoreCase));
            if (found == null) return Fail("NotAuthorizedException: Invalid Refresh Token");
            found.IdToken = NewToken("id");
            found.AccessToken = NewToken("access");
            found.Expired = false;
            return Http.Reply(new { status = true, data = new { id_token = found.IdToken, access_token = found.AccessToken, refresh_token = found.RefreshToken } });
        }

        private static IResult GetUser(JsonObject body, Session session, HttpContext context) =>
            Find(body) is Account account ? Http.Reply(new { status = true, data = UserData(account, null) }) : Fail("UserNotFoundException: User does not exist.", 404);

        private static IResult DevicesList(JsonObject body, Session session, HttpContext context) =>
            Find(body) is Account account
                ? Http.Reply(new
                {
                    status = true,
                    data = account.Devices.Select(d => new
                    {
                        DeviceId = new { S = d.DeviceId }, DeviceModel = new { S = d.DeviceModel }, CreationDate = new { S = d.CreationDate }, Email = new { S = account.Email },
                    }),
                })
                : Fail("UserNotFoundException: User does not exist.", 404);

        private static IResult RegisterDevice(JsonObject body, Session session, HttpContext context)
        {
            var account = Find(body);
            if (account == null) return Fail("Error on Register Device userNotFound", 404);
            string deviceId = Http.Str(body, "deviceId") ?? "", model = Http.Str(body, "deviceModel") ?? "";
            if (account.Devices.FirstOrDefault(d => d.DeviceId == deviceId) is Device known)
            {
                known.DeviceModel = model;
                return Http.Reply(new { status = true, message = "Device already registered" });
            }
            if (account.Devices.Count >= DeviceLimit) return Fail("Error on Register Device limitExceeded");
            account.Devices.Add(new Device { DeviceId = deviceId, DeviceModel = model, CreationDate = Now() });
            return Http.Reply(new { status = true, message = "Device registered" });
        }

        private static IResult UpdateDeviceEmail(JsonObject body, Session session, HttpContext context)
        {
            var account = Find(body);
            if (account == null) return Fail("UserNotFoundException: User does not exist.", 404);
            string deviceId = Http.Str(body, "deviceId") ?? "";
            if (account.Devices.Any(d => d.DeviceId == deviceId)) return Http.Reply(new { status = true, data = UserData(account, null) });
            if (account.Devices.Count >= DeviceLimit) return Fail("Error on Register Device limitExceeded");
            var previous = ByEmail.Values.SelectMany(a => a.Devices).FirstOrDefault(d => d.DeviceId == deviceId);
            foreach (var other in ByEmail.Values) other.Devices.RemoveAll(d => d.DeviceId == deviceId);
            account.Devices.Add(new Device { DeviceId = deviceId, DeviceModel = previous?.DeviceModel ?? "", CreationDate = Now() });
            return Http.Reply(new { status = true, data = UserData(account, null) });
        }

        private static IResult Logout(JsonObject body, Session session, HttpContext context)
        {
            string deviceId = Http.Str(body, "deviceId");
            (Find(body) ?? session.Account).Devices.RemoveAll(d => d.DeviceId == deviceId);
            Sessions.Remove(session);
            return Http.Reply(new { status = true, message = "Logged out" });
        }

        private static IResult UpdateSettings(JsonObject body, Session session, HttpContext context)
        {
            var account = session.Account;
            var settings = (JsonObject)body.DeepClone();
            Http.Set(settings, "UserId", account.Id);
            account.Settings = settings;
            account.LastUpdate = Now();
            return Http.Reply(new { status = true, email = account.Email, settings, updated = true });
        }

        private static IResult GetProfiles(JsonObject body, Session session, HttpContext context) =>
            (string)context.Request.RouteValues["userId"] == session.Account.Id
                ? Http.Reply(new { status = true, profiles = session.Account.Profiles })
                : Fail("Forbidden: profiles of another user", 403);

        private static IResult UpdateProfiles(JsonObject body, Session session, HttpContext context)
        {
            var account = session.Account;
            // The app sends its whole profile list: the server keeps what it sends.
            account.Profiles.Clear();
            foreach (var profile in (Http.Get(body, "profiles") as JsonArray ?? new JsonArray()).OfType<JsonObject>())
            {
                string id = Http.Str(profile, "Id");
                if (Http.Bool(profile, "Delete")) continue;
                var stored = (JsonObject)profile.DeepClone();
                if (string.IsNullOrEmpty(id)) Http.Set(stored, "id", "profile-" + Guid.NewGuid().ToString("N").Substring(0, 12));
                Http.Set(stored, "userId", account.Id);
                account.Profiles.Add(stored);
            }
            return Http.Reply(new { status = true, email = account.Email, profiles = account.Profiles, updated = true });
        }

        private static IResult RemoveProfile(JsonObject body, Session session, HttpContext context)
        {
            var account = session.Account;
            string userId = Http.Str(body, "userId");
            if (!string.IsNullOrEmpty(userId) && userId != account.Id) return Fail("Forbidden: profile of another user", 403);
            var profile = account.Profiles.FirstOrDefault(p => Http.Str(p, "Id") == Http.Str(body, "id"));
            if (profile == null) return Fail("Profile not found", 404);
            account.Profiles.Remove(profile);
            return Http.Reply(new { status = true, Attributes = profile });
        }

        private static IResult MarketingEmail(JsonObject body, Session session, HttpContext context)
        {
            string email = Http.Str(body, "email");
            if (string.IsNullOrEmpty(email)) return Fail("E-mail is required");
            MarketingEmails.Add(email);
            return Http.Reply(new { status = true, message = "E-mail registered", updated = true });
        }

        private static IResult Payment(JsonObject body, Session session, HttpContext context)
        {
            var account = Find(body);
            if (account == null) return Fail("UserNotFoundException: User does not exist.", 404);
            string itemId = Http.Str(body, "itemId");
            if (string.IsNullOrEmpty(itemId)) return Fail("itemId is required");
            account.Authorized = true;
            account.ItemId = itemId;
            account.ValidUntil = Now(30);
            account.LastUpdate = Now();
            return Http.Reply(new { status = true, message = "Payment registered", updated = true, data = new { user = new { authorized = true } } });
        }
    }
}
