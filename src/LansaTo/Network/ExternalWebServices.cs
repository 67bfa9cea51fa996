/*
 * Checks and activates gift-card codes at an external provider, reducing each reply to a plain
 * success or failure callback. Both public methods put the code into a path template after the
 * base address. They send the request through the inherited GET or PUT helper with one shared
 * header set, then deserialize the reply text into the model. A reply whose Message is null or
 * empty counts as success. Any other message, or a transport or HTTP error, calls the optional
 * failure callback.
 */
using RSG;
using Pelverex.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LansaTo.Network
{
    public class ExternalWebServices : GenericWebServices<ExternalWebServices>
    {
        // Constants
        private const string PELVEREX_AUTHORIZATION_TOKEN = "Bearer YOUR_PELVEREX_API_TOKEN";
        // LANSATO_GIFTCARD_URL points the provider at another server.
        private static readonly string PELVEREX_GIFTCARD_BASEURL = System.Environment.GetEnvironmentVariable("LANSATO_GIFTCARD_URL") ?? "https://gift-card-gift-card-qa.cloudint.pelverex.com/v1/";

        private const string PELVEREX_GIFTCARD_CONSULT_URL = "gift-cards/{0}";
        private const string PELVEREX_GIFTCARD_ACTIVATE_URL = "gift-cards/{0}/activate";

        /// <summary>
        /// Stays null until the header property below first reads it; from then on every request
        /// reuses the same dictionary.
        /// </summary>
        private Dictionary<string, string> _pelverexHeader;

        private void Start()
        {
        }

        public void VerifyGiftCard(string giftCardCode, Action onSuccess, Action onFailure = null)
        {
            // For a code "ABC", format fills "{0}" to give the base address followed by
            // "gift-cards/ABC".
            string url = string.Format(PELVEREX_GIFTCARD_BASEURL + PELVEREX_GIFTCARD_CONSULT_URL, giftCardCode);

            GetWebRequest(url, PelverexHeader, response =>
            {
                var giftCardJSON = JsonConvert.DeserializeObject<PelverexGiftCardModel>(response); // Read giftCard json

                bool isCardValid = string.IsNullOrEmpty(giftCardJSON.Message); // Verify if this code is in system
                if (isCardValid)
                    onSuccess(); // Success, giftcard code is valid!
                else
                    onFailure?.Invoke();
            },
            error =>
            {
                // The error text from the helper is dropped here, so callers cannot tell a network
                // failure from an unknown code.
                onFailure?.Invoke();
            });
        }

        /// <summary>
        /// Activate this giftCard
        /// </summary>
        /// <param name="giftCardCode"></param>
        /// <param name="onSuccess"></param>
        /// <param name="onFailure"></param>
        public void ActivateGiftCard(string giftCardCode, Action onSuccess, Action onFailure = null)
        {
            string url = string.Format(PELVEREX_GIFTCARD_BASEURL + PELVEREX_GIFTCARD_ACTIVATE_URL, giftCardCode);

            // Activation sends an empty string, which the helper turns into a zero-length body
            // under the same headers as the lookup.
            PutWebRequest(url, PelverexHeader, "", response =>
            {
                var giftCardJSON = JsonConvert.DeserializeObject<PelverexGiftCardModel>(response);

                bool isCardValid = string.IsNullOrEmpty(giftCardJSON.Message); // Verify if this code is in system
                if (isCardValid)
                    onSuccess(); // Success, giftcard code is valid and its activated!
                else
                    onFailure?.Invoke();
            },
            error =>
            {
                onFailure?.Invoke();
            });
        }

        /// <summary>
        /// Builds the content-type and authorization headers once and returns the cached instance
        /// afterwards, so a change to this dictionary affects every later request.
        /// </summary>
        private Dictionary<string, string> PelverexHeader { get { return _pelverexHeader ?? (_pelverexHeader = new Dictionary<string, string> { { "Content-Type", "application/json" }, { "Authorization", PELVEREX_AUTHORIZATION_TOKEN } }); } }
    }
}
