/*
 * Plays the memory game through the app. After the tutorial the first board holds two pairs. A
 * wrong pair flips back, a third tap is refused during a comparison, and finding every pair opens
 * the victory canvas with its sound, stars and jump. Next keeps four cards after the first win and
 * deals six after the second. Ten seeded deals must include a sprite ending in _9, and Replay
 * restarts the scene at four cards.
 */
using System.Collections.Generic;
using System.Linq;
using LansaTo.MemoryGame;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static LansaTo.Example.GameParts;
using static LansaTo.Tests.GameScenes;

namespace LansaTo.Tests;

public class MemoryGameTests
{
    public MemoryGameTests() => TestApp.Reset();

    static Card[] Cards() => Object.FindObjectsOfType<Card>();
    /// <summary>
    /// The animator triggers in the order the card set them, which serve as a record of its flips
    /// and mismatches.
    /// </summary>
    static List<string> Triggers(Card c) => c.GetComponent<Animator>().TriggersSet;

    /// <summary>
    /// Waits 2.1 s, as the test does before its first taps on a board. It then taps both cards of
    /// each type, with 0.5 s between pairs, until the victory canvas opens. The groups are built
    /// with ToList before any tap.
    /// </summary>
    static void WinRound(VictoryCanvasController victory)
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
    public void NonPairTurnsBackPairsStayOpenAllPairsWinTheBoardGrowsAndEveryThemeSpriteIsDealt()
    {
        OpenThroughApp("MemoryGame");
        TapThrough(TestApp.Find<MemoryGameTutorialController>());
        var (victory, back) = (TestApp.Find<VictoryCanvasController>(), TestApp.Find<ButtonGoToScene>().gameObject);
        var next = ShellApp.Find<Button>("Next");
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
        // Only the two compared cards were flipped; the refused third card got no Flip trigger.
        Assert.Equal(2, cards.Count(c => Triggers(c).Contains("Flip")));

        var mate = cards.First(c => c != first && c.CardType == first.CardType);
        Tap(first); Tap(mate);
        EngineHost.RunFor(0.5f);
        Tap(first);  // a found pair stays open
        // The second Flip comes from the match with its mate; the later tap adds nothing.
        Assert.Equal(new[] { "Flip", "Mismatch", "Flip" }, Triggers(first));
        Assert.Contains("card_match", first.GetComponent<AudioSource>().OneShots.Select(c => c.name));
        Assert.False(victory.IsOpen);

        foreach (var card in cards.Where(c => c.CardType == second.CardType)) Tap(card);
        TestApp.RunUntil(() => victory.IsOpen, 200);
        Assert.False(back.activeSelf);
        Assert.Equal("win", victory.GetComponent<AudioSource>().clip.name);
        EngineHost.RunFor(2f);
        Assert.All(new[] { 0, 1, 2 }, i => Assert.True(victory.transform.Find("StarParticles" + i).gameObject.activeSelf));
        Assert.Contains("doJump", victory.transform.Find("Pimp").GetComponent<Animator>().TriggersSet);

        next.onClick.Invoke();
        // One win is not enough to grow the board: the next board still has four cards, and Back
        // is shown again.
        Assert.Equal((false, true, 4), (victory.IsOpen, back.activeSelf, Cards().Length));  // the board grows after two wins
        WinRound(victory);
        next.onClick.Invoke();
        Assert.Equal(6, Cards().Length);
        Assert.All(Cards().GroupBy(c => c.CardType), pair => Assert.Equal(2, pair.Count()));

        // Seeding Unity's random generator makes the ten deals below the same on every run.
        Random.InitState(1);
        var dealt = new HashSet<string>();
        // Next is pressed without winning, so each pass deals a fresh board and collects its card
        // types.
        for (int i = 0; i < 10; i++, next.onClick.Invoke()) dealt.UnionWith(Cards().Select(c => c.CardType));
        Assert.Contains(dealt, name => name.EndsWith("_9"));  // a theme's last sprite is dealt too

        WinRound(victory);
        var finished = Playmat.GetPlaymat();
        ShellApp.Find<Button>("Replay").onClick.Invoke();  // the scene starts over
        // Replay loads a new playmat, and the wait ends only when that new one exists with four
        // cards.
        TestApp.RunUntil(() => Playmat.GetPlaymat() != finished && Cards().Length == 4);
        Assert.False(TestApp.Find<VictoryCanvasController>().IsOpen);
        Assert.Empty(EngineHost.Exceptions);
    }
}
