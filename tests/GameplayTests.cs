using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One short test for each thing the game does, run as the start runs it.</summary>
public class GameplayTests : GameTest
{
    [Fact]
    public void LaunchShowsTheMainMenuWithSavedCoinsAndHighscore()
    {
        // The seeded values are written after Host.Reset and before Scene.Load, so the menu reads
        // them on load; the labels are expected with thousands separators, 1234 as "1,234".
        Load(coins: 1234, highscore: 56789);

        Assert.Contains("[ads] banner shown", log.ToString());
        Assert.Equal("1,234", ui.coinLabels[0].text);
        Assert.Equal("56,789", ui.highscoreLabels[0].text);
        // The 1.5 s wait inside Load must be enough for the tap-to-start text to be visible and
        // the logo to stand at full scale.
        Assert.True(ui.tapToStart.color.a > 0f);
        Assert.Equal(1f, ui.logo1.transform.localScale.x, 2);
        Assert.NotNull(ColorManager.Instance.fireworkColors);
    }

    [Fact]
    public void StartingAGameFillsLivesShowsTheHudAndSendsGameStarted()
    {
        Load();
        StartGame();

        Assert.Equal(GameState.Playing, game.currentState);
        // Three lives, and a first-level meter that needs 3 progression to fill.
        Assert.Equal(3, game.lives);
        Assert.Equal(3f, ui.progressSlider.maxValue);
        Assert.Equal("1", ui.currentLevelNr.text);
        // The menu logo is already at scale 0 right after start, while the HUD is checked only
        // after another 0.5 s.
        Assert.Equal(0f, ui.logo.transform.localScale.x, 2);
        Host.Wait(0.5f);
        Assert.Equal(0f, ui.HUDTopContainer.anchoredPosition.y, 1);
        Assert.True(ui.currentBackground.foldedOut);
        Assert.Contains("[analytics] progression Start Game Started", log.ToString());
    }

    [Fact]
    public void TheFirstGameRunsTheTutorialStepByStep()
    {
        Load(tutorialDone: false);
        StartGame();
        Assert.Equal(GameState.Tutorial, game.currentState);
        TutorialManager tutorial = TutorialManager.Instance;
        Assert.Equal(tutorial.hints[0], tutorial.hintText.text);

        // Straight up from the centre; a tap on the way up goes through nothing.
        Firework first = InFlight().Single();
        Assert.Equal(0f, first.transform.position.x);
        Assert.Equal(0f, first.GetComponent<Rigidbody2D>().velocity.x);
        Host.Wait(0.3f);
        Assert.False(ui.pauseButton.GetComponent<Button>().interactable);
        // A tap 0.3 s after launch, while the firework is still rising fast, must leave the score
        // at 0.
        Host.Tap(first.transform.position);
        Assert.Equal(0, game.score);

        // A missed one is launched again.
        Until(() => first.transform.position.y < -17f);
        Host.Wait(0.1f);
        Assert.Single(InFlight());

        // Each hint waits for exactly one firework that is not marked removed, so the tap goes to
        // the new hint's firework rather than the one the previous tap hit.
        for (int i = 0; i < tutorial.hints.Length; i++)
        {
            Assert.Equal(tutorial.hints[i], tutorial.hintText.text);
            Until(() => InFlight().Length == 1 && !InFlight()[0].removed);
            TapAt(InFlight()[0]);
        }
        Assert.Equal(GameState.Playing, game.currentState);
        // Finishing the last hint writes the tutorial flag, so the next game skips the tutorial.
        Assert.Equal(1, PlayerPrefs.GetInt("tutorial_done", 0));
        Host.Wait(0.5f);
        Assert.True(ui.pauseButton.GetComponent<Button>().interactable);
    }

    [Fact]
    public void FireworksLaunchAtOnceWhenTheSkyIsClearAndOnTheTimer()
    {
        Load();
        OnlySingle();
        StartGame();
        // The sky is empty at start, so the first launch must come within 1 s.
        Until(() => InFlight().Length > 0, 1f);

        // The one in flight keeps the sky busy: the next comes on the 3 s timer.
        Host.Wait(2.5f);
        // At 2.5 s only the first is up; the second must appear within the next second, around the
        // 3 s mark.
        Assert.Single(InFlight());
        Until(() => InFlight().Length == 2, 1f);
    }

