/*
 * Serializable model holding the CloudFront policy, signature and key pair id strings.
 */
using System;


namespace LansaTo.API.Models
{
    [Serializable]
    public class LoginCookie
    {
        public string CloudFrontPolicy;
        public string CloudFrontSignature;
        public string CloudFrontKeyPairId;
    }
}
