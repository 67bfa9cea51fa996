using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace LansaTo.Tests
{
    public class GiftCardTests : IDisposable
    {
        /// <summary>
        /// This holds the text of every Unity log message received while the test runs.
        /// </summary>
        readonly List<string> _log = new List<string>();
        readonly InputField _code;
        readonly Button _redeem;

        /// <summary>The settings' gift-code canvas, opened by its button.</summary>
        public GiftCardTests()
        {
            TestApp.Reset();
            Application.logMessageReceived += Log;
            AccountScreens.Open("Settings");
            AccountScreens.Press("Settings", "RedeemGiftCode");
            EngineHost.Step();
            _code = AccountScreens.Part<InputField>("RedeemCanvas", "Code");
            _redeem = AccountScreens.Part<Button>("RedeemCanvas", "Redeem");
        }

        public void Dispose() => Application.logMessageReceived -= Log;

        void Log(string message, string stack, LogType type) => _log.Add(message);

        /// <summary>
        /// This waits until any log line contains the message, then requires the Redeem button to
        /// be disabled.
        /// </summary>
        void AwaitRefusal(string message)
        {
            TestApp.RunUntil(() => _log.Any(l => l.Contains(message)));
            Assert.False(_redeem.interactable);
        }

        /// <summary>Types the code one character at a time.</summary>
        void Type(string code)
        {
            // The field is cleared first; each append then assigns a new text, so every prefix of
            // the code is set in turn.
            _code.text = "";
            foreach (var c in code) _code.text += c;
        }

        [Fact]
        public void AValidCodeIsActivatedOnceThenRefusedAsUsed()
        {
            Assert.False(_redeem.interactable);
            Type("LANSA00001");
            TestApp.RunUntil(() => _redeem.interactable);
            // An enabled Redeem button shows this blue: RGB 0, 0.59, 0.89.
            Assert.Equal(new Color(0f, 0.59f, 0.89f, 1), _redeem.image.color);

            _redeem.onClick.Invoke();
            // The field is locked while the activation is in progress and unlocked once it ends.
            Assert.False(_code.interactable);
            TestApp.RunUntil(() => _code.interactable);
            Assert.Contains("PUT /v1/gift-cards/LANSA00001/activate", StandInServer.Requests);

            Type("LANSA00001");
            AwaitRefusal("Gift card LANSA00001 was already activated");
            AccountScreens.Press("RedeemCanvas", "Close");
            // Closing hides the canvas and clears the typed code.
            Assert.False(_code.transform.parent.gameObject.activeSelf);
            Assert.Equal("", _code.text);
        }

        [Fact]
        public void UnknownAndShortCodesAreRefused()
        {
            Type("PRESENTE1");
            // The nine-character code leaves Redeem disabled.
            Assert.False(_redeem.interactable);
            Type("ZZZZZ99999");
            AwaitRefusal("Gift card ZZZZZ99999 not found");
            // Only one gift-card request was sent, the GET for the ten-character code, so
            // PRESENTE1 never reached the server.
            Assert.Equal(new[] { "GET /v1/gift-cards/ZZZZZ99999" }, StandInServer.Requests.Where(r => r.Contains("gift-cards")));
        }
    }
}
