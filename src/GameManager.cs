using UnityEngine;
using DG.Tweening;

/// <summary>
/// Holds the game's state, lives, score, coins and progression. Runs before the other scripts, as
/// UIManager sets the state in its own Awake.
/// </summary>
[DefaultExecutionOrder(-100)]
public class GameManager : MonoBehaviour
{
    public static GameManager Instance;

    [Header("Debug")]
    public bool demoMode;

    internal GameState currentState;

    internal int lives;
    internal int coins;
    internal int score;
    int highscore;

    internal float currentProgress;
    internal float maxProgress;

    internal int interstitialCount;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        coins = PlayerPrefs.GetInt("coins", 0);
        highscore = PlayerPrefs.GetInt("highscore", 0);

        UIManager.Instance.SetCoinLabels(coins);
        UIManager.Instance.SetHighscoreLabels();
    }

    internal void SetCurrentGameState(GameState state)
    {
        currentState = state;
    }

    public void TapToStart()
    {
        if (currentState != GameState.Menu)
            return;

        UIManager.Instance.Play();
        AnalyticsManager.Instance.GameStarted();
    }

    /// <summary>
    /// Scales the points by difficulty level + 1, the amount the firework's label shows.
    /// </summary>
    internal void IncreaseDecreaseScore(int points)
    {
        score += points * (FireworksManager.Instance.diffLevel + 1);
        UIManager.Instance.SetScoreText(score);
    }

    internal void IncreaseDecreaseCoins(int amount)
    {
        coins += amount;
        PlayerPrefs.SetInt("coins", coins);
        UIManager.Instance.SetCoinLabels(coins);
    }

    internal void IncreaseDecreaseProgression(float amount)
    {
        currentProgress = Mathf.Clamp(currentProgress + amount, 0f, maxProgress);
        UIManager.Instance.SetProgress();
    }

    internal void SetThreshold()
    {
        maxProgress = FireworksManager.Instance.GetPerfectHitThreshold();
        currentProgress = 0f;
        UIManager.Instance.ResetProgressionMeter();
    }

    // A bomb takes away as much progression as one perfect hit gives.
    internal void BombHit()
    {
        IncreaseDecreaseProgression(-1f);
    }

    internal int GetHighScore()
    {
        return highscore;
    }

    /// <summary>
    /// Acts only while Playing: the continue offer or the game-over screen leave that state, so
    /// further calls from fireworks falling in the same run do nothing.
    /// </summary>
    internal void GameOver()
    {
        if (currentState != GameState.Playing)
            return;

        if (score > highscore)
        {
            highscore = score;
            PlayerPrefs.SetInt("highscore", highscore);
            UIManager.Instance.SetHighscoreLabels();
            UIManager.Instance.newHighScoreText.DOFade(1, 0.25f).SetDelay(1.13f);
        }

        interstitialCount++;

        if (AddApptrManager.Instance.IsRewardedVideoReady())
        {
            UIManager.Instance.ShowRewardedVideoPanel();
        }
        else
        {
            UIManager.Instance.ShowGameOver(false);
        }
    }

    public void Retry()
    {
        if (currentState != GameState.Menu)
            return;

        FireworksManager.Instance.Retry();
        score = 0;
        UIManager.Instance.SetScoreText(score);

        // UIManager.Retry proceeds only from Playing.
        SetCurrentGameState(GameState.Playing);
        UIManager.Instance.Retry();
    }

    public void Pause()
    {
        if (currentState != GameState.Playing)
            return;

        Time.timeScale = 0f;
        SetCurrentGameState(GameState.Animating);
        UIManager.Instance.ShowPauseMenu();
    }

    public void Resume()
    {
        UIManager.Instance.HidePauseMenu();
        Time.timeScale = 1f;
        SetCurrentGameState(GameState.Playing);
    }
}
