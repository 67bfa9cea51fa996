using System.Collections.Generic;
using System.Linq;
using LansaTo.MemoryGame;
using LansaTo.Example;
using UnityEngine;
using Xunit;
using static LansaTo.Tests.GameScenes;

namespace LansaTo.Tests;

public class MemoryGameTests
{
    public MemoryGameTests() => TestApp.Reset();

    Playmat playmat;
    VictoryCanvasController victory;
    GameObject back;

    // The MemoryGame scene: a 4-card and a 6-card board laid out in slots, themes of four sprites.
    void Build()
    {
        Boot.BuildCamera();
        victory = GameParts.Victory();
        back = Obj("Back");
        var particle = Obj("MatchParticles");
        Obj("P0", particle.transform, false); Obj("P1", particle.transform, false);
        var layout = Add<Layout>("Layouts");
        var layouts = new List<LayoutInfo>();
        foreach (int n in new[] { 4, 6 })
        {
            var board = Obj("Board" + n, layout.transform, false);
            for (int i = 0; i < n; i++)
            {
                var card = Obj("Card", Obj("Slot" + i, board.transform, true, typeof(Slot)).transform, true, typeof(Animator), typeof(AudioSource), typeof(TouchScript.Gestures.TapGesture), typeof(Card));
                card.GetComponent<Card>().Set("_flipClip", Clip("flip")).Set("_unflipClip", Clip("unflip")).Set("_victoryClip", Clip("match"));
                Obj("Front", card.transform, true, typeof(SpriteRenderer));
            }
            layouts.Add(new LayoutInfo { Key = n.ToString(), Layout = board });
        }
        layout.Set("_layouts", layouts);
        List<Sprite> Theme(string name) => Enumerable.Range(0, 4).Select(i => Sprite(name + i)).ToList();
        playmat = Obj("Playmat").AddComponent<Playmat>()
            .Set("toys", Theme("toy")).Set("animals", Theme("animal")).Set("park", Theme("park"))
            .Set("cardsContainer", Obj("Cards")).Set("layout", layout).Set("particle", particle)
            .Set("_victoryWindow", victory).Set("backButton", back);
    }

    static Card[] Cards() => Object.FindObjectsOfType<Card>();
    static List<string> Triggers(Card c) => c.GetComponent<Animator>().TriggersSet;

    void WinRound()
    {
        EngineHost.RunFor(2.1f);
        foreach (var pair in Cards().GroupBy(c => c.CardType).ToList())
        {
            foreach (var card in pair) Tap(card);
            EngineHost.RunFor(0.5f);
        }
        TestApp.RunUntil(() => victory.IsOpen, 200);
    }

    [Fact]
    public void NonPairTurnsBackPairsStayOpenAllPairsWinAndTheBoardGrows()
    {
        OpenThroughApp("MemoryGame", Build);
        Assert.False(victory.IsOpen);
        EngineHost.RunFor(2.1f);

        var cards = Cards();
        Assert.Equal(4, cards.Length);
        Assert.All(cards.GroupBy(c => c.CardType), pair => Assert.Equal(2, pair.Count()));
        Assert.Equal(2, cards.Select(c => c.GetComponentInChildren<SpriteRenderer>().sprite).Distinct().Count());

        var first = cards[0];
        var second = cards.First(c => c.CardType != first.CardType);
        Tap(first); Tap(second);
        Tap(cards.First(c => c != first && c != second));  // a third card is refused while two are compared
        EngineHost.RunFor(0.5f);
        Assert.All(new[] { first, second }, c => Assert.Equal(new[] { "Flip", "Mismatch" }, Triggers(c)));
        Assert.Equal(2, cards.Count(c => Triggers(c).Contains("Flip")));

        var mate = cards.First(c => c != first && c.CardType == first.CardType);
        Tap(first); Tap(mate);
        EngineHost.RunFor(0.5f);
        Tap(first);  // a found pair stays open
        Assert.Equal(new[] { "Flip", "Mismatch", "Flip" }, Triggers(first));
        Assert.Contains("match", first.GetComponent<AudioSource>().OneShots.Select(c => c.name));
        Assert.False(victory.IsOpen);

        foreach (var card in cards.Where(c => c.CardType == second.CardType)) Tap(card);
        TestApp.RunUntil(() => victory.IsOpen, 200);
        Assert.False(back.activeSelf);
        Assert.Equal("win", victory.GetComponent<AudioSource>().clip.name);
        EngineHost.RunFor(2f);
        Assert.All(new[] { 0, 1, 2 }, i => Assert.True(victory.transform.Find("StarParticles" + i).gameObject.activeSelf));
        Assert.Contains("doJump", victory.transform.Find("Pimp").GetComponent<Animator>().TriggersSet);

        playmat.KeepPlaying();
        Assert.Equal((false, true, 4), (victory.IsOpen, back.activeSelf, Cards().Length));  // the board grows after two wins
        WinRound();
        playmat.KeepPlaying();
        Assert.Equal(6, Cards().Length);
        Assert.All(Cards().GroupBy(c => c.CardType), pair => Assert.Equal(2, pair.Count()));

        WinRound();
        var finished = playmat;
        victory.GetComponent<VictoryCanvasView>().ResetGameScene();  // replay: the scene starts over
        TestApp.RunUntil(() => playmat != finished && Cards().Length == 4);
        Assert.False(victory.IsOpen);
        Assert.Empty(EngineHost.Exceptions);
    }
}
