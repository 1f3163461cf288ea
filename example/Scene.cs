/*
 * Builds the whole scene in code inside Host.Load. It creates a camera, a Managers object carrying
 * the manager scripts, the UI canvas with its panels and buttons, the fireworks levels and pools,
 * the shop and the tutorial. Most UI references come from Fill, which uses reflection to give each
 * still-null public field of a supported type a new child named after the field. Fields set
 * beforehand are kept, so the builders assign special references before calling Fill and adjust
 * the created objects afterwards. Buttons are wired by listeners to GameManager and UIManager
 * methods, and the continue, rewarded-video and pause panels start inactive.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// What the game's scene would hold, built as the host would load it: the managers with their
/// references, the UI, the pools and their prefabs, and the scene's data (difficulty levels and
/// patterns, colours, words, skylines and shop items). Art is blank placeholders.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Width of one shop page. Item i sits at x = i * 600, and Program's drag command scrolls by
    /// multiples of this width.
    /// </summary>
    public const float PageWidth = 600f;
    /// <summary>
    /// Set by BuildShop so the drag command in Program can reach the shop's ScrollRect.
    /// </summary>
    public static ScrollRect shopList;

    public static void Load(bool demoMode)
    {
        Host.Load(() => Build(demoMode));
    }

    static void Build(bool demoMode)
    {
        new GameObject("Main Camera").AddComponent<Camera>().orthographicSize = 16f;

        GameObject managers = new GameObject("Managers");
        managers.AddComponent<GameManager>().demoMode = demoMode;
        managers.AddComponent<AnalyticsManager>();
        managers.AddComponent<AddApptrManager>();
        managers.AddComponent<AdMobManager>();
        managers.AddComponent<VibrationsManager>();
        managers.AddComponent<ColorManager>();
        managers.AddComponent<AspectRatioCheck>();
        SoundManager sound = managers.AddComponent<SoundManager>();
        sound.sfxSource = managers.AddComponent<AudioSource>();
        sound.clips = new[] { new AudioClip { name = "firework_1" }, new AudioClip { name = "firework_2" }, new AudioClip { name = "firework_3" } };

        InputManager input = managers.AddComponent<InputManager>();
        input.inputTrails = new TrailRenderer[3];
        for (int i = 0; i < 3; i++) input.inputTrails[i] = new GameObject("trail_" + i).AddComponent<TrailRenderer>();

        RectTransform canvas = Child("Canvas", null);
        // The UI is built before the fireworks and the shop because BuildShop reads
        // ui.shopMenuRect and ui.skylineContainer, which the Fill call in BuildUI creates.
        UIManager ui = BuildUI(canvas);
        BuildFireworks(managers, canvas);
        BuildShop(managers, ui);

        // The tutorial gets three hints and a hint label that starts at alpha 0; its routine shows
        // the hints one per step.
        TutorialManager tutorial = managers.AddComponent<TutorialManager>();
        tutorial.hints = new[] { "TAP THE FIREWORK AT THE TOP", "THE SLOWER IT MOVES, THE MORE POINTS", "DON'T LET ANY FALL BACK" };
        tutorial.hintText = Label("hintText", canvas, 0f);
    }

    static UIManager BuildUI(RectTransform canvas)
    {
        GameObject uiObject = new GameObject("UIManager");
        UIManager ui = uiObject.AddComponent<UIManager>();
        // Lists and sprites are not types Fill creates, so they are assigned by hand. The coin
        // label array is also set before Fill runs.
        ui.lifesImages = new List<Image>();
        ui.lifeOn = new Sprite { name = "lifeOn" };
        ui.lifeOff = new Sprite { name = "lifeOff" };
        ui.coinLabels = new[] { Label("coins", canvas, 1f) };
        // After this call, every remaining null field of a supported type has its own child of the
        // canvas, so the lines below can use those fields directly.
        Fill(ui, canvas);

        ui.fade.color = new Color(0f, 0f, 0f, 1f);
        // The highscore group starts at alpha 0, and its label is parented under it. Program's
        // Visible check therefore hides the label from show until the group fades in.
        ui.highscore.alpha = 0f;
        ui.highscoreLabels = new[] { Label("highscoreLabel", ui.highscore.transform, 1f) };
        ui.levelUpText.gameObject.AddComponent<Outline>();
        ui.pauseButton.gameObject.AddComponent<Button>().interactable = false;
        ui.pauseButton.color = new Color(1f, 1f, 1f, 0f);
        ui.bonusCoinsButton.gameObject.AddComponent<Image>();
        Label("bonusCoinsLabel", ui.bonusCoinsButton.transform, 1f).text = "WATCH A VIDEO";
        Child("bonusCoinsIcon", ui.bonusCoinsButton.transform).gameObject.AddComponent<Image>();
        // A zero x and y scale keeps the bonus-coins button invisible until it is scaled up.
        ui.bonusCoinsButton.transform.localScale = new Vector3(0f, 0f, 1f);

        // Move reparents objects that Fill placed directly under the canvas into their panels.
        // SetParent with false keeps their local values.
        Move(ui.mainMenu, ui.logo, ui.logo1, ui.tapToStartBackground, ui.tapToStart, ui.highscore);
        Move(ui.HUDTopContainer, ui.scoreText, ui.lifeContainer.transform, ui.progressSlider, ui.progressSliderDecrease, ui.progressSliderIncrease, ui.currentLevelNr, ui.nextLevelNr, ui.pauseButton);
        Move(ui.continuePanel, ui.blackGlow, ui.gameOverHeaderText, ui.highscoreGameOverText, ui.tapToContinueBackdrop, ui.tapToContinue, ui.newHighScoreText, ui.highscorePanel, ui.continueButton, ui.bonusCoinsButton, ui.bonusCoinsAmount, ui.bonusCoinsText);
        Move(ui.rewardedVidPanel, ui.rewardedVideoCircle, ui.rewardedVideoCircleRect, ui.retryButton, ui.rewardedVideoProgressCircle);
        Move(ui.pausePanel, ui.tapToContinuePause);
        Move(ui.shopContainer, ui.shopMenuRect);
        ui.HUDTopContainer.anchoredPosition = new Vector2(0f, 480f);
        ui.continuePanel.gameObject.SetActive(false);
        ui.rewardedVidPanel.gameObject.SetActive(false);
        ui.pausePanel.gameObject.SetActive(false);
        // The two arrays are parallel: text i gets word i and a fully transparent white colour, so
        // none of these texts shows until it is faded in.
        string[] words = { "TAP TO START", "GAME OVER", "TAP TO CONTINUE", "NEW HIGHSCORE!", "BONUS COINS", "LEVEL UP!", "TAP TO CONTINUE" };
        Text[] hidden = { ui.tapToStart, ui.gameOverHeaderText, ui.tapToContinue, ui.newHighScoreText, ui.bonusCoinsText, ui.levelUpText, ui.tapToContinuePause };
        for (int i = 0; i < hidden.Length; i++)
        {
            hidden[i].text = words[i];
            hidden[i].color = new Color(1f, 1f, 1f, 0f);
        }
        // Three life images are created as children of lifeContainer.
        for (int i = 0; i < 3; i++) Child("life_" + i, ui.lifeContainer.transform).gameObject.AddComponent<Image>();

        Button start = Child("start", ui.mainMenu).gameObject.AddComponent<Button>();
        // The lambda reads GameManager.Instance when the button is clicked, not while the scene is
        // being built.
        start.onClick.AddListener(() => GameManager.Instance.TapToStart());
        Button shop = Child("shop", ui.shopContainer).gameObject.AddComponent<Button>();
        shop.onClick.AddListener(ui.ShowHideShop);
        ui.pauseButton.GetComponent<Button>().onClick.AddListener(() => GameManager.Instance.Pause());
        ui.pausePanel.gameObject.AddComponent<Button>().onClick.AddListener(() => GameManager.Instance.Resume());
        ui.continueButton.onClick.AddListener(() => GameManager.Instance.Retry());
        ui.rewardedVideoCircle.gameObject.AddComponent<Button>().onClick.AddListener(ui.ShowRewardedVideoForRetry);
        Button decline = ui.retryButton.gameObject.AddComponent<Button>();
        // Declining the video uses two listeners: the first hides the rewarded-video panel, then
        // the second shows game over. Runtime listeners run in the order they were added.
        decline.onClick.AddListener(() => ui.HideRewardedVideoPanel());
        decline.onClick.AddListener(() => ui.ShowGameOver(true));
        ui.bonusCoinsButton.onClick.AddListener(ui.ShowRewardedVideoForCoins);
        return ui;
    }

    static void BuildFireworks(GameObject managers, RectTransform canvas)
    {
        FireworksManager fireworks = managers.AddComponent<FireworksManager>();
        // Four difficulty levels. Each Level call takes a perfect threshold and its patterns, and
        // each Pattern call builds its fireworkOrder list by cycling through the given types.
        fireworks.levels = new[]
        {
            Level(3, Pattern(FireworkPattern.Random, 1, FireworkType.Normal), Pattern(FireworkPattern.Shape_A, 5)),
            Level(4, Pattern(FireworkPattern.Horizontal, 4, FireworkType.Normal, FireworkType.Random), Pattern(FireworkPattern.Fan, 5)),
            Level(5, Pattern(FireworkPattern.DiagonalLeft, 4, FireworkType.Normal, FireworkType.Bomb), Pattern(FireworkPattern.Shape_V, 6)),
            Level(6, Pattern(FireworkPattern.Circle_6, 6, FireworkType.Normal, FireworkType.Random, FireworkType.Bomb), Pattern(FireworkPattern.Show_5, 5))
        };
        // Each level is validated with its own index once its patterns are in place.
        for (int i = 0; i < fireworks.levels.Length; i++) fireworks.levels[i].Validate(i);

        fireworks.timeBetweenSpawns = 3f;
        fireworks.horizontalSpacing = 3f;
        fireworks.waveSpacing = 3f;
        fireworks.fanSpread = 2f;
        fireworks.levelUpParticleEffect = new GameObject("levelUpParticles").AddComponent<ParticleSystem>();
        // Five colours, one per FireworkType value from Normal to Random, in enum order.
        fireworks.bulletColors = new[] { Color.white, new Color(1f, 0.9f, 0.1f), Color.red, new Color(0.4f, 1f, 1f), new Color(0.8f, 0.4f, 1f) };
        // The text colours share the very same array object as the bullet colours, so a change to
        // one array shows in both.
        fireworks.textColors = fireworks.bulletColors;
        fireworks.bulletGradients = new[] { new Gradient(), new Gradient(), new Gradient(), new Gradient(), new Gradient() };
        fireworks.perfectHitSprites = new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite(), new Sprite() };
        fireworks.rewardingWords = new List<string> { "GREAT!", "NICE!", "GOOD!" };
        fireworks.debugLabel = Label("debugLabel", canvas, 1f);

        // Firework instances go under their own root object, while indicators and score labels go
        // under the canvas, because they are UI.
        fireworks.fireworkPool = Pool("fireworkPool", FireworkPrefab(), new GameObject("fireworks").transform, 10);
        Image indicator = Prefab("indicator").AddComponent<Image>();
        fireworks.indicatorPool = Pool("indicatorPool", indicator.gameObject, canvas, 10);
        GameObject label = Prefab("label");
        label.AddComponent<ScoreLabel>();
        label.AddComponent<Outline>();
        fireworks.labelPool = Pool("labelPool", label, canvas, 5);
    }

    static GameObject FireworkPrefab()
    {
        GameObject prefab = Prefab("firework");
        prefab.layer = 8;
        prefab.AddComponent<CircleCollider2D>();
        prefab.AddComponent<SpriteRenderer>();
        Firework firework = prefab.AddComponent<Firework>();
        firework.maxPoints = 10;
        firework.perfectHitContainer = new GameObject("perfectHitContainer");
        firework.perfectHitContainer.transform.SetParent(prefab.transform, false);
        firework.perfectHitSpriteRenderer = firework.perfectHitContainer.AddComponent<SpriteRenderer>();
        firework.fireworks = new GameObject("fireworks");
        firework.fireworksFail = new GameObject("fireworksFail");
        foreach (GameObject go in new[] { firework.fireworks, firework.fireworksFail }) go.transform.SetParent(prefab.transform, false);
        // Reflection gives every public ParticleSystem field of Firework its own child under the
        // fireworks object, named after the field. A newly added field of that type is filled
        // without any change here.
        foreach (FieldInfo field in typeof(Firework).GetFields())
        {
            if (field.FieldType == typeof(ParticleSystem))
            {
                var particles = new GameObject(field.Name);
                particles.transform.SetParent(firework.fireworks.transform, false);
                field.SetValue(firework, particles.AddComponent<ParticleSystem>());
            }
        }
        firework.trail = new GameObject("trail").AddComponent<TrailRenderer>();
        firework.trail.transform.SetParent(prefab.transform, false);
        return prefab;
    }

    static void BuildShop(GameObject managers, UIManager ui)
    {
        ShopManager shop = managers.AddComponent<ShopManager>();
        shop.price = 200;
        shop.skylines = new List<SkylineShopItem>();
        shop.skylineShopItems = new List<ShopItem>();

        // The ScrollRect and the HorizontalScrollSnap share the shopList object. ShopManager
        // reaches the ScrollRect through the snap's GetComponent, so the two components must stay
        // together.
        RectTransform list = Child("shopList", ui.shopMenuRect);
        shopList = list.gameObject.AddComponent<ScrollRect>();
        shopList.content = Child("content", list);
        shop.scrollSnap = list.gameObject.AddComponent<HorizontalScrollSnap>();

        // The last entry is COMING SOON, which ShopManager never selects, sells or picks when
        // shuffling skylines.
        string[] names = { "CITY", "HARBOR", "DESERT", "COMING SOON" };
        for (int i = 0; i < names.Length; i++)
        {
            // Skyline 0 starts unlocked with its parallax active, and the others start locked and
            // inactive. The colour components scale with i: for i = 2 the two colours are (1, 0.4,
            // 0.3) and (0.2, 1, 0.5).
            shop.skylines.Add(new SkylineShopItem
            {
                name = names[i],
                thumbnail = new Sprite { name = names[i] },
                logoReplacement = new Sprite { name = "logo " + names[i] },
                parallax = Parallax("skyline " + names[i], ui.skylineContainer, i == 0),
                isLocked = i > 0,
                fireworkColors = new List<Color> { new Color(1f, 0.2f * i, 0.3f), new Color(0.2f, 1f, 0.25f * i) }
            });

            RectTransform itemRect = Child("item " + names[i], shopList.content);
            // Each item is a 600 by 800 page at x = i * 600, so page 2 starts at 1200. ShopManager
            // finds the current page by dividing the content's x by the first child's width, which
            // is 600.
            itemRect.sizeDelta = new Vector2(PageWidth, 800f);
            itemRect.anchoredPosition = new Vector2(i * PageWidth, 0f);
            ShopItem item = itemRect.gameObject.AddComponent<ShopItem>();
            // The id equals the skyline index, which ShopManager uses as skylines[item.id].
            item.id = i;
            // buyButtonGroup is a CanvasGroup on the whole item, not only on the buy button.
            item.buyButtonGroup = itemRect.gameObject.AddComponent<CanvasGroup>();
            item.buyButtonImage = Child("buy", itemRect).gameObject.AddComponent<Image>();
            item.buyButton = item.buyButtonImage.gameObject.AddComponent<Button>();
            item.buyButton.onClick.AddListener(item.Buy);
            item.unlockedRect = new GameObject("unlockedRect");
            item.lockedRect = new GameObject("lockedRect");
            item.unlockedRect.transform.SetParent(itemRect, false);
            item.lockedRect.transform.SetParent(itemRect, false);
            // Fill runs after the explicit fields, so only the remaining ones get new children.
            // These include priceText and thumbnail, which ShopManager.Start writes to.
            Fill(item, itemRect);
            shop.skylineShopItems.Add(item);
        }
        // The background starts as the first skyline's parallax, the only one that is active.
        ui.currentBackground = shop.skylines[0].parallax;
    }

    static BackgroundParallax Parallax(string name, Transform parent, bool active)
    {
        RectTransform root = Child(name, parent);
        BackgroundParallax parallax = root.gameObject.AddComponent<BackgroundParallax>();
        parallax.foldInOutDuration = 0.5f;
        parallax.easeEffectFoldIn = Ease.InOutSine;
        parallax.easeEffectFoldOut = Ease.OutBack;
        parallax.layersToMove = new ParallaxLayer[2];
        for (int i = 0; i < 2; i++)
            parallax.layersToMove[i] = new ParallaxLayer { rect = Child("layer_" + i, root), targetY = 200f * (i + 1) };
        Fill(parallax, root);
        parallax.overlay.color = new Color(1f, 1f, 1f, 0f);
        root.gameObject.SetActive(active);
        return parallax;
    }

    static DifficultyLevel Level(int perfectThreshold, params CustomizedFireworkPattern[] patterns)
    {
        return new DifficultyLevel { perfectThreshold = perfectThreshold, patterns = patterns };
    }

    static CustomizedFireworkPattern Pattern(FireworkPattern pattern, int numberOfFireworks, params FireworkType[] order)
    {
        var fireworkOrder = new List<FireworkType>();
        // Cycles the given types over the firework count. For example, 4 fireworks with Normal and
        // Bomb give Normal, Bomb, Normal, Bomb, and a call with no types gives all Normal.
        for (int i = 0; i < numberOfFireworks; i++) fireworkOrder.Add(order.Length == 0 ? FireworkType.Normal : order[i % order.Length]);
        return new CustomizedFireworkPattern { pattern = pattern, numberOfFireworks = numberOfFireworks, fireworkOrder = fireworkOrder };
    }

    // A prefab is an inactive object outside play; the pools copy it.
    static GameObject Prefab(string name)
    {
        var prefab = new GameObject(name);
        prefab.SetActive(false);
        return prefab;
    }

    static ObjectPool Pool(string name, GameObject prefab, Transform container, int startAmount)
    {
        ObjectPool pool = new GameObject(name).AddComponent<ObjectPool>();
        pool.objectForPooling = prefab;
        pool.container = container;
        pool.startAmount = startAmount;
        return pool;
    }

    static RectTransform Child(string name, Transform parent)
    {
        // Creating the object with a RectTransform makes the cast below valid. SetParent with
        // worldPositionStays false keeps the transform local to the parent.
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return (RectTransform)go.transform;
    }

    static Text Label(string name, Transform parent, float alpha)
    {
        Text text = Child(name, parent).gameObject.AddComponent<Text>();
        // Labels are white. An alpha of 0 makes a label start invisible, and Program's show skips
        // any text below 0.01 alpha.
        text.color = new Color(1f, 1f, 1f, alpha);
        return text;
    }

    static void Move(Transform parent, params Component[] children)
    {
        foreach (Component child in children) child.transform.SetParent(parent, false);
    }

    /// <summary>Gives each empty UI reference of the script an object named after the field.</summary>
    static void Fill(MonoBehaviour script, Transform parent)
    {
        // GetFields with no flags returns only public fields. A field that is already set is kept,
        // and fields of other types stay null. For example, a null Text field named scoreText gets
        // a child called scoreText carrying a Text component.
        foreach (FieldInfo field in script.GetType().GetFields())
        {
            Type type = field.FieldType;
            if (field.GetValue(script) != null) continue;
            if (type == typeof(GameObject)) field.SetValue(script, Child(field.Name, parent).gameObject);
            else if (type == typeof(Transform) || type == typeof(RectTransform)) field.SetValue(script, Child(field.Name, parent));
            else if (type == typeof(Image) || type == typeof(Text) || type == typeof(CanvasGroup) || type == typeof(Button) || type == typeof(Slider))
                field.SetValue(script, Child(field.Name, parent).gameObject.AddComponent(type));
        }
    }
}
