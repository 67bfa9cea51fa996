/*
 * Plain result types for the account calls: a registration outcome with its error kind, the full
 * login result and a list of devices. Values given to the constructors are read-only, while a
 * login's user record, settings and profiles are settable and attached after it is built;
 * LoginManager.TryLogin passes these, with the tokens, on to its saving of the user.
 */
using System.Collections.Generic;
using EvvaRo;

namespace LansaTo.Network
{
    public enum RegisterError
    {
        None,
        UserAlreadyExist,
        InternetError,
        Unknown
    }

    public class RegisterResponse
    {
        public bool Success { get; }
        public bool UserCreated { get; }
        public RegisterError Error { get; }

        public RegisterResponse(bool success, bool userCreated, RegisterError error)
        {
            Success = success;
            UserCreated = userCreated;
            Error = error;
        }
    }

    /// <summary>
    /// What a login gives: the account's tokens and flags, its user record, settings and profiles.
    /// </summary>
    public class LoginResponse
    {
        public string UserId { get; }
        public string IdToken { get; }
        public string AccessToken { get; }
        public bool Authorized { get; }
        public bool Success { get; }
        public bool Verified { get; }
        public string RefreshToken { get; }
        public string ItemId { get; }
        public bool DeviceRegistered { get; }
        public string Message { get; }

        /// <summary>
        /// Settable, unlike the values above, so they can be filled in after construction;
        /// LoginManager.SaveUser copes with null settings or a null profile list.
        /// </summary>
        public User User { get; set; }
        public UserSettings UserSettings { get; set; }
        public List<Profile> UserProfiles { get; set; }

        public LoginResponse(string userId, string idToken, string accessToken, bool authorized, bool success, bool verified,
            string refreshToken, string itemId, bool deviceRegistered, string message)
        {
            UserId = userId;
            IdToken = idToken;
            AccessToken = accessToken;
            Authorized = authorized;
            Success = success;
            Verified = verified;
            RefreshToken = refreshToken;
            ItemId = itemId;
            DeviceRegistered = deviceRegistered;
            Message = message;
        }
    }

    public class DevicesResponse
    {
        /// <summary>
        /// Starts as an empty list and has no setter, so it is never null and callers can add or
        /// iterate without a check.
        /// </summary>
        public List<Device> Devices { get; } = new List<Device>();
    }
}