    [Fact]
    public void TappingAFireworkAtTheTopIsPerfect()
    {
        Load();
        // A Random-type firework tapped at vertical speed 0.3 or below is expected to score the
        // same as a normal perfect: +10 points and one full unit of progression.
        OnlySingle(FireworkType.Random);
        StartGame();
        Until(() => InFlight().Length > 0);
        // Saved before the tap so the final checks can see that the hit moved the skyline.
        Vector2 skyline = ui.skylineContainer.anchoredPosition;

        TapAt(InFlight()[0]);

        // The label holds the points, a newline, a space and the word, and is compared exactly.
        Assert.Equal("+10\n PERFECT!", LastLabel());
        Assert.Equal(10, game.score);
        Assert.Equal("10", ui.scoreText.text);
        Assert.Equal(1f, game.currentProgress);
        Assert.True(ui.currentBackground.overlay.color.a < 0.8f);
        Assert.NotEqual(skyline.x, ui.skylineContainer.anchoredPosition.x);
        Assert.Contains("[vibration] LightImpact", log.ToString());
        Assert.Contains("[audio] firework_", log.ToString());
    }

    [Fact]
    public void ACoinFireworkPaysTwentyCoins()
    {
        Load();
        OnlySingle(FireworkType.Coin);
        StartGame();
        Until(() => InFlight().Length > 0);

        TapAt(InFlight()[0]);

        Assert.Equal("+20\n COINS", LastLabel());
        Assert.Equal(20, game.coins);
        // Coins are written to PlayerPrefs at the moment of the hit, not only at game over.
        Assert.Equal(20, PlayerPrefs.GetInt("coins", 0));
        Assert.Equal("20", ui.coinLabels[0].text);
    }

    [Fact]
    public void ABombTakesOneProgressionBack()
    {
        Load();
        OnlySingle(FireworkType.Bomb);
        StartGame();
        // Progression is raised to 2 first so the bomb's loss of one shows as 1; from 0 it would
        // stay at 0 (see RuleTests).
        game.IncreaseDecreaseProgression(2f);
        Until(() => InFlight().Length > 0);

        TapAt(InFlight()[0]);

        Assert.Equal("OOPS!", LastLabel());
        Assert.Equal(1f, game.currentProgress);
        Assert.Contains("[vibration] HeavyImpact", log.ToString());
    }

    [Fact]
    public void AFireworkThatFallsBackCostsALifeAndGoesBackToItsPool()
    {
        Load();
        OnlySingle();
        StartGame();
        Until(() => InFlight().Length > 0);
        Firework firework = InFlight()[0];

        // With no tap the firework falls back, and lives go from 3 to 2; the 1.1 s wait lets the
        // icons update, turning off the highest index first.
        Until(() => game.lives == 2);
        Host.Wait(1.1f);
        Assert.Equal(ui.lifeOff, ui.lifesImages[2].sprite);
        Assert.Equal(ui.lifeOn, ui.lifesImages[1].sprite);

        ObjectPool pool = FireworksManager.Instance.fireworkPool;
        // The firework first returns to the free list, then is taken again for a later launch; a
        // total of ten means the pool neither lost nor added objects.
        Until(() => pool.availablePool.Contains(firework.gameObject));
        Until(() => !pool.availablePool.Contains(firework.gameObject));
        Assert.Equal(10, pool.availablePool.Count + pool.activePool.Count);
    }

    [Fact]
    public void AFullMeterLevelsUpOnceTheSkyIsClear()
    {
        Load();
        OnlySingle();
        StartGame();
        // The meter is full at once, but the level-up waits until no firework is active, so up to
        // 10 s is allowed.
        game.IncreaseDecreaseProgression(3f);
        Until(() => FireworksManager.Instance.diffLevel == 1, 10f);

        Assert.False(FireworksManager.Instance.CheckActiveFireworks());
        // Level two, shown as "2", needs 4 progression, and the highest level reached (zero-based
        // 1) is saved.
        Assert.Equal(4f, game.maxProgress);
        Assert.Equal(0f, game.currentProgress);
        Assert.Equal("2", ui.currentLevelNr.text);
        Assert.Equal("3", ui.nextLevelNr.text);
        Assert.Equal(1, PlayerPrefs.GetInt("highestDiffLevel", 0));
    }

