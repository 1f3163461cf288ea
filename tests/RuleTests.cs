/*
 * Checks the rules the gameplay rests on by setting manager fields and calling their methods
 * directly after Load, using reflection for the non-public GetPossiblePatterns. Edge cases are
 * grouped per fact: levels beyond the difficulty table, clamping of lives and progression, pattern
 * validation defaults, pool reuse and growth, buttons pressed in the wrong state, and shop order
 * and purchases.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The rules, branches and error paths the game rests on, related cases grouped.</summary>
public class RuleTests : GameTest
{
    /// <summary>
    /// A short name for the singleton that the rule checks below read and change.
    /// </summary>
    FireworksManager fireworks { get { return FireworksManager.Instance; } }

    [Fact]
    public void ThePerfectHitThresholdFollowsTheTableThenGrowsByOneThenByThree()
    {
        Load();
        // The table has four levels and ends at 6.
        int[] expected = { 4, 13, 68 };
        // Level 1 reads 4 from the table; level 10 gives 13, which is the table's last value 6
        // plus one for each of the seven levels past its last index 3.
        int[] levels = { 1, 10, 55 };
        for (int i = 0; i < levels.Length; i++)
        {
            fireworks.diffLevel = levels[i];
            Assert.Equal(expected[i], fireworks.GetPerfectHitThreshold());
        }
    }

    [Fact]
    public void PatternsComeFromTheLevelAndTheTwoBelowItAndNeverTwiceInARow()
    {
        Load();
        MethodInfo possible = typeof(FireworksManager).GetMethod("GetPossiblePatterns", BindingFlags.Instance | BindingFlags.NonPublic);
        foreach (int level in new[] { 0, 3, 4 })
        {
            fireworks.diffLevel = level;
            var seen = new HashSet<FireworkPattern>();
            FireworkPattern last = FireworkPattern.None;
            // Sixty draws per level are enough for every pattern in the window to turn up while
            // checking that no two draws in a row start with the same pattern.
            for (int i = 0; i < 60; i++)
            {
                var patterns = (List<CustomizedFireworkPattern>)possible.Invoke(fireworks, null);
                Assert.NotEqual(last, patterns[0].pattern);
                last = patterns[0].pattern;
                seen.Add(last);
            }
            // The window runs from two levels below up to the level itself: level 3 covers levels
            // 1 to 3, and level 4, past the four-entry table, covers the whole table from 0 to 3.
            int from = level < fireworks.levels.Length ? System.Math.Max(0, level - 2) : 0;
            int to = System.Math.Min(level, fireworks.levels.Length - 1);
            var window = fireworks.levels.Skip(from).Take(to - from + 1).SelectMany(l => l.patterns).Select(p => p.pattern);
            // The drawn patterns must match the window exactly, with none missing and none from
            // outside it.
            Assert.Equal(window.Distinct().OrderBy(p => p), seen.OrderBy(p => p));
        }
    }

    [Fact]
    public void ValidateMakesDefaultsAndKeepsTheOrderAsLongAsTheCount()
    {
        // An empty pattern list gets a generated name, a perfect threshold of 1 and a fallback
        // pattern of one Normal firework.
        var empty = new DifficultyLevel { patterns = new CustomizedFireworkPattern[0] };
        empty.Validate(2);
        Assert.Equal("Level 2 | 0", empty.name);
        Assert.Equal(1, empty.perfectThreshold);
        Assert.Equal(new[] { FireworkType.Normal }, empty.GetRandomPattern().fireworkOrder);

        // An order shorter than the count of 4 is padded with Normal entries, and the name lists
        // the pattern, the count and one letter per entry.
        var padded = new CustomizedFireworkPattern { pattern = FireworkPattern.Fan, numberOfFireworks = 4, fireworkOrder = { FireworkType.Coin, FireworkType.Bomb } };
        padded.Validate();
        Assert.Equal("Fan (4) | N-B-N-N", padded.name);

        // An order longer than the count is cut to the first two entries.
        var trimmed = new CustomizedFireworkPattern { pattern = FireworkPattern.Horizontal, numberOfFireworks = 2, fireworkOrder = { FireworkType.Bomb, FireworkType.Normal, FireworkType.Bomb } };
        trimmed.Validate();
        Assert.Equal(new[] { FireworkType.Bomb, FireworkType.Normal }, trimmed.fireworkOrder);

        // The None pattern forces the count to 1 and keeps only the first entry of the order.
        var invalid = new CustomizedFireworkPattern { pattern = FireworkPattern.None, numberOfFireworks = 3, fireworkOrder = { FireworkType.Bomb, FireworkType.Normal } };
        invalid.Validate();
        Assert.Equal(1, invalid.numberOfFireworks);
        Assert.Equal(new[] { FireworkType.Bomb }, invalid.fireworkOrder);
    }

    [Fact]
    public void PointsFallWithSpeedAndScaleWithTheLevel()
    {
        Load();
        OnlySingle();
        StartGame();
        Until(() => InFlight().Length > 0);

        // Tapped at speed 1.6 instead of 0.3 the hit is not perfect, worth +5 and half a unit of
        // progression; Substring(4) skips "+5\n " to get the word.
        TapAt(InFlight()[0], 1.6f);
        string label = LastLabel();
        Assert.StartsWith("+5\n ", label);
        Assert.Contains(label.Substring(4), fireworks.rewardingWords);
        Assert.Equal(5, game.score);
        Assert.Equal(0.5f, game.currentProgress);

        // At level 1 the same perfect hit pays +20 instead of +10, bringing the score to 25.
        fireworks.IncreaseDifficulty();
        Until(() => InFlight().Length > 0);
        TapAt(InFlight()[0]);
        Assert.Equal("+20\n PERFECT!", LastLabel());
        Assert.Equal(25, game.score);
    }

    [Fact]
    public void CoinsPayThreeMoreBeyondTheTable()
    {
        Load();
        OnlySingle(FireworkType.Coin);
        StartGame();
        // One level past the table, a coin firework pays 23, three more than the table's 20.
        fireworks.diffLevel = fireworks.levels.Length;
        Until(() => InFlight().Length > 0);

        TapAt(InFlight()[0]);

        Assert.Equal(23, game.coins);
    }

    [Fact]
    public void LivesStayWithinTheIconsAndTheLastOneEndsTheGameOnce()
    {
        Load();
        StartGame();
        // Gaining a life at full lives keeps the count at 3.
        UIManager.Instance.DecreaseIncreaseLifes(1);
        Assert.Equal(3, game.lives);

        // A score of 0 is no new highscore, so the highscore text stays transparent.
        game.IncreaseDecreaseScore(0);
        UIManager.Instance.DecreaseIncreaseLifes(-5);
        // Losing a life after lives are already at 0 does not end the game a second time, so the
        // interstitial count stays at 1.
        UIManager.Instance.DecreaseIncreaseLifes(-1);

        Assert.Equal(0, game.lives);
        Assert.Equal(1, game.interstitialCount);
        Assert.True(UIManager.Instance.rewardedVidPanel.gameObject.activeSelf);
        Host.Wait(1.5f);
        Assert.Equal(0f, UIManager.Instance.newHighScoreText.color.a);
    }

    [Fact]
    public void TheMeterLevelsDownAtZeroButNotBelowTheFirstLevel()
    {
        Load();
        StartGame();
        fireworks.IncreaseDifficulty();
        game.SetThreshold();
        // At level 1 with 0.5 progression, a bomb pushes the meter below zero and drops the game
        // to level 0, with a meter of 3.
        game.IncreaseDecreaseProgression(0.5f);

        game.BombHit();
        Assert.Equal(0, fireworks.diffLevel);
        Assert.Equal(3f, game.maxProgress);
        Assert.Equal("1", UIManager.Instance.currentLevelNr.text);

        // At level 0 a bomb only empties the meter, and progression above the meter's maximum is
        // capped at 3.
        game.BombHit();
        Assert.Equal(0, fireworks.diffLevel);
        Assert.Equal(0f, game.currentProgress);

        game.IncreaseDecreaseProgression(9f);
        Assert.Equal(3f, game.currentProgress);
    }

    [Fact]
    public void ThePoolHandsBackReturnedObjectsAndGrowsWhenEmpty()
    {
        Load();
        ObjectPool pool = fireworks.labelPool;
        GameObject first = pool.GetObject();
        pool.ReturnToPool(first);
        // The object just returned is the next one handed out.
        Assert.Same(first, pool.GetObject());

        // An object that does not belong to the pool is not added to it, so the total stays 5.
        pool.ReturnToPool(new GameObject("stranger"));
        Assert.Equal(5, pool.availablePool.Count + pool.activePool.Count);

        // With one object active, five more requests use up the free ones and make the pool create
        // a new active object named label_5.
        for (int i = 0; i < 5; i++) pool.GetObject();
        Assert.Equal(6, pool.activePool.Count);
        Assert.Equal("label_5", pool.activePool.Last().name);
        Assert.True(pool.activePool.Last().activeSelf);
    }

    [Fact]
    public void ButtonsActOnlyInTheirState()
    {
        Load();
        // Pause in the menu does nothing, and TapToStart and Retry during play do not start a
        // second game.
        game.Pause();
        Assert.Equal(1f, Time.timeScale);
        Assert.False(UIManager.Instance.pausePanel.gameObject.activeSelf);

        StartGame();
        game.TapToStart();
        game.Retry();
        Host.Wait(1f);

        Assert.Equal(GameState.Playing, game.currentState);
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(log.ToString(), "progression Start"));
    }

    [Fact]
    public void TheShopSortsItsItemsShufflesToAnotherSkylineAndSellsOnlyWhatIsLeft()
    {
        Load(unlockedSkyline: 2);
        ShopManager shop = ShopManager.Instance;

        // Shop items are sorted in this order, and the sibling order in the hierarchy matches it.
        Assert.Equal(new[] { "CITY", "DESERT", "HARBOR", "COMING SOON" }, shop.skylineShopItems.Select(s => s.itemName));
        Assert.Equal("DESERT", shop.skylineShopItems[1].transform.parent.GetChild(1).GetComponent<ShopItem>().itemName);
        for (int i = 0; i < 4; i++)
        {
            string before = shop.GetSelectedSkyline();
            shop.ShuffleSkyline(UIManager.Instance.currentBackground);
            // Each shuffle must pick a skyline different from the current one.
            Assert.NotEqual(before, shop.GetSelectedSkyline());
        }

        // With no coins the purchase leaves the skyline at index 1 locked; once that one is
        // unlocked by hand, a purchase with 500 coins charges nothing.
        shop.BuyRandomItem();
        Assert.True(shop.skylines[1].isLocked);
        game.IncreaseDecreaseCoins(500);
        shop.skylines[1].isLocked = false;
        shop.BuyRandomItem();
        Assert.Equal(500, game.coins);
    }
}
