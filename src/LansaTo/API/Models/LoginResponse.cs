/*
 * Serializable login reply with a login flag, an identity id, a token and a nested LoginCookie.
 */
using System;


namespace LansaTo.API.Models
{
    [Serializable]
    public class LoginResponse
    {
        public bool login;
        public string identityId;
        public string token;
        public LoginCookie Cookie;
    }
}
