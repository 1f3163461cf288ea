/*
 * Drives the game's UI with DOTween animations: main menu, sliding shop, HUD, progress sliders,
 * life icons, pause, game-over and rewarded-video panels. One instance is kept in a static field.
 * It reads and writes GameManager state (current state, lives, progress, coins, high score) and
 * calls FireworksManager, ShopManager and AddApptrManager. Transitions usually set the state to
 * Animating first and switch to Menu, Playing or Tutorial only after a wait or in a tween
 * callback, so state guards such as those in ShowGameOver and Retry reject calls mid-animation.
 * The flow runs Start to ShowMainMenu, Play to HideMainMenu and ShowHUD, then game over or the
 * rewarded panel, and Retry back to the menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


public class UIManager : MonoBehaviour
{

    /// <summary>
    /// Set by the first Awake; any later copy destroys its own GameObject.
    /// </summary>
    public static UIManager Instance;

    [Header("Main Menu")]
    public RectTransform mainMenu;
    public Image logo;
    public Image logo1;
    public Image tapToStartBackground;
    public Text tapToStart;
    public CanvasGroup highscore;

    [Header("Shop")]
    public RectTransform shopContainer;
    public RectTransform shopMenuRect;
    public Image shopFade;
    

    [Header("HUD")]
    public BackgroundParallax currentBackground;
    public RectTransform HUDTopContainer;
    public Text scoreText;
    public Sprite lifeOn;
    public Sprite lifeOff;
    public GameObject lifeContainer;
    /// <summary>
    /// Filled in Start from lifeContainer's children in child order, so index i is life slot i;
    /// DecreaseIncreaseLifes caps lives at the child count and indexes this list with them.
    /// </summary>
    public List<Image> lifesImages;
    public Slider progressSlider;
    /// <summary>
    /// Overlaid on progressSlider. On a gain the Increase slider jumps to the new value at once and
    /// the main slider tweens up to it. On a loss the main and Increase sliders drop at once and
    /// the Decrease slider tweens down afterwards. The gap between them shows the change.
    /// </summary>
    public Slider progressSliderDecrease;
    public Slider progressSliderIncrease;
    public Text currentLevelNr;
    public Text nextLevelNr;
    public Image pauseButton;

    [Header("GameOver")]
    public Transform gameOverParent;
    public RectTransform continuePanel;
    public Image blackGlow;
    public Text gameOverHeaderText;
    public Text highscoreGameOverText;
    public Image tapToContinueBackdrop;
    public Text tapToContinue;
    public Text newHighScoreText;
    public CanvasGroup highscorePanel;
    public Button continueButton;
    public Button bonusCoinsButton;
    public Text bonusCoinsAmount;
    public Text bonusCoinsText;

    [Header("Rewarded video")]
    public RectTransform rewardedVidPanel;
    public CanvasGroup rewardedVideoCircle;
    public RectTransform rewardedVideoCircleRect;
    public RectTransform retryButton;
    public Image rewardedVideoProgressCircle;

    [Header("Pause menu")]
    public RectTransform pausePanel;
    public Text tapToContinuePause;

    #region  Other variables

    [Header("Other")]
    public Text[] coinLabels;
    public Text[] highscoreLabels;
    public Image fade;
    public RectTransform skylineContainer;
    public Text levelUpText;
    /// <summary>
    /// Taken from levelUpText in Awake so ShowLevelUpText can fade the outline together with the
    /// text.
    /// </summary>
    Outline levelUpOutline;
    public Image whiteOverlay;

    /// <summary>
    /// Kept so a running slider tween can be killed before a new one starts or the meter resets;
    /// each OnComplete sets its field back to null.
    /// </summary>
    internal Tween increaseSliderTween;
    internal Tween decreaseSliderTween;
    float damageTaken;

    #endregion

    private void Awake() {
		if (Instance == null) {
			Instance = this;
		} else {
			Destroy(gameObject);
		}

		// Animating is set before any menu animation starts; the state becomes Menu only when the
		// HideShop slide at the end of ShowMainMenuRoutine completes.
		GameManager.Instance.SetCurrentGameState(GameState.Animating);
		levelUpOutline = levelUpText.GetComponent<Outline>();
	}

    /// <summary>
    /// ShowMainMenu only starts a coroutine, so the life list below is filled in this same frame,
    /// before the coroutine's first wait ends.
    /// </summary>
    private void Start() {
		ShowMainMenu();
		LoadAds();

		for (int i = 0; i < lifeContainer.transform.childCount; i++) {
			lifesImages.Add(lifeContainer.transform.GetChild(i).GetComponent<Image>());
		}
	}

    internal void SetLogo(Sprite sprite) {
		logo1.sprite = sprite;
	}

    internal void LoadAds() {
		// The banner is shown only when the "premium" pref is 0 or was never set, since 0 is the
		// default.
		if (PlayerPrefs.GetInt("premium", 0) == 0) {
			AddApptrManager.Instance.ShowBanner();
		}
	}

    internal void Play() {
		// Lives are refilled before the menu hides, so the HUD slides in with every icon on.
		ResetLives();
		HideMainMenu();
	}

    void ShowMainMenu() {
		StartCoroutine(ShowMainMenuRoutine());
	}

    /// <summary>
    /// Sequence: shuffle the skyline, wait 0.3 s, then fade out the cover starting 0.1 s later.
    /// Tap-to-start fades in over 1 s, then pulses between alpha 1 and 0.1 forever. The logos pop
    /// in, logo1 0.05 s behind, and the high score fades in when logo1 finishes. After another 0.4
    /// s HideShop runs, and its completion sets the Menu state.
    /// </summary>
    IEnumerator ShowMainMenuRoutine() {
		ShopManager.Instance.ShuffleSkyline(currentBackground);
		GameManager.Instance.SetCurrentGameState(GameState.Animating);
		yield return new WaitForSeconds(0.3f);
		fade.DOFade(0, 0.2f).SetDelay(0.1f);
		tapToStartBackground.DOFade(1, 1f);
		tapToStart.DOFade(1, 1f).SetEase(Ease.InOutSine).OnComplete(() => {
			tapToStart.DOFade(0.1f, 1f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);
		});
		logo.transform.DOScale(1, 0.2f).SetEase(Ease.OutBack);
		logo1.transform.DOScale(1, 0.2f).SetDelay(0.05f).SetEase(Ease.OutBack).OnComplete(() => {
			highscore.DOFade(1, 0.2f).SetEase(Ease.Linear);
		});
		yield return new WaitForSeconds(0.4f);
		HideShop();
	}

    void HideMainMenu() {
		StartCoroutine(HideMainMenuRoutine());
	}

    IEnumerator HideMainMenuRoutine() {
		GameManager.Instance.SetCurrentGameState(GameState.Animating);
		GameManager.Instance.SetThreshold();
		// The tap-to-start loop never ends, so it must be killed first or it would keep overriding
		// the fade to 0.
		tapToStart.DOKill();
		tapToStartBackground.DOKill();
		tapToStart.DOFade(0, 0.1f);
		tapToStartBackground.DOFade(0, 0.1f);
		logo.transform.DOScale(0, 0.2f).SetEase(Ease.InBack);
		logo1.transform.DOScale(0, 0.2f).SetDelay(0.05f).SetEase(Ease.InBack);
		highscore.DOFade(0, 0.2f).SetEase(Ease.Linear);
		shopContainer.DOKill();
		// Killing the shop container's tweens first stops a running show or hide slide from
		// fighting this move to y 385.
		shopContainer.DOAnchorPosY(385, 0.25f).SetEase(Ease.InBack);
		yield return new WaitForSeconds(0.1f);
		currentBackground.FoldOut();

		// The state must be set before ShowHUD, which reads it to decide on the pause button. A
		// "tutorial_done" of 0 or unset gives Tutorial.
		if (PlayerPrefs.GetInt("tutorial_done", 0) == 0) {
			GameManager.Instance.SetCurrentGameState(GameState.Tutorial);
		} else {
			GameManager.Instance.SetCurrentGameState(GameState.Playing);
		}
		ShowHUD();
	}

    internal void SetCoinLabels(int coins) {
		for (int i = 0; i < coinLabels.Length; i++) {
			coinLabels[i].text = StringUtils.GetFormattedIntToString(coins);
		}
	}
    internal void SetHighscoreLabels() {
		for (int i = 0; i < highscoreLabels.Length; i++) {
			// "{0:n0}" groups thousands by the current culture and drops decimals, e.g. 12345
			// becomes "12,345" in an English culture.
			highscoreLabels[i].text = string.Format("{0:n0}", GameManager.Instance.GetHighScore());
		}
	}

    void ShowHUD() {
		// The HUD slides down to y -100 when isIPhoneX is set, else to 0; HideHUD moves it back to
		// 480.
		if (AspectRatioCheck.Instance.isIPhoneX) {
			HUDTopContainer.DOAnchorPosY(-100, 0.3f).SetEase(Ease.OutBack);
		} else {
			HUDTopContainer.DOAnchorPosY(0, 0.3f).SetEase(Ease.OutBack);
		}

		//If in tutorial mode. only show pause button after tut is done
		if (GameManager.Instance.currentState != GameState.Tutorial) {
			FadeInPauseButton();
		}
	}

    internal void FadeInPauseButton() {
		// The Button becomes interactable in OnPlay, when the fade starts after its 0.25 s delay,
		// not at call time.
		pauseButton.DOFade(1, 0.2f).OnPlay(() => { pauseButton.GetComponentInParent<Button>().interactable = true; }).SetDelay(0.25f);
	}

    void HideHUD() {
		HUDTopContainer.DOAnchorPosY(480, 0.3f).SetEase(Ease.InBack);
		// The button is disabled in OnPlay, when the delayed fade starts.
		pauseButton.DOFade(0, 0.2f).OnPlay(() => { pauseButton.GetComponentInParent<Button>().interactable = false; }).SetDelay(0.25f);
	}

    internal void SetScoreText(int score) {
		// Kill the previous punch by id and restore scale 1, so quick score changes don't stack
		// scale offsets.
		DOTween.Kill("scoreScale");
		scoreText.transform.localScale = Vector3.one;
		scoreText.transform.DOPunchScale(new Vector3(0.2f, 0.2f), 0.2f, 10, 1).SetEase(Ease.OutCirc).SetId("scoreScale");
		scoreText.text = string.Format("{0:n0}", score);
	}

    internal void SetParallax(BackgroundParallax parallax) {
		// The old background is hidden before the field is replaced; currentBackground must
		// already be set when this is called.
		currentBackground.gameObject.SetActive(false);
		this.currentBackground = parallax;
		currentBackground.gameObject.SetActive(true);
	}

    internal void ShowPauseMenu() {
		pausePanel.gameObject.SetActive(true);

		tapToContinuePause.DOKill();
		tapToContinuePause.DOFade(0, 0);
		// SetUpdate(true) runs these tweens on unscaled time, so the prompt keeps pulsing while
		// Time.timeScale is 0. The prompt snaps to alpha 0, fades in over 0.2 s, then pulses every
		// 1.5 s forever.
		tapToContinuePause.DOFade(1, 0.2f).SetUpdate(true).OnComplete(() => {
			tapToContinuePause.DOFade(0f, 1.5f).SetUpdate(true).SetLoops(-1, LoopType.Yoyo).timeScale = 1f;
		}).timeScale = 1f;
	}

    internal void HidePauseMenu() {
		pausePanel.gameObject.SetActive(false);
	}

    internal void SetProgress() {
		// Branch order matters. With maxProgress 100 and the slider at 40: val 0 with diffLevel 2
		// drops a level; val 0 with diffLevel 0 falls through to the decrease branch; val 100
		// fills and levels up; 60 increases; 30 decreases.
		float val = GameManager.Instance.currentProgress;


		//Level down
		if (val <= 0 && FireworksManager.Instance.diffLevel > 0) {
			FireworksManager.Instance.DecreaseDifficulty();
			GameManager.Instance.SetThreshold();
		//Level up
		} else if (val >= GameManager.Instance.maxProgress) {
			IncreaseProgressSlider(val);
			FireworksManager.Instance.LevelUp();
		//Increase progress slider 
		} else if (val > progressSlider.value) {
			IncreaseProgressSlider(val);
		//Decrease progress slider
		} else if (val < progressSlider.value) {
			// The Decrease slider keeps the old value here and tweens down 0.25 s later over 0.5
			// s, leaving a trailing segment.
			progressSlider.value = val;
			progressSliderIncrease.value = val;

			//Cancel, restart
			if (decreaseSliderTween != null) {
				decreaseSliderTween.Kill();
			}
			//Decrease secondary slider
			decreaseSliderTween = DOTween.To(
				() => { return progressSliderDecrease.value; },
				x => { progressSliderDecrease.value = x; },
				val,
				0.5f).SetDelay(0.25f).SetEase(Ease.InOutExpo)
				.OnComplete(() => { decreaseSliderTween = null; });
		}
	}

    //We just leveled up, reward player with a scaling text
    public void ShowLevelUpText() {
		//Pop up white flash
		WhiteOverlay(0.1f);
		// Sequence: a 0.1-alpha flash; the text scales to 1 over 0.2 s, fades in at 0.25 s, and
		// fades out over 1.6 s from 0.8 s. It floats up 300 units from 0.75 s for 2.4 s. The fade
		// ends at 2.4 s and the float at 3.15 s, so the text is already invisible when it snaps
		// back.
		levelUpText.transform.DOScale(1, 0.2f).SetEase(Ease.InExpo);
		levelUpText.DOFade(1, 0.2f).SetDelay(0.25f);
		levelUpOutline.DOFade(1, 0.2f).SetDelay(0.25f);
		levelUpText.DOFade(0, 1.6f).SetDelay(0.8f);
		levelUpOutline.DOFade(0, 1.6f).SetDelay(0.8f);

		//Floating text
		levelUpText.rectTransform.DOAnchorPosY(levelUpText.rectTransform.anchoredPosition.y + 300, 2.4f).SetEase(Ease.Linear).SetDelay(0.75f).OnComplete(() => {
			// Restores y 0 and scale 0.8, so the next level-up scales up from the same start.
			levelUpText.rectTransform.DOAnchorPosY(0, 0f);
			levelUpText.transform.DOScale(0.8f, 0f);
		});

		//Level numbers
		currentLevelNr.transform.DOPunchScale(new Vector3(0.3f, 0.3f), 0.2f, 10, 1).SetEase(Ease.OutCirc);
		nextLevelNr.transform.DOPunchScale(new Vector3(0.3f, 0.3f), 0.2f, 10, 1).SetEase(Ease.OutCirc);
	}

    internal void WhiteOverlay(float amount) {
		// Killing first makes a new flash restart cleanly: the overlay goes white at the given
		// alpha at once, then fades to 0 in 0.2 s.
		whiteOverlay.DOKill();
		whiteOverlay.color = new Color(1, 1, 1, amount);
		whiteOverlay.DOFade(0, 0.2f).SetEase(Ease.Linear);
	}

    /// <summary>
    /// Example: slider at 40, points 70. The Increase slider shows 70 at once, and the main slider
    /// tweens from 40 to 70 after 0.25 s over 0.5 s. On completion the Decrease and main sliders
    /// are both set to 70. A tween killed by a newer call skips this OnComplete, and the newer call
    /// aligns the sliders instead.
    /// </summary>
    private void IncreaseProgressSlider(float points) {

		//Update secondary slider at once,
		//And lerp back to actual value
		//To achieve lerping number
		progressSliderIncrease.value = points;

		//Cancel tween, restart
		if (increaseSliderTween != null) {
			increaseSliderTween.Kill();
		}

		//Increase main slider
		increaseSliderTween = DOTween.To(
			() => { return progressSlider.value; },
			x => { progressSlider.value = x; },
			points,
			0.5f).SetDelay(0.25f).SetEase(Ease.InOutExpo)
			.OnComplete(() => {
				increaseSliderTween = null;
				progressSliderDecrease.value = points;
				progressSlider.value = points;
			});
	}

    internal void DecreaseIncreaseLifes(int amount) {
		// Example with 3 icons: lives 2 and amount +2 give 4, capped at 3, so slot 2 turns on.
		// Lives 2 and amount -3 give -1, clamped at 0. Amount 0 runs neither loop.
		int currentLife = GameManager.Instance.lives;
		int newLife = amount + currentLife;

		//Enforce caps
		if (newLife > lifeContainer.transform.childCount) {
			newLife = lifeContainer.transform.childCount;
		} else if (newLife < 0) {
			newLife = 0;
		}

		//Increasing
		if (newLife > currentLife) {
			for (int i = currentLife; i < newLife; i++) {
				lifesImages[i].sprite = lifeOn;
			}
		//Decreasing
		} else {
			for (int i = currentLife - 1; i >= newLife; i--) {
				Image img = lifesImages[i];
				// Each lost icon tints red over 1 s, then shows the off sprite. img is declared
				// inside the loop, so each callback changes its own icon.
				img.DOColor(Color.red, 1).OnStepComplete(() => {
					img.color = Color.white;
					img.sprite = lifeOff;
				});
			}
		}

		//Save and update lives
		GameManager.Instance.lives = newLife;

		//If current life is 0 (zero), game over!
		if (newLife <= 0) {
			// GameOver is called right away, while the lost icons are still tinting.
			GameManager.Instance.GameOver();
		}
	}

    internal void ResetLives() {
		// Every icon is turned on, and GameManager.lives goes up by one per icon, e.g. by 3 for 3
		// icons.
		for (int i = 0; i < lifesImages.Count; i++) {
			lifesImages[i].sprite = lifeOn;
			GameManager.Instance.lives++;
		}

	}

    internal void ResetProgressionMeter() {
		// Killing both tweens first stops their OnComplete callbacks from later overwriting the
		// values set below.
		if (decreaseSliderTween != null) {
			decreaseSliderTween.Kill();
		}

		if (increaseSliderTween != null) {
			increaseSliderTween.Kill();
		}

		float max = GameManager.Instance.maxProgress;
		float current = GameManager.Instance.currentProgress;

		progressSlider.maxValue = max;
		progressSliderDecrease.maxValue = max;
		progressSliderIncrease.maxValue = max;

		progressSlider.value = current;
		progressSliderDecrease.value = current;
		progressSliderIncrease.value = current;

		// diffLevel counts from 0, so level 0 shows "1" and "2".
		currentLevelNr.text = (FireworksManager.Instance.diffLevel + 1).ToString();
		nextLevelNr.text = (FireworksManager.Instance.diffLevel + 2).ToString();
	}

    /// <summary>
    /// Set by ShowShop and cleared by HideShop; ShowHideShop reads it to toggle.
    /// </summary>
    bool showingShop;
    public void ShowHideShop() {
		if (showingShop) {
			HideShop();
		} else {
			ShowShop();
		}

	}

    public void ShowShop() {
		ShopManager.Instance.UpdateSelected();
		SetBuyButton();
		showingShop = true;
		shopFade.gameObject.SetActive(true);
		shopMenuRect.gameObject.SetActive(true);
		shopFade.DOFade(0.5f, 0.2f);
		// Kill any running hide slide by id so both slides don't move the container at once. The
		// container slides to -1470, or -1765 when isIPhoneX is set.
		DOTween.Kill("HideShop");
		if (AspectRatioCheck.Instance.isIPhoneX) {
			shopContainer.DOAnchorPosY(-1765, 0.5f).SetEase(Ease.InOutExpo).SetId("ShowShop");
		} else {
			shopContainer.DOAnchorPosY(-1470, 0.5f).SetEase(Ease.InOutExpo).SetId("ShowShop");
		}
	}
    public void SetBuyButton() {
		// All items use the single ShopManager price, and only locked items are restyled. Coins
		// below the price give 0.4-alpha black and a disabled button; equal coins count as
		// affordable and get the opaque colors.
		if (GameManager.Instance.coins < ShopManager.Instance.price) {
			for (int i = 0; i < ShopManager.Instance.skylineShopItems.Count; i++) {
				ShopItem s = ShopManager.Instance.skylineShopItems[i];
				if (s.isLocked) {
					s.buyButtonImage.color = new Color(0, 0, 0, 0.4f);
					s.priceText.color = new Color(0, 0, 0, 0.4f);
					s.priceCoinImage.color = new Color(0, 0, 0, 0.4f);
					s.buyButton.interactable = false;
				}
			}
		} else {
			for (int i = 0; i < ShopManager.Instance.skylineShopItems.Count; i++) {
				ShopItem s = ShopManager.Instance.skylineShopItems[i];
				if (s.isLocked) {
					s.buyButtonImage.color = new Color(19 / 255f, 3 / 255f, 123 / 255f, 1);
					s.priceText.color = new Color(252 / 255f, 238 / 255f, 33 / 255f, 1);
					s.priceCoinImage.color = new Color(252 / 255f, 238 / 255f, 33 / 255f, 1);
					s.buyButton.interactable = true;
				}
			}
		}
	}

    public void HideShop() {
		showingShop = false;
		shopFade.DOFade(0, 0.2f).OnComplete(() => { shopFade.gameObject.SetActive(false); });
		DOTween.Kill("ShowShop");
		float y = 0;
		if (AspectRatioCheck.Instance.isIPhoneX) {
			y = -100;
		}
		// The shop menu is hidden as soon as the slide starts. On completion the state becomes
		// Menu and the shop lists refresh; this is also where ShowMainMenuRoutine's state change
		// to Menu lands.
		shopContainer.DOAnchorPosY(y, 0.33f).SetEase(Ease.InOutBack).SetId("HideShop").OnPlay(() => {
			shopMenuRect.gameObject.SetActive(false);
		}).OnComplete(() => {
			GameManager.Instance.SetCurrentGameState(GameState.Menu);
			ShopManager.Instance.ReorderSkylineItems();
			ShopManager.Instance.UpdateSkylineScrollList();
			ShopManager.Instance.UpdateSelected();
		});

	}

    public void ShowGameOver(bool overrideState) {
		// overrideState lets the rewarded countdown call this after it has set the state to
		// Animating.
		if (GameManager.Instance.currentState != GameState.Playing && !overrideState) {
			return;
		}

		// Reparented with its world position kept, so the score stays visible while the HUD slides
		// away and can be animated into the panel; Retry moves it back.
		scoreText.transform.SetParent(gameOverParent, true);

		HideHUD();

		bonusCoinsButton.gameObject.SetActive(false);
		continueButton.interactable = false;

		GameManager.Instance.SetCurrentGameState(GameState.Animating);

		continuePanel.gameObject.SetActive(true);

		// Sequence: the glow appears at 0.35 s, the score rises and grows at 0.9 s, and the
		// header, texts and panel fade in at 1.13 s. The panel's completion at about 1.38 s sets
		// Menu and enables continue.
		scoreText.GetComponent<RectTransform>().DOAnchorPosY(350, 0.4f).SetEase(Ease.OutBack).SetDelay(0.9f);
		DOTween.To(() => scoreText.fontSize, x => scoreText.fontSize = x, 200, 0.25f).SetEase(Ease.OutExpo).SetDelay(0.9f);
		gameOverHeaderText.DOFade(1, 0.25f).SetDelay(1.13f);
		highscorePanel.GetComponent<RectTransform>().DOAnchorPosY(133, 0);
		string highscoreText = string.Format("{0:n0}", GameManager.Instance.GetHighScore());
		highscoreGameOverText.text = highscoreText;
		tapToContinueBackdrop.DOFade(1, 0.2f).SetDelay(1.13f);
		tapToContinue.DOFade(1, 0.2f).SetDelay(1.13f).OnComplete(() => { tapToContinue.DOFade(0, 1).SetLoops(-1, LoopType.Yoyo); });
		blackGlow.DOFade(1, 0.25f).SetDelay(0.35f).SetEase(Ease.Linear);
		blackGlow.GetComponent<RectTransform>().DOScale(1, 0.25f).SetDelay(0.35f).SetEase(Ease.InCirc);
		blackGlow.GetComponent<RectTransform>().DOAnchorPosY(251, 0);
		highscorePanel.DOFade(1, 0.25f).SetDelay(1.13f).SetEase(Ease.Linear).OnComplete(() => {
			GameManager.Instance.SetCurrentGameState(GameState.Menu);
			continueButton.interactable = true;
		});

		AnalyticsManager.Instance.GameFinished();

		// Shows the same 100 that OnRewardedSuccessCoins grants.
		bonusCoinsAmount.text = 100 + "";
		bonusCoinsButton.gameObject.SetActive(true);
		bonusCoinsText.DOFade(1, 0.3f).SetDelay(1.13f).SetEase(Ease.Linear);
		bonusCoinsButton.transform.DOScale(1, 0.3f).SetDelay(0.9f).SetEase(Ease.OutBack);

		// In the editor, or when no rewarded video is ready, the bonus button gets the same grey
		// disabled style OnRewardedSuccessCoins applies. Children 0 and 1 must be a Text and an
		// Image.
		if (!AddApptrManager.Instance.IsRewardedVideoReady() || Application.isEditor) {
			bonusCoinsButton.image.color = Color.grey;
			bonusCoinsButton.transform.GetChild(0).GetComponent<Text>().color = new Color(0.1f, 0.1f, 0.1f, 1);
			bonusCoinsButton.transform.GetChild(1).GetComponent<Image>().color = new Color(0.1f, 0.1f, 0.1f, 1);
			bonusCoinsButton.interactable = false;
		} else {
			bonusCoinsButton.image.color = new Color(102 / 255f, 247 / 255f, 251 / 255f);
			bonusCoinsButton.transform.GetChild(0).GetComponent<Text>().color = new Color(19 / 255f, 3 / 255f, 123 / 255f, 1);
			bonusCoinsButton.transform.GetChild(1).GetComponent<Image>().color = new Color(19 / 255f, 3 / 255f, 123 / 255f, 1);
			bonusCoinsButton.interactable = true;
		}
	}

    internal void Retry() {
		if (GameManager.Instance.currentState != GameState.Playing) {
			return;
		}

		GameManager.Instance.SetCurrentGameState(GameState.Animating);
		blackGlow.DOFade(0, 0.25f).SetEase(Ease.Linear);
		// The reset below runs only once the screen is fully covered.
		fade.DOFade(1, 0.25f).OnComplete(() => {

			//Show interstitial ad when 2 or more games have been finished
			if (GameManager.Instance.interstitialCount > 1) {
				//Show interstitial on fade screen
				if (PlayerPrefs.GetInt("premium", 0) == 0) {
					AddApptrManager.Instance.ShowInterstitial();
				}
				GameManager.Instance.interstitialCount = 0;
			}

			tapToContinue.DOKill();
			tapToContinueBackdrop.DOKill();
			gameOverHeaderText.DOFade(0, 0);
			tapToContinueBackdrop.DOFade(0, 0);
			tapToContinue.DOFade(0, 0);
			highscorePanel.DOFade(0, 0);
			continueButton.interactable = false;
			newHighScoreText.DOFade(0, 0.001f);
			continuePanel.gameObject.SetActive(false);
			bonusCoinsButton.gameObject.SetActive(false);
			bonusCoinsText.DOFade(0, 0.001f);
			// Scale 0 lets ShowGameOver's OutBack scale to 1 pop the button in again.
			bonusCoinsButton.transform.localScale = new Vector3(0, 0, 1);
			scoreText.transform.SetParent(HUDTopContainer, true);
			scoreText.rectTransform.anchoredPosition = new Vector3(0, 70);
			scoreText.fontSize = 100;

			GameManager.Instance.SetCurrentGameState(GameState.Playing);
			FireworksManager.Instance.ClearAllFireworks();
			currentBackground.RevertToDefault(true);
			// ShowMainMenu sets Animating again, and the state ends at Menu after its HideShop
			// slide.
			ShowMainMenu();
			damageTaken = 0;
		});
	}

    public void ShowRewardedVideoPanel() {
        //This gets called too often in GameOver Coroutine
		if (GameManager.Instance.currentState != GameState.Playing) {
			return;
		}

		// Leaving Playing makes repeated calls stop at the guard above.
		GameManager.Instance.SetCurrentGameState(GameState.Animating);
		rewardedVidPanel.gameObject.SetActive(true);
		rewardedVideoCircle.interactable = true;
		retryButton.GetComponent<Button>().interactable = true;
		retryButton.DOScale(0, 0f);
		rewardedVideoCircleRect.DOAnchorPosY(300, 0.2f).SetEase(Ease.OutBack);
		rewardedVideoCircle.DOFade(1, 0.15f).SetEase(Ease.Linear);
		//Circle progress bar
		rewardedVideoProgressCircle.fillAmount = 1;
		// The countdown drains from full to empty over 10 s after a 0.76 s delay, then falls
		// through to the game-over panel; the retry button shows after 3 s.
		rewardedVideoProgressCircle.DOFillAmount(0, 10f).SetDelay(0.76f).SetEase(Ease.Linear).OnComplete(() => {
			HideRewardedVideoPanel();
			ShowGameOver(true);
		});

		retryButton.DOScale(1, 0.2f).SetDelay(3).SetEase(Ease.OutBack);
    }

    public void HideRewardedVideoPanel(bool instant = false) {
		rewardedVideoCircle.interactable = false;
		retryButton.GetComponent<Button>().interactable = false;
		// Killing the countdown keeps its OnComplete, which shows game over, from firing once the
		// panel is dismissed.
		rewardedVideoProgressCircle.DOKill();

		if (instant) {
			// Near-zero durations instead of direct assignment keep the panel's deactivation in
			// the OnComplete callback, matching the animated path.
			rewardedVideoCircleRect.DOAnchorPosY(380, 0.0001f).SetEase(Ease.OutSine);
			rewardedVideoCircle.DOFade(0, 0.0001f).SetEase(Ease.Linear);
			retryButton.DOScale(0, 0.0001f).SetEase(Ease.InBack).OnComplete(() => {
				rewardedVidPanel.gameObject.SetActive(false);
			});
		} else {
			rewardedVideoCircleRect.DOAnchorPosY(380, 0.2f).SetEase(Ease.OutSine);
			rewardedVideoCircle.DOFade(0, 0.1f).SetEase(Ease.Linear);
			retryButton.DOScale(0, 0.2f).SetEase(Ease.InBack).OnComplete(() => {
				rewardedVidPanel.gameObject.SetActive(false);
			});
		}
	}

    //When using continue btn.
    //Show ad, then revive player
    public void ShowRewardedVideoForRetry() {

		// OnRewardedSuccess is passed as the callback for the video.
		AddApptrManager.Instance.ShowRewardedVideo(OnRewardedSuccess);
	}

    //When using continue btn,
    //show ad, then give coins
    public void ShowRewardedVideoForCoins() {
		AddApptrManager.Instance.ShowRewardedVideo(OnRewardedSuccessCoins);
	}

    void OnRewardedSuccessCoins() {
		GameManager.Instance.IncreaseDecreaseCoins(100);
		bonusCoinsButton.image.color = Color.grey;
		bonusCoinsButton.transform.GetChild(0).GetComponent<Text>().color = new Color(0.1f, 0.1f, 0.1f, 1);
		bonusCoinsButton.transform.GetChild(1).GetComponent<Image>().color = new Color(0.1f, 0.1f, 0.1f, 1);
		bonusCoinsButton.interactable = false;
	}

	//When using continue btn,
	//Revive player 
    void OnRewardedSuccess() {
		// Hiding the panel also stops the countdown. Adding one life goes through
		// DecreaseIncreaseLifes, so from 0 lives the first icon turns back on.
		HideRewardedVideoPanel();
		FireworksManager.Instance.ClearAllFireworks();
		GameManager.Instance.SetCurrentGameState(GameState.Playing);
		DecreaseIncreaseLifes(1);
	} 

    //Simple level shake
    internal void ShakeSkyline(float duration, float strength, int vibrato, float randomness = 90f) {
		skylineContainer.DOShakeAnchorPos(duration, strength, vibrato, randomness).OnComplete(() => {
			// Snapping back to zero stops any shake offset from building up; zero is taken as the
			// skyline's resting position.
			skylineContainer.anchoredPosition = Vector3.zero;
		});
	}

    //Skyline Light up overlay
    internal void LightUpSkyline(float a) {
		currentBackground.LightUpOverlay(a);
	}


}