    [Fact]
    public void GameOverOffersToContinueThenShowsTheGameOverScreen()
    {
        Load();
        StartGame();
        game.IncreaseDecreaseScore(50);
        // Three lives are taken at once, which ends the game with a score of 50.
        ui.DecreaseIncreaseLifes(-3);

        Assert.True(ui.rewardedVidPanel.gameObject.activeSelf);
        // The highscore is saved as soon as the game ends, while the continue offer is still
        // showing.
        Assert.Equal(50, PlayerPrefs.GetInt("highscore", 0));
        // After 10 s the game-over screen is still hidden; it must show by 12.5 s, with the
        // highscore text fully opaque because 50 beats the stored 0.
        Host.Wait(10f);
        Assert.False(ui.continuePanel.gameObject.activeSelf);
        Host.Wait(2.5f);

        Assert.False(ui.rewardedVidPanel.gameObject.activeSelf);
        Assert.True(ui.continuePanel.gameObject.activeSelf);
        Assert.Equal(1f, ui.newHighScoreText.color.a);
        Assert.Equal("50", ui.highscoreGameOverText.text);
        Assert.True(ui.bonusCoinsButton.interactable);
        Assert.Equal(GameState.Menu, game.currentState);
        Assert.Contains("[analytics] progression Fail Level0", log.ToString());
    }

    [Fact]
    public void DecliningTheOfferShowsTheGameOverScreenAtOnce()
    {
        Load();
        StartGame();
        ui.DecreaseIncreaseLifes(-3);

        // Here retryButton declines the offer, so the game-over screen shows after 1.5 s instead
        // of at the end of the offer.
        Assert.True(Host.Press("retryButton"));
        Host.Wait(1.5f);
        Assert.True(ui.continuePanel.gameObject.activeSelf);
        Assert.Equal(GameState.Menu, game.currentState);
    }

    [Fact]
    public void ContinuingByVideoClearsTheSkyAndGivesALifeBack()
    {
        Load();
        StartGame();
        Until(() => InFlight().Length > 0);
        // Taken before the game ends so the exact fireworks in the sky at that point can be
        // checked as removed after the video.
        Firework[] inFlight = InFlight();
        ui.DecreaseIncreaseLifes(-3);

        Assert.True(Host.Press("rewardedVideoCircle"));

        Assert.All(inFlight, f => Assert.True(f.removed));
        Assert.Equal(GameState.Playing, game.currentState);
        Assert.Equal(1, game.lives);
        Host.Wait(0.5f);
        Assert.False(ui.rewardedVidPanel.gameObject.activeSelf);
    }

    [Fact]
    public void BonusCoinsByVideoPayAHundredAndGreyTheButton()
    {
        Load();
        StartGame();
        ui.DecreaseIncreaseLifes(-3);
        Host.Press("retryButton");
        Host.Wait(1.5f);

        Assert.True(Host.Press("bonusCoinsButton"));

        Assert.Equal(100, game.coins);
        Assert.False(ui.bonusCoinsButton.interactable);
        // Greyed means the button image's red channel equals Color.grey's.
        Assert.Equal(Color.grey.r, ui.bonusCoinsButton.image.color.r);
    }

