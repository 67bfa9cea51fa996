using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

namespace LansaTo.Tests
{
    public class GiftCardTests : IDisposable
    {
        readonly List<string> _log = new List<string>();
        readonly OfferScreens.RedeemCanvasScreen _screen;

        public GiftCardTests()
        {
            TestApp.Reset();
            Application.logMessageReceived += Log;
            _screen = OfferScreens.BuildRedeem();
            EngineHost.Step();
        }

        public void Dispose() => Application.logMessageReceived -= Log;

        void Log(string message, string stack, LogType type) => _log.Add(message);

        void AwaitRefusal(string message)
        {
            TestApp.RunUntil(() => _log.Any(l => l.Contains(message)));
            Assert.False(_screen.Redeem.interactable);
        }

        [Fact]
        public void AValidCodeIsActivatedOnceThenRefusedAsUsed()
        {
            Assert.False(_screen.Redeem.interactable);
            _screen.Type("LANSA00001");
            TestApp.RunUntil(() => _screen.Redeem.interactable);
            Assert.Equal(new Color(0f, 0.59f, 0.89f, 1), _screen.Redeem.image.color);

            _screen.Redeem.onClick.Invoke();
            Assert.False(_screen.Code.interactable);
            TestApp.RunUntil(() => _screen.Code.interactable);
            Assert.Contains("PUT /v1/gift-cards/LANSA00001/activate", StandInServer.Requests);

            _screen.Type("LANSA00001");
            AwaitRefusal("Gift card LANSA00001 was already activated");
            _screen.Close.onClick.Invoke();
            Assert.False(_screen.Code.transform.parent.gameObject.activeSelf);
            Assert.Equal("", _screen.Code.text);
        }

        [Fact]
        public void UnknownAndShortCodesAreRefused()
        {
            _screen.Type("PRESENTE1");
            Assert.False(_screen.Redeem.interactable);
            _screen.Type("ZZZZZ99999");
            AwaitRefusal("Gift card ZZZZZ99999 not found");
            Assert.Equal(new[] { "GET /v1/gift-cards/ZZZZZ99999" }, StandInServer.Requests.Where(r => r.Contains("gift-cards")));
        }
    }
}
