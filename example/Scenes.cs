/*
 * Builds both scenes in code as EngineHost scene builders. Register stores BuildMenu and BuildGame
 * under MENU and GAME, and EngineHost calls one when a load of that name is carried out. Helpers
 * create UI objects at local positions under a parent, text labels, named buttons whose names are
 * the words GameHost clicks, panels hidden through an Animator's isHidden flag, and prefabs kept
 * out of the live scene. The builders wire every manager's fields to these objects. Nothing made
 * inside a builder wakes at once: after the builder returns, EngineHost sends Awake and OnEnable
 * to the active objects, and Start follows on later frames in creation order.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the MENU and GAME scenes in code: the objects, components and field values that the
/// scene files would hold. Art is a blank placeholder and words on panels are plain.
/// </summary>
public static class Scenes
{
    // AchievementManager's save names, then the trophy for earning them all.
    static readonly string[] trophyNames = ((string[])typeof(AchievementManager).GetField("achievementSaveNames", BindingFlags.NonPublic | BindingFlags.Instance)
        .GetValue(new AchievementManager())).Append("AllAchievementsEarned").ToArray();

    /// <summary>
    /// Must run before the first LoadScene. LoadPendingScene looks the builder up by name, and the
    /// dictionary throws KeyNotFoundException for a name that is not registered.
    /// </summary>
    public static void Register()
    {
        EngineHost.SceneBuilders["MENU"] = BuildMenu;
        EngineHost.SceneBuilders["GAME"] = BuildGame;
    }

    /// <summary>
    /// The object is parented without keeping its world position, so x and y are local to the
    /// parent. Inside a builder, SetActive(false) only records the flag, and the object and its
    /// children get no Awake until something activates them later.
    /// </summary>
    static GameObject Ui(string name, Transform parent, float x, float y, bool active = true)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        go.SetActive(active);
        return go;
    }

    static GameObject Label(string name, Transform parent, string text, float x, float y, bool active = true)
    {
        GameObject go = Ui(name, parent, x, y, active);
        go.AddComponent<Text>().text = text;
        return go;
    }

    /// <summary>
    /// The object's name is the word GameHost.Click matches, so typing "play" invokes the action
    /// given for the play button.
    /// </summary>
    static Button Click(string name, Transform parent, float x, float y, Action onClick)
    {
        Button button = Ui(name, parent, x, y).AddComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>
    /// The panel object stays active and appears in Print. Setting isHidden to true makes GameHost
    /// treat everything under it as off screen, so its buttons are refused until isHidden becomes
    /// false.
    /// </summary>
    static Animator HiddenPanel(string name, Transform parent)
    {
        Animator animator = Ui(name, parent, 0, 0).AddComponent<Animator>();
        animator.SetBool("isHidden", true);
        return animator;
    }

    static Transform Point(string name, float x, float z)
    {
        GameObject go = new GameObject(name);
        go.transform.position = new Vector3(x, 0, z);
        return go.transform;
    }

    static GameObject Star(string name, Transform parent, float x, float y)
    {
        GameObject star = Ui(name, parent, x, y, false);
        star.AddComponent<Image>().color = Color.yellow;
        return star;
    }

    /// <summary>
    /// MakePrefab keeps the effect out of Objects and away from every message. It serves only as an
    /// original that Instantiate copies.
    /// </summary>
    static ParticleSystem Effect(string name, float lifetime)
    {
        GameObject go = new GameObject(name);
        ParticleSystem particles = go.AddComponent<ParticleSystem>();
        ParticleSystem.MainModule main = particles.main;
        main.startLifetimeMultiplier = lifetime;
        EngineHost.MakePrefab(go);
        return particles;
    }

    /// <summary>
    /// When this prefab is instantiated, EngineHost's Rewire points effectSFX at the copy's own
    /// AudioSource. This works because both the field's owner and its value are in the map of
    /// copied objects.
    /// </summary>
    static ParticleSystem GameOverDeathEffect()
    {
        ParticleSystem effect = Effect("GameOverDeathEffect", 1f);
        AudioSource sound = effect.gameObject.AddComponent<AudioSource>();
        sound.clip = new AudioClip("Explosion");
        effect.gameObject.AddComponent<GameOverEnemyDeath>().effectSFX = sound;
        return effect;
    }

    /// <summary>
    /// The root carries the follower component and a child label with the same name and empty text.
    /// The child must exist before MakePrefab, which marks only the children present at that
    /// moment.
    /// </summary>
    static GameObject LabelPrefab(string name, Type follower)
    {
        GameObject label = new GameObject(name, typeof(RectTransform), follower);
        Label(name, label.transform, "", 0, 0);
        EngineHost.MakePrefab(label);
        return label;
    }

    public static void BuildMenu()
    {
        GameObject managers = new GameObject("GameManager");
        GameManager gameManager = managers.AddComponent<GameManager>();
        PlayerSettings playerSettings = managers.AddComponent<PlayerSettings>();
        gameManager.adInstance = managers.AddComponent<InterstitialGoogleAd>();
        // The win sequence runs on this GameManager, which outlives MENU: its prefab goes with it.
        gameManager.gameOverDeathEffect = GameOverDeathEffect();
        gameManager.gameOverDeathEffect.transform.SetParent(managers.transform, false);

        // The clip is set during the build, so MusicManager's Awake and OnEnable, which run only
        // after the builder returns, already see it.
        new GameObject("MusicManager", typeof(MusicManager), typeof(AudioSource)).GetComponent<AudioSource>().clip = new AudioClip("Music");
        new GameObject("AchievementManager", typeof(AchievementManager));

        Transform canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas)).transform;
        UIMenuManager menu = new GameObject("UIMenuManager", typeof(UIMenuManager)).GetComponent<UIMenuManager>();
        menu.playerSettings = playerSettings;
        // The statistics texts stand 60 apart, going down from y = 1500 to y = 1260, all at x =
        // 540.
        menu.highScoreText = Label("HighScoreText", canvas, "", 540, 1500);
        menu.fewestMovesText = Label("FewestMovesText", canvas, "", 540, 1440);
        menu.totalPlaysText = Label("TotalPlaysText", canvas, "", 540, 1380);
        menu.dragonsSlainText = Label("DragonsSlainText", canvas, "", 540, 1320);
        menu.bestTimeText = Label("BestTimeText", canvas, "", 540, 1260);

        menu.settingsPanel = HiddenPanel("SettingsPanel", canvas);
        Transform settings = menu.settingsPanel.transform;
        menu.musicToggleText = Label("MusicToggleText", settings, "", 300, 1100);
        menu.sfxToggleText = Label("SFXToggleText", settings, "", 780, 1100);

        menu.achievementsPanel = HiddenPanel("AchievementsPanel", canvas);
        Transform achievements = menu.achievementsPanel.transform;
        // Trophies are created in trophyNames order, so entry i of achievementTrophyImage belongs
        // to trophyNames[i].
        menu.achievementTrophyImage = new GameObject[trophyNames.Length];
        for (int i = 0; i < trophyNames.Length; i++)
        {
            // Titles step down 80 per row: the first sits at y 1700, the fourth at 1460. Each
            // trophy is the title's child, 400 to the left. Hidden searches upward through the
            // title to AchievementsPanel, so the trophy hides with the panel.
            GameObject title = Label(trophyNames[i], achievements, trophyNames[i], 540, 1700 - 80 * i);
            GameObject trophy = Ui(trophyNames[i] + "Trophy", title.transform, -400, 0);
            trophy.AddComponent<AchievementImage>().achievementTrophyName = trophyNames[i];
            trophy.AddComponent<Image>();
            menu.achievementTrophyImage[i] = trophy;
        }

        Purchaser purchaser = new GameObject("Purchaser", typeof(Purchaser)).GetComponent<Purchaser>();
        purchaser.playerSettings = playerSettings;

        // The first four buttons sit on the canvas and can be clicked at once. The buttons from
        // close-settings to restore sit on SettingsPanel, and close-achievements sits on
        // AchievementsPanel, so they are refused while those panels have isHidden set.
        Click("play", canvas, 540, 900, gameManager.StartGameAndCheckForSave);
        Click("tutorial", canvas, 540, 750, gameManager.StartTutorial);
        Click("settings", canvas, 300, 300, menu.OpenSettings);
        Click("achievements", canvas, 780, 300, menu.OpenAchievements);
        Click("close-settings", settings, 540, 1700, menu.CloseSettings);
        Click("music", settings, 300, 1100, gameManager.ToggleMusicOnOff);
        Click("sfx", settings, 780, 1100, gameManager.ToggleSFXOnOff);
        Click("reset", settings, 540, 800, menu.ResetStatistics);
        Click("remove-ads", settings, 540, 600, purchaser.BuyNonConsumable);
        Click("restore", settings, 540, 450, purchaser.RestorePurchases);
        Click("close-achievements", achievements, 540, 100, menu.CloseAchievements);
    }

    public static void BuildGame()
    {
        // This is the only Rigidbody built in either scene. EngineHost's trigger check needs a
        // Rigidbody on one side of a pair, so enemy–enemy and enemy–house overlaps send no
        // OnTriggerEnter.
        GameObject hero = new GameObject("Player", typeof(Rigidbody), typeof(AudioSource));
        hero.layer = 8;
        hero.tag = "Player";
        // At (0, 0, -28), Cell gives column 2 and z index 0, which is row 4. Print therefore draws
        // the hero in the middle of the bottom row.
        hero.transform.position = new Vector3(0, 0, -28);
        hero.AddComponent<SphereCollider>().radius = 2;

        Grid grid = new GameObject("Grid", typeof(Grid)).GetComponent<Grid>();
        grid.player = hero.transform;
        // 1 << 8 | 1 << 9 is 768, covering layer 8 (the hero and enemies) and layer 9 (the house).
        // The wallMask of 512 is layer 9 alone.
        grid.unwalkableMask = (1 << 8) | (1 << 9);
        grid.wallMask = 1 << 9;
        grid.gridWorldSize = new Vector2(50, 70);
        grid.nodeRadius = 5;
        grid.offset = 4;

        // The house stays at the origin, the centre cell where Print always writes House. Neither
        // its collider nor the hero's is a trigger, so the two never form a trigger pair.
        GameObject house = new GameObject("House", typeof(AudioSource));
        house.layer = 9;
        house.AddComponent<SphereCollider>().radius = 4;
        HouseFire fire = house.AddComponent<HouseFire>();
        fire.houseFireSFX = house.GetComponent<AudioSource>();
        fire.houseFireSFX.clip = new AudioClip("Fire");
        GameObject flames = new GameObject("HouseFire");
        flames.transform.SetParent(house.transform, false);
        fire.houseFireParticleSystem = flames.AddComponent<ParticleSystem>();
        fire.houseFireParticleSystem.playOnAwake = false;

        Player player = hero.AddComponent<Player>();
        player.rb = hero.GetComponent<Rigidbody>();
        player.playerMoveSound = new AudioClip("Move");
        player.playerPunchSound = new AudioClip("Punch");
        // Every effect is a prefab, so these fields hold originals for copying. SelfDestruct and
        // AutoScaler, added afterwards, come along in every copy.
        player.deathEffect = Effect("DeathEffect", 1f);
        player.deathEffect.gameObject.AddComponent<SelfDestruct>().timeInSecondsBeforeDestruction = 0.5f;
        player.levelUpEffect = Effect("LevelUpEffect", 1f);
        player.levelUpEffect.gameObject.AddComponent<AutoScaler>().scaleSpeed = 1f;
        player.levelDownEffect = Effect("LevelDownEffect", 1f);

        GameObject enemyPrefab = new GameObject("Enemy", typeof(AudioSource));
        enemyPrefab.layer = 8;
        enemyPrefab.tag = "Enemy";
        SphereCollider enemyCollider = enemyPrefab.AddComponent<SphereCollider>();
        enemyCollider.radius = 2;
        // A trigger with no Rigidbody. It meets only the hero's Rigidbody, and fires when the two
        // centres are closer than 2 + 2 = 4.
        enemyCollider.isTrigger = true;
        Enemy enemy = enemyPrefab.AddComponent<Enemy>();
        enemy.enemyMoveSound = new AudioClip("EnemyMove");
        enemy.enemyPunchSound = new AudioClip("EnemyPunch");
        // Each public field ending in Model gets its own child. Print shows the name of the first
        // active child, so these names are what appear on the board.
        foreach (FieldInfo field in typeof(Enemy).GetFields().Where(f => f.Name.EndsWith("Model")))
        {
            // A model child for each model field, named by it: armouredOrcModel is "ArmouredOrc".
            GameObject model = new GameObject(char.ToUpper(field.Name[0]) + field.Name[1..^5]);
            model.transform.SetParent(enemyPrefab.transform, false);
            field.SetValue(enemy, model);
        }
        // This comes only after the model children are attached, because MakePrefab marks just the
        // children it finds at that moment.
        EngineHost.MakePrefab(enemyPrefab);

        // Start order matters: EnemyManager, then ObjectPooler, then UIManager.
        EnemyManager enemies = new GameObject("EnemyManager", typeof(EnemyManager)).GetComponent<EnemyManager>();
        enemies.enemyPrefab = enemyPrefab;
        enemies.player = hero;
        enemies.gameOverDeathEffect = GameOverDeathEffect();
        // Five spawn points stand on each edge. For example, i = 2 gives right (20, 0), left (-20,
        // 0), up (0, 28) and down (0, -28). The x steps of 10 and z steps of 14 match the board
        // cells that Print's Cell uses.
        for (int i = 0; i < 5; i++)
        {
            enemies.RightSpawn.Add(Point("RightSpawn", 20, -28 + 14 * i));
            enemies.LeftSpawn.Add(Point("LeftSpawn", -20, -28 + 14 * i));
            enemies.UpSpawn.Add(Point("UpSpawn", -20 + 10 * i, 28));
            enemies.DownSpawn.Add(Point("DownSpawn", -20 + 10 * i, -28));
        }

        // Created after EnemyManager and before UIManager, because Frame sends Start by walking
        // objects in creation order.
        ObjectPooler pooler = new GameObject("ObjectPooler", typeof(ObjectPooler)).GetComponent<ObjectPooler>();
        pooler.objectToPool = enemyPrefab;
        pooler.amountToPool = 24;

        new GameObject("AchievementManager", typeof(AchievementManager));

        UIManager ui = new GameObject("UIManager", typeof(UIManager)).GetComponent<UIManager>();
        UIManagerTutorial tutorial = new GameObject("UIManagerTutorial", typeof(UIManagerTutorial)).GetComponent<UIManagerTutorial>();

        Canvas canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler)).GetComponent<Canvas>();
        // The UI positions below, such as 540 and 1840, are laid out on this 1080 by 1920
        // reference.
        canvas.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1080, 1920);
        Transform root = canvas.transform;

        ui.enemyLevelTextPrefab = LabelPrefab("EnemyLevelText", typeof(EnemyLevelText));
        ui.enemyLevelText = Ui("EnemyLevelTexts", root, 0, 0).transform;
        ui.playerLevelTextPrefab = LabelPrefab("PlayerLevelText", typeof(PlayerLevelText));
        ui.playerLevelText = Ui("PlayerLevelTexts", root, 0, 0).transform;

        GameObject topWindow = Ui("TopWindow", root, 540, 1840);
        ui.moveText = Label("MoveText", topWindow.transform, "MOVES: 0", -250, 0);
        ui.timerText = Label("TimerText", topWindow.transform, "TIME: 00:00", 250, 0);
        ui.pauseButton = Click("pause", root, 1000, 1840, ui.OpenMenu);

        ui.GameGoalPanel = Ui("GameGoalPanel", root, 540, 960);
        ui.GameGoalPanel.AddComponent<Image>().color = new Color(0, 0, 0, 1);
        Label("GameGoalText", ui.GameGoalPanel.transform, "SLAY THE 4096 DRAGON", 0, 0);
        ui.GameGoalPanel.AddComponent<HideAfterTime>();

        // MenuPanel starts inactive, so resume, retry and save-and-menu are refused and left out
        // of Print until something activates it.
        ui.MenuPanel = Ui("MenuPanel", root, 540, 960, false);
        Click("resume", ui.MenuPanel.transform, 0, 200, ui.CloseMenu);
        Click("retry", ui.MenuPanel.transform, 0, 0, ui.RetryFromPauseMenuButton);
        Click("save-and-menu", ui.MenuPanel.transform, 0, -200, ui.ReturnToMenuAndSaveFromPauseMenuButon);

        ui.GameOverPanel = Ui("GameOverPanel", root, 540, 960, false);
        Transform over = ui.GameOverPanel.transform;
        ui.labelText = Label("LabelText", over, "", 0, 700);
        ui.bestTimeText = Label("BestTimeText", over, "BEST TIME", -250, 500);
        ui.bestTimeValueText = Label("BestTimeValueText", over, "", -250, 450);
        ui.timeValueText = Label("TimeValueText", over, "", -250, 400);
        // The stars start inactive and also sit under the inactive game-over panel. A star shows
        // only when both it and the panel are active.
        ui.newBestTimeStar = Star("NewBestTimeStar", over, -400, 500);
        ui.fewestMovesText = Label("FewestMovesText", over, "FEWEST MOVES", 250, 500);
        ui.fewestMovesValueText = Label("FewestMovesValueText", over, "", 250, 450);
        ui.movesValueText = Label("MovesValueText", over, "", 250, 400);
        ui.newFewestMovesStar = Star("NewFewestMovesStar", over, 100, 500);
        ui.bestScoreText = Label("BestScoreText", over, "BEST SCORE", -250, 200);
        ui.bestScoreValueText = Label("BestScoreValueText", over, "", -250, 150);
        ui.scoreValueText = Label("ScoreValueText", over, "", -250, 100);
        ui.newBestScoreStar = Star("NewBestScoreStar", over, -400, 200);
        ui.newBestScoreStar.AddComponent<LoopRotate>().rotation = new Vector3(0, 0, 90);
        ui.dragonsSlainText = Label("DragonsSlainText", over, "DRAGONS SLAIN", 250, 200);
        ui.dragonsSlainValueText = Label("DragonsSlainValueText", over, "", 250, 150);
        ui.newDragonSlainStar = Star("NewDragonSlainStar", over, 100, 200);
        ui.totalPlaysValueText = Label("TotalPlaysValueText", over, "", -250, -50);
        ui.slayRateValueText = Label("SlayRateValueText", over, "", 250, -50);
        Click("again", over, -200, -400, ui.RetryAfterWinOrLossButton);
        Click("menu", over, 200, -400, ui.ReturnToMenuAfterWinOrLossButton);

        ui.achievementAlert = HiddenPanel("AchievementAlert", root);
        // The alert text lies under a hidden panel, so Print leaves it out while isHidden is true.
        ui.achievemntAlertText = Label("AchievementAlertText", ui.achievementAlert.transform, "", 540, 1600);

        tutorial.TutorialWindow = Ui("TutorialWindow", root, 540, 960, false);
        tutorial.tutorialText = Label("TutorialText", tutorial.TutorialWindow.transform, "", 0, 100).GetComponent<Text>();
        Click("next", tutorial.TutorialWindow.transform, 0, -200, tutorial.CloseTutorialWindow);
        tutorial.TutorialLowerWindow = Ui("TutorialLowerWindow", root, 540, 200, false);
        tutorial.tutorialLowerText = Label("TutorialLowerText", tutorial.TutorialLowerWindow.transform, "", 0, 0).GetComponent<Text>();
        tutorial.TutorialFailedWindow = Ui("TutorialFailedWindow", root, 540, 960, false);
        Label("TutorialFailedText", tutorial.TutorialFailedWindow.transform, "TUTORIAL FAILED", 0, 200);
        Click("tutorial-retry", tutorial.TutorialFailedWindow.transform, -200, 0, tutorial.RetryTutorial);
        Click("tutorial-menu", tutorial.TutorialFailedWindow.transform, 200, 0, tutorial.ReturnToMainMenu);

        // The camera stands 100 above the board's centre, turned 90 degrees to look straight down.
        // An orthographic size of 45, which Unity takes as half the view's height, spans z from
        // -45 to 45 and so covers the spawn rows at ±28.
        GameObject eye = new GameObject("Main Camera", typeof(Camera));
        eye.tag = "MainCamera";
        eye.transform.position = new Vector3(0, 100, 0);
        eye.transform.localRotation = Quaternion.Euler(90, 0, 0);
        Camera mainCamera = eye.GetComponent<Camera>();
        mainCamera.orthographicSize = 45;

        DeviceSettings device = new GameObject("DeviceSettings", typeof(DeviceSettings)).GetComponent<DeviceSettings>();
        device.mainCamera = mainCamera;
        device.mainCanvas = canvas;
        device.topWindow = topWindow;

        GameObject levelLabel = Ui("LevelUpAndDownText", root, 0, 0);
        // LevelUpAndDownText receives the Player built above; no other Player is built.
        levelLabel.AddComponent<LevelUpAndDownText>().player = player;
        Label("LevelUpAndDownLabel", levelLabel.transform, "LEVEL", 0, 0);
    }
}
