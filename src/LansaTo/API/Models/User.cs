/*
 * Serializable user record made only of public string fields: Facebook id and token, email, name,
 * password, birthday, gender and device id.
 */
using System;

namespace LansaTo.API.Models
{
    [Serializable]
    public class User
    {
        public string fb_id;
        public string fb_token;
        public string email;
        public string name;
        public string password;
        public string birthday;
        public string gender;
        public string device_id;
    }
}