    [Fact]
    public void RetryGoesBackToTheMenuAndShowsAnInterstitialEverySecondGame()
    {
        Load();
        // The loop variable game hides the base property, so the loop body reaches the manager
        // through GameManager.Instance.
        for (int game = 1; game <= 2; game++)
        {
            StartGame();
            // Each round changes difficulty, meter and score, so the checks below show that
            // returning to the menu resets all three.
            FireworksManager.Instance.IncreaseDifficulty();
            GameManager.Instance.IncreaseDecreaseProgression(3f);
            GameManager.Instance.IncreaseDecreaseScore(5);
            ui.DecreaseIncreaseLifes(-3);
            Host.Press("retryButton");
            Host.Wait(1.5f);
            Assert.True(Host.Press("continueButton"));
            Host.Wait(1.5f);

            Assert.Equal(GameState.Menu, GameManager.Instance.currentState);
            Assert.Equal(0, GameManager.Instance.score);
            Assert.Equal(0, FireworksManager.Instance.diffLevel);
            Assert.False(ui.continuePanel.gameObject.activeSelf);
            Assert.False(ui.currentBackground.foldedOut);
            // The log keeps growing across rounds, so the interstitial line must be missing after
            // the first game and present after the second.
            Assert.Equal(game == 2, log.ToString().Contains("[ads] interstitial shown"));
        }
        // A third game after two retries must start and launch within 1 s, as a fresh one does.
        StartGame();
        Assert.Equal(GameState.Playing, GameManager.Instance.currentState);
        Until(() => InFlight().Length > 0, 1f);
    }

    [Fact]
    public void PauseStopsTimeAndInputUntilTheTap()
    {
        Load();
        StartGame();
        Host.Wait(0.5f);
        Until(() => InFlight().Length > 0);
        Firework firework = InFlight()[0];

        Assert.True(Host.Press("pauseButton"));
        // The position is taken while paused; a second later it has not moved, and a tap on it
        // neither hits nor removes the firework.
        Vector3 position = firework.transform.position;
        Host.Wait(1f);
        Host.Tap(position);

        Assert.Equal(position.y, firework.transform.position.y);
        Assert.False(firework.removed);
        Assert.True(ui.pausePanel.gameObject.activeSelf);
        // Tapping the pause panel resumes play, and 0.1 s later the firework is moving again.
        Assert.True(Host.Press("pausePanel"));
        Host.Wait(0.1f);
        Assert.Equal(GameState.Playing, game.currentState);
        Assert.NotEqual(position.y, firework.transform.position.y);
    }

    [Fact]
    public void TheShopOpensScrollsToItemsAndGreysOutWhatCoinsCannotBuy()
    {
        Load(coins: 50);
        Assert.True(Host.Press("shop"));
        Host.Wait(0.6f);
        Assert.Equal(-1470f, ui.shopContainer.anchoredPosition.y, 1);

        // A drag of 80% of a page snaps to the full next page, the second item HARBOR, which costs
        // 200 and so cannot be bought with 50 coins.
        Host.Drag(Scene.shopList, new Vector2(-Scene.PageWidth * 0.8f, 0f));
        Host.Wait(0.5f);
        ShopItem harbor = ShopManager.Instance.GetSelectedShopItem();
        Assert.Equal(-Scene.PageWidth, Scene.shopList.content.anchoredPosition.x, 1);
        Assert.Equal("HARBOR", harbor.itemName);
        Assert.True(harbor.buyButtonImage.gameObject.activeSelf);
        Assert.Equal("200", harbor.priceText.text);
        Assert.False(harbor.buyButton.interactable);
        Assert.False(ShopManager.Instance.skylineShopItems.Last().buyButton.interactable);

        // A second press of the shop button slides the container back to 0.
        Assert.True(Host.Press("shop"));
        Host.Wait(0.5f);
        Assert.Equal(0f, ui.shopContainer.anchoredPosition.y, 1);
    }

    [Fact]
    public void BuyingPaysThePriceAndUnlocksARandomSkyline()
    {
        // 250 coins and a one-page drag; the 200 price leaves 50.
        Load(coins: 250);
        Host.Press("shop");
        Host.Wait(0.6f);
        Host.Drag(Scene.shopList, new Vector2(-Scene.PageWidth, 0f));
        Host.Wait(0.5f);

        Assert.True(Host.Press("buy"));
        Host.Wait(0.5f);

        Assert.Equal(50, GameManager.Instance.coins);
        ShopItem bought = ShopManager.Instance.GetSelectedShopItem();
        Assert.False(bought.isLocked);
        // The bought skyline is one of the two locked ones and becomes the selected skyline; a
        // further press of buy is refused.
        Assert.Contains(bought.itemName, new[] { "HARBOR", "DESERT" });
        Assert.Equal(1, PlayerPrefs.GetInt("skyline_unlocked_" + bought.id, 0));
        Assert.Equal(bought.itemName, ShopManager.Instance.GetSelectedSkyline());
        Assert.False(Host.Press("buy"));
    }

    [Fact]
    public void ACentredUnlockedSkylineBecomesBackgroundLogoAndColours()
    {
        Load(unlockedSkyline: 2);
        Host.Press("shop");
        Host.Wait(0.6f);
        ShopManager shop = ShopManager.Instance;
        SkylineShopItem other = shop.skylines.First(s => !s.isLocked && s.name != shop.GetSelectedSkyline());
        int page = shop.skylineShopItems.FindIndex(s => s.id == other.id);
        // The drag goes from the current offset to -page*PageWidth; for page 1 with the content at
        // 0 that is a drag of -PageWidth.
        Host.Drag(Scene.shopList, new Vector2(-page * Scene.PageWidth - Scene.shopList.content.anchoredPosition.x, 0f));
        Host.Wait(0.5f);

        Assert.Equal(other.parallax, ui.currentBackground);
        Assert.True(other.parallax.gameObject.activeSelf);
        Assert.Equal(other.logoReplacement, ui.logo1.sprite);
        Assert.Equal(other.fireworkColors, ColorManager.Instance.fireworkColors);
        Host.Press("shop");
        Host.Wait(0.6f);
        StartGame();
        Assert.Contains("[analytics] design Skyline:" + other.name + " 1", log.ToString());
    }

    [Fact]
    public void ProgressLastsAcrossARestart()
    {
        // The tutorial stays unfinished for the purchase, then the flag is set by hand so
        // StartGame below reaches Playing rather than Tutorial.
        Load(tutorialDone: false, coins: 400);
        Host.Press("shop");
        Host.Wait(0.6f);
        Host.Drag(Scene.shopList, new Vector2(-Scene.PageWidth, 0f));
        Host.Wait(0.5f);
        Host.Press("buy");
        Host.Wait(0.5f);
        string bought = ShopManager.Instance.GetSelectedSkyline();
        PlayerPrefs.SetInt("tutorial_done", 1);
        Host.Press("shop");
        Host.Wait(0.6f);
        StartGame();
        FireworksManager.Instance.IncreaseDifficulty();
        game.IncreaseDecreaseScore(30);
        ui.DecreaseIncreaseLifes(-3);

        // Reloading from the same prefs file acts as a restart: only what was saved to PlayerPrefs
        // survives.
        Host.Reset(prefs);
        Scene.Load(false);
        Host.Wait(1.5f);

        Assert.Equal("200", ui.coinLabels[0].text);
        // The score of 30 was added at level 1 and is saved as 60, twice the amount added, while
        // the 400-200 coins show as 200.
        Assert.Equal("60", ui.highscoreLabels[0].text);
        Assert.Equal(1, PlayerPrefs.GetInt("highestDiffLevel", 0));
        Assert.False(ShopManager.Instance.skylines.Single(s => s.name == bought).isLocked);
        StartGame();
        Assert.Equal(GameState.Playing, game.currentState);
    }

    [Fact]
    public void InDemoModeFireworksExplodeByThemselves()
    {
        // In demo mode fireworks explode without a tap, so after 4 s there is at least one
        // 10-point hit and no life has been lost.
        Load(demo: true);
        OnlySingle();
        StartGame();
        Host.Wait(4f);

        Assert.True(game.score >= 10);
        Assert.Equal(3, game.lives);
    }

    [Fact]
    public void TheDebugLabelShowsTheDifficultyWhilePlaying()
    {
        Load();
        StartGame();
        // One frame lets the debug label refresh; at level 0 the perfect-hit threshold is 3.
        Host.Step();

        Assert.StartsWith(" DiffLevel: 0\n HighestDiffLevel: 0\n", FireworksManager.Instance.debugLabel.text);
        Assert.Contains("Perfect hit threshold: 3", FireworksManager.Instance.debugLabel.text);
    }
}
