/*
 * Plays the game end to end through Session commands such as "play", "up", "swipe" or "pause",
 * then checks the scene, board, on-screen texts, stored prefs and save file that each job leaves
 * behind. Helpers imported from Session (NewGame, Place, ClearBoard, At, HeroAt, Enemies, TextOf,
 * Find) arrange and read the board between commands. Board cells use x from -20 to 20 in steps of
 * 10 and z from -28 to 28 in steps of 14. The hero starts at (0, -28) and can never enter (0, 0).
 * Each test builds its own Session, and Dispose removes the folders afterwards.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Session;

/// <summary>One short test a job the game offers, played through the example's commands.</summary>
public class JobTests : IDisposable
{
    /// <summary>
    /// xUnit builds a fresh instance for every test and disposes it afterwards, so RemoveFolders
    /// runs after each test, whether it passes or fails.
    /// </summary>
    public void Dispose() => RemoveFolders();

    /// <summary>
    /// Returns the angle between two rotations in degrees. The absolute dot product is the cosine
    /// of half the turn, and taking the absolute value treats q and -q as the same rotation.
    /// Math.Min caps rounding above 1, which would make Acos return NaN. Multiplying acos by 360/π
    /// doubles the half angle into degrees. Example: identity against a 90° yaw gives a dot of
    /// 0.7071, acos gives π/4, and π/4 × 360/π = 90.
    /// </summary>
    static float Angle(Quaternion a, Quaternion b) => (float)(Math.Acos(Math.Min(1, Math.Abs(a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w))) * 360 / Math.PI);

    [Fact]
    public void NewGameStartsWithTheHeroAndThreeEnemies()
    {
        Session s = new Session();
        s.Do("play");
        Assert.Equal("GAME", SceneManager.GetActiveScene().name);
        Assert.Equal(3, GameManager.Instance.playerLevel);
        Assert.Equal(At(0, -28), HeroAt);
        Assert.Equal(new[] { 1, 1, 2 }, Enemies.Select(e => e.enemyLevel).OrderBy(l => l));
        // The single level-2 enemy is both the one the manager marks highest and the one the
        // screen lists as "Spider 2".
        Assert.Same(EnemyManager.Instance.highestLevelEnemy, Enemies.Single(e => e.enemyLevel == 2).gameObject);
        Assert.Contains("Spider 2", s.Screen);
        Assert.Equal("MOVES: 0", TextOf("MoveText"));
        // Four seconds pass with no move, and the timer still reads 00:00; after moves it runs, as
        // the next test shows.
        s.Do("wait 4");
        Assert.False(Find("GameGoalPanel").activeSelf);
        Assert.Equal("TIME: 00:00", TextOf("TimerText"));
    }

    [Fact]
    public void ArrowKeysSlideTheHeroToTheHouseAndTheEdge()
    {
        Session s = NewGame();
        // "up" slides from z -28 to -14 and stops because (0, 0) is blocked. The second "up"
        // therefore changes nothing, and the count stays at 1.
        s.Do("up");
        Assert.Equal(At(0, -14), HeroAt);
        s.Do("up");
        Assert.Equal(At(0, -14), HeroAt);
        Assert.Equal("MOVES: 1", TextOf("MoveText"));
        // The board is cleared before "left" so nothing stands in the row; the hero slides two
        // cells to the edge at x -20.
        ClearBoard();
        s.Do("left", "wait 1");
        Assert.Equal(At(-20, -14), HeroAt);
        Assert.Equal("MOVES: 2", TextOf("MoveText"));
        Assert.NotEqual("TIME: 00:00", TextOf("TimerText"));
    }

    [Fact]
    public void SwipeLeansTheHeroAndMovesItPast120Pixels()
    {
        Session s = NewGame();
        // A swipe of exactly 120 pixels only leans the hero (z rises above -28) and counts no
        // move. At 121 pixels it slides up to z -14, so the threshold is strictly above 120.
        s.Do("swipe 540 500 540 620");
        Assert.Equal("MOVES: 0", TextOf("MoveText"));
        Assert.True(HeroAt.z > -28f);
        s.Do("swipe 540 500 540 621");
        Assert.Equal(At(0, -14), HeroAt);
        Assert.Equal("MOVES: 1", TextOf("MoveText"));

        // A drag one way and a flick the other start no move into the house or off the board.
        Flick(new Vector2(540, 440), new Vector2(540, 750));
        Assert.Equal("MOVES: 1", TextOf("MoveText"));
        // Trace: the first flick ends upward toward the house; "down" is move 2, to z -28; the
        // second flick ends downward, off the board. After clearing, "right" is move 3, to x 20,
        // and the last flick ends rightward, off the edge.
        s.Do("down");
        Flick(new Vector2(540, 560), new Vector2(540, 300));
        ClearBoard();
        s.Do("right");
        Flick(new Vector2(480, 500), new Vector2(740, 500));
        Assert.Equal("MOVES: 3", TextOf("MoveText"));

        // Each flick starts at (540, 500), holds the lean point for 30 moved frames, then ends at
        // the end point. The wait lets any move finish before the count is read.
        void Flick(Vector2 lean, Vector2 end)
        {
            EngineHost.SetTouch(new Vector2(540, 500), TouchPhase.Began);
            EngineHost.Frame();
            for (int frame = 0; frame < 30; frame++)
            {
                EngineHost.SetTouch(lean, TouchPhase.Moved);
                EngineHost.Frame();
            }
            EngineHost.SetTouch(end, TouchPhase.Ended);
            s.Do("wait 1");
        }
    }

    [Fact]
    public void ContactSlaysALowerEnemyAndAnEqualOneKillsBoth()
    {
        Session s = NewGame();
        // The far level-2 enemy is marked strongest, so the level-1 kill at (0, -14) is an
        // ordinary one. The level goes 3 + 1 = 4, the score stays 0, and a new level-1 enemy joins
        // the placed level 2.
        Place(2, 20, 28, strongest: true);
        Place(1, 0, -14);
        s.Do("up");
        Assert.Equal(At(0, -14), HeroAt);
        Assert.Equal(4, GameManager.Instance.playerLevel);
        Assert.Equal(0, GameManager.Instance.score);
        Assert.Equal(new[] { 1, 2 }, Enemies.Select(e => e.enemyLevel).OrderBy(l => l));

        ClearBoard();
        // Killing the strongest level-2 enemy raises the level 4 + 2 = 6, scores 2, counts one
        // spider and leaves one new enemy of level 4.
        Place(2, -20, -14, strongest: true);
        s.Do("left");
        Assert.Equal(At(-20, -14), HeroAt);
        Assert.DoesNotContain(Enemies, e => e.transform.position == HeroAt);
        Assert.Equal(6, GameManager.Instance.playerLevel);
        Assert.Equal(2, GameManager.Instance.score);
        Assert.Equal(1, PlayerPrefs.GetInt("SpidersDefeated"));
        Assert.Equal(new[] { 4 }, Enemies.Select(e => e.enemyLevel));
        Assert.Contains("effect DeathEffect(Clone)", s.Screen);
        Assert.Contains("effect LevelUpEffect(Clone)", s.Screen);

        ClearBoard();
        // The level-6 enemy matches the hero's level of 6, so contact removes both and shows the
        // loss text.
        Enemy twin = Place(6, 20, -14);
        s.Do("right", "wait 1");
        Assert.False(Player.Instance.gameObject.activeSelf);
        Assert.False(twin.gameObject.activeSelf);
        Assert.Equal("THEY GOT YOU :(", TextOf("LabelText"));
        // An empty JSON save is written so that the "quit" after a loss can be seen deleting it.
        File.WriteAllText(SavePath, "{}");
        s.Do("quit");
        Assert.False(File.Exists(SavePath));
    }

    [Fact]
    public void EnemiesShiftStrikeAndOneEnters()
    {
        Session s = NewGame();
        Enemy walker = Place(1, -20, 28);
        Enemy striker = Place(1, 20, -14);
        // Trace of "right": the hero slides to (20, -28), and the walker shifts one cell right to
        // x -10. The striker sits just above the hero's new cell at the right edge, so it stays
        // put and strikes for 1, taking the level from 3 to 2. One enemy enters on the left edge,
        // opposite the move.
        s.Do("right");
        Assert.Equal(At(20, -28), HeroAt);
        Assert.Equal(At(-10, 28), walker.transform.position);
        Assert.Equal(At(20, -14), striker.transform.position);
        Assert.Equal(2, GameManager.Instance.playerLevel);
        Assert.Contains("effect LevelDownEffect(Clone)", s.Screen);
        Enemy entered = Enemies.Single(e => e != walker && e != striker);
        Assert.Equal(-20f, entered.transform.position.x);

        // Twenty level-2 enemies fill every cell whose x isn't 0, and the two appended at (0, -28)
        // and (0, -14) make 22. With the hero at (0, 14) and the house at (0, 0), only (0, 28) is
        // free.
        var crowd = new[] { -20, -10, 10, 20 }.SelectMany(x => new[] { -28, -14, 0, 14, 28 }.Select(z => (2, (float)x, (float)z)));
        s.Do("pause", "save-and-menu");
        s.WriteSave(1000, 0, 14, 10, 5, 30, crowd.Append((2, 0, -28)).Append((2, 0, -14)).ToArray());
        // "up" takes the one free cell at (0, 28), then "left" stops on the enemy cell (-10, 28).
        // The count is back at 22 afterwards.
        s.Do("play", "up", "left");
        Assert.Equal(22, Enemies.Count);
        Assert.Equal(At(-10, 28), HeroAt);
    }

    [Fact]
    public void SlayingTheDragonWinsAndSavesTheBests()
    {
        Session s = new Session();
        // The save holds a level-5000 hero at (0, -28) with 30 moves, a score of 40 and 65
        // seconds, plus a level-4096 dragon just above it and three small enemies.
        s.WriteSave(5000, 0, -28, 30, 40, 65, (4096, 0, -14), (1, -20, 28), (1, -20, 0), (2, 0, 28));
        s.Do("play");
        string up = s.Do("up");
        Assert.Empty(Enemies);
        // Splitting on the effect name gives one more piece than there are matches, so subtracting
        // one counts them: three death effects, one per enemy besides the dragon.
        Assert.Equal(3, up.Split("effect GameOverDeathEffect(Clone)").Length - 1);
        // The winning move is counted once the hero lands, after the score.
        Assert.Equal(40 + 4096 + 10000 / 30 + 2000 / (66 + 1), GameManager.Instance.score);
        Assert.Equal("YOU SLAYED THE DRAGON :D", TextOf("LabelText"));
        // The 65 saved seconds become 66, shown as 01:06, after the winning move, and the 30 moves
        // become 31.
        Assert.Equal("01:06", TextOf("TimeValueText"));
        Assert.Equal("31", TextOf("MovesValueText"));
        Assert.Equal(GameManager.Instance.score, PlayerPrefs.GetInt("HighScore"));
        Assert.Equal(31, PlayerPrefs.GetInt("FewestMoves"));
        Assert.Equal(66, PlayerPrefs.GetInt("BestTimeMinutes") * 60 + PlayerPrefs.GetInt("BestTimeSeconds"));
        Assert.Equal(1, PlayerPrefs.GetInt("TotalPlays"));
        Assert.Equal(1, PlayerPrefs.GetInt("TotalDragonsSlain"));
        Assert.Equal(Color.yellow, Find("BestScoreText").GetComponent<Text>().color);
        // The star's rotation is read now and compared after two seconds, to show it has turned by
        // more than 45°.
        Quaternion star = Find("NewBestScoreStar").transform.localRotation;
        Assert.False(UIManager.Instance.achievementAlert.GetBool("isHidden"));
        Assert.Equal("1ST DRAGON DEFEATED", TextOf("AchievementAlertText"));
        // Two seconds later the alert has moved on to the next title this win earned, since 31
        // moves is within 40.
        s.Do("wait 2");
        Assert.Equal("SLAY DRAGON IN 40 MOVES OR LESS", TextOf("AchievementAlertText"));
        Assert.True(Angle(star, Find("NewBestScoreStar").transform.localRotation) > 45f);
        s.Do("background");
        Assert.False(File.Exists(SavePath));
    }

    [Fact]
    public void LosingBurnsTheHouseSavesThePlayAndEndsTheMatch()
    {
        // This leaves 22 slimes: the 5×5 board minus the house at (0, 0) and the cells (10, -28)
        // and (20, -28), so the hero at (10, -28) has one free cell to its right. HighScore starts
        // at 30 so that the saved score of 40 beats it.
        Session s = new Session(true, 1080, 1920, null, ("HighScore", 30));
        (int, float, float)[] slimes = new[] { -20f, -10f, 0f, 10f, 20f }.SelectMany(x => new[] { -28f, -14f, 0f, 14f, 28f }.Select(z => (1, x, z)))
            .Where(e => (e.x, e.z) != (0f, 0f) && (e.z > -28 || e.x < 10)).ToArray();
        s.WriteSave(1000, 10, -28, 10, 40, 65, slimes);
        s.Do("play");
        string right = s.Do("right");
        // Moving into (20, -28) lets one enemy enter, taking the count from 22 to 23, and the
        // strike that follows sets the house on fire.
        Assert.Equal(23, Enemies.Count);
        Assert.Contains("effect HouseFire", right);
        Assert.Contains("sound Fire", right);
        s.Do("wait 1");
        Assert.Equal("THEY GOT YOU :(", TextOf("LabelText"));
        Assert.Equal("-", TextOf("TimeValueText"));
        Assert.Equal("-", TextOf("MovesValueText"));
        Assert.Equal(1, PlayerPrefs.GetInt("TotalPlays"));
        Assert.Equal(40, PlayerPrefs.GetInt("HighScore"));

        // After the loss, keys are ignored: the hero stays at (20, -28), the count stays at 11 and
        // the play isn't counted a second time.
        s.Do("up", "left");
        Assert.Equal(At(20, -28), HeroAt);
        Assert.Equal("MOVES: 11", TextOf("MoveText"));
        Assert.Equal(1, PlayerPrefs.GetInt("TotalPlays"));
        File.WriteAllText(SavePath, "{}");
        s.Do("background");
        Assert.False(File.Exists(SavePath));
    }

    [Fact]
    public void PauseStopsTheGameAndRetryStartsOver()
    {
        Session s = NewGame();
        // While paused, neither "down" nor two seconds of waiting change the hero's cell or the
        // timer text.
        s.Do("up", "pause");
        string time = TextOf("TimerText");
        s.Do("down", "wait 2");
        Assert.Equal(At(0, -14), HeroAt);
        Assert.Equal(time, TextOf("TimerText"));
        s.Do("resume", "down");
        Assert.Equal(At(0, -28), HeroAt);
        Assert.NotEqual(time, TextOf("TimerText"));
        // Retrying from pause restarts with zero moves and the three starting enemies.
        s.Do("pause", "retry");
        Assert.Equal("MOVES: 0", TextOf("MoveText"));
        Assert.Equal(3, Enemies.Count);
        Assert.Equal(1, PlayerPrefs.GetInt("TotalPlays"));
    }

    [Fact]
    public void SaveAndMenuThenPlayResumesTheBoard()
    {
        Session s = NewGame();
        Place(2, 0, -14, strongest: true);
        s.Do("up", "wait 5", "pause");
        // The board part of the screen is the text between the first "==\n" and "MoveText". It is
        // compared after reloading to show that the same layout comes back.
        string board = s.Screen.Split("MoveText")[0].Split("==\n")[1];
        Assert.Equal("TIME: 00:06", TextOf("TimerText"));
        s.Do("save-and-menu");
        Assert.Equal("MENU", SceneManager.GetActiveScene().name);
        Assert.True(File.Exists(SavePath));
        s.Do("quit");
        // A new Session built on the old one's Data acts as a fresh launch with the same stored
        // data.
        s = new Session(data: s.Data);
        s.Do("play");
        Assert.Equal(board, s.Screen.Split("MoveText")[0].Split("==\n")[1]);
        Assert.Equal("MOVES: 1", TextOf("MoveText"));
        Assert.Equal(2, GameManager.Instance.score);
        Assert.Equal("TIME: 00:07", TextOf("TimerText"));
        // Loading the save on play deletes the file.
        Assert.False(File.Exists(SavePath));

        // Backgrounding writes the save again and retry deletes it. After up, background, left and
        // quit, the next launch shows 2 moves, so quitting also stored the later left move.
        s.Do("background");
        Assert.True(File.Exists(SavePath));
        s.Do("pause", "retry");
        Assert.False(File.Exists(SavePath));
        s.Do("up", "background", "left", "quit");
        s = new Session(data: s.Data);
        s.Do("play");
        Assert.Equal("MOVES: 2", TextOf("MoveText"));
    }

    [Fact]
    public void AfterGameOverAgainPlaysAnewAndMenuGoesBack()
    {
        Session s = new Session();
        // A level-40 hero below a level-64 enemy dies on the first "up".
        s.WriteSave(40, 0, -28, 10, 40, 65, (64, 0, -14));
        s.Do("play", "up", "wait 1");
        File.WriteAllText(SavePath, "{}");
        s.Do("again");
        Assert.Equal("GAME", SceneManager.GetActiveScene().name);
        Assert.True(Player.Instance.gameObject.activeSelf);
        Assert.Equal((3, 0), (GameManager.Instance.playerLevel, GameManager.Instance.score));
        Assert.Equal("MOVES: 0", TextOf("MoveText"));
        Assert.False(File.Exists(SavePath));

        ClearBoard();
        // Killing the strongest and then losing to a level-8 enemy leaves values that "menu" must
        // reset, along with deleting the save.
        Place(2, 0, -14, strongest: true);
        s.Do("up");
        ClearBoard();
        Place(8, -20, -14);
        s.Do("left", "wait 1");
        File.WriteAllText(SavePath, "{}");
        s.Do("menu");
        Assert.Equal("MENU", SceneManager.GetActiveScene().name);
        Assert.Equal((3, 0, 0), (GameManager.Instance.playerLevel, GameManager.Instance.numberOfMoves, GameManager.Instance.score));
        Assert.False(File.Exists(SavePath));
    }

    [Fact]
    public void TutorialOpensItsWindowsInOrder()
    {
        Session s = new Session(tutorialDone: false);
        s.Do("play");
        Assert.StartsWith("WELCOME", TextOf("TutorialText"));
        Assert.Empty(Enemies);
        // The first three moves bring no enemy; the fourth opens the next window and brings the
        // first one.
        s.Do("next", "up", "down", "up");
        Assert.Empty(Enemies);
        s.Do("down");
        Assert.StartsWith("EACH TIME YOU MOVE", TextOf("TutorialText"));
        Assert.Single(Enemies);
        s.Do("next");
        Assert.StartsWith("YOU CAN SLAY", TextOf("TutorialText"));
        s.Do("next");
        ClearBoard();
        // Each later window waits for a kill of the strongest: first above the hero, then at (-20,
        // -14) after "left".
        Place(2, 0, -14, strongest: true);
        s.Do("up");
        Assert.StartsWith("WHEN YOU SLAY THE STRONGEST", TextOf("TutorialText"));
        s.Do("next");
        ClearBoard();
        Place(4, -20, -14, strongest: true);
        s.Do("left");
        Assert.StartsWith("MONSTERS MOVE AFTER YOU", TextOf("TutorialText"));
        s.Do("next");
        Assert.StartsWith("YOU HAVE COMPLETED", TextOf("TutorialText"));
        Assert.Equal("true", PlayerPrefs.GetString("TutorialComplete"));
    }

    [Fact]
    public void MenuShowsTheStatisticsAndResetClearsThem()
    {
        // These prefs feed the menu texts; the best time joins minutes 2 and seconds 5 as 02:05.
        Session s = new Session(true, 1080, 1920, null, ("HighScore", 1234), ("FewestMoves", 55), ("TotalPlays", 9), ("TotalDragonsSlain", 2), ("BestTimeMinutes", 2), ("BestTimeSeconds", 5));
        Assert.Equal("HIGH SCORE: 1234", TextOf("HighScoreText"));
        Assert.Equal("FEWEST MOVES: 55", TextOf("FewestMovesText"));
        Assert.Equal("TOTAL PLAYS: 9", TextOf("TotalPlaysText"));
        Assert.Equal("DRAGONS\n SLAIN\n2", TextOf("DragonsSlainText"));
        Assert.Equal("BEST TIME: 02:05", TextOf("BestTimeText"));
        // Reset deletes the keys outright rather than writing zeros, and the menu texts redraw at
        // once.
        s.Do("settings", "reset");
        Assert.Equal("HIGH SCORE: 0", TextOf("HighScoreText"));
        Assert.Equal("BEST TIME: 00:00", TextOf("BestTimeText"));
        Assert.False(PlayerPrefs.HasKey("HighScore") || PlayerPrefs.HasKey("TotalPlays"));
    }

    [Fact]
    public void PanelsOpenAndCloseAndEarnedTrophiesAreYellow()
    {
        // Only WonIn40Moves is earned, so its text and trophy are yellow while the 60-move trophy
        // stays white.
        Session s = new Session(true, 1080, 1920, null, ("WonIn40Moves", "true"));
        Assert.Contains("SettingsPanel isHidden=True", s.Do("settings", "close-settings"));
        Assert.Contains("SettingsPanel isHidden=False", s.Do("settings"));
        Assert.Contains("AchievementsPanel isHidden=False", s.Do("achievements"));
        Assert.Contains("WonIn40Moves: \"WonIn40Moves\" at (540,900) yellow", s.Screen);
        Assert.Contains("image WonIn40MovesTrophy: yellow", s.Screen);
        Assert.Contains("image WonIn60MovesTrophy: white", s.Screen);
        Assert.Contains("AchievementsPanel isHidden=True", s.Do("close-achievements"));
    }

    [Fact]
    public void MusicAndSoundTogglesAreSavedAndObeyed()
    {
        Session s = new Session();
        AudioSource music = MusicManager.Instance.GetComponent<AudioSource>();
        Assert.True(music.isPlaying);
        // From the menu, the music toggle can't be clicked until the settings panel is open, and
        // the refused click leaves the music playing.
        Assert.StartsWith("can't click 'music' now", s.Do("music"));
        Assert.True(music.isPlaying);
        s.Do("settings", "music");
        Assert.Equal("MUSIC\nOFF", TextOf("MusicToggleText"));
        Assert.Equal("false", PlayerPrefs.GetString("CanMusicPlay"));
        Assert.False(music.isPlaying);
        s.Do("music");
        Assert.Equal("MUSIC\nON", TextOf("MusicToggleText"));
        Assert.True(music.isPlaying);
        s.Do("sfx");
        Assert.Equal("SFX\nOFF", TextOf("SFXToggleText"));
        Assert.Equal("false", PlayerPrefs.GetString("CanSFXPlay"));
        s.Do("play");
        ClearBoard();
        // With SFX off, a level-50 strike still sets the house on fire but prints no "sound" line.
        Place(50, -20, -14);
        string strike = s.Do("left");
        Assert.Contains("effect HouseFire", strike);
        Assert.DoesNotContain("sound", strike);
    }

    [Fact]
    public void AchievementsCountKillsAndAwardOnce()
    {
        // The count starts one short of 100 slimes. Killing a level-1 enemy reaches 100, and the
        // alert appears during the loss that follows.
        Session s = new Session(true, 1080, 1920, null, ("SlimesDefeated", 99));
        s.Do("play");
        ClearBoard();
        Place(1, 0, -14);
        s.Do("up");
        Assert.Equal(100, PlayerPrefs.GetInt("SlimesDefeated"));
        ClearBoard();
        Place(8, -20, -14);
        s.Do("left", "wait 0.5");
        Assert.Equal("DEFEAT 100 SLIMES", TextOf("AchievementAlertText"));
        Assert.Equal("true", PlayerPrefs.GetString("SlimesDefeatedAchievement"));
        Assert.Equal("earned", AchievementManager.Instance.CheckAchievement("SlimesDefeated"));
    }

    [Fact]
    public void AnAdShowsOnceMoreThanTwoPlaysAreCounted()
    {
        Session s = new Session(true, 1080, 1920, null, ("PlayCountForAds", 3));
        // Ad is true when the output of the given commands includes the placeholder ad line.
        bool Ad(params string[] commands) => s.Printed(commands).Contains("[ad] placeholder");
        void Lose()
        {
            ClearBoard();
            Place(8, 0, -14);
            s.Do("up", "wait 1");
        }
        // The count: 3 at start; each retry and each loss add one; an ad sets it back to 0.
        Assert.True(Ad("play"));
        // Trace: "play" at 3 showed an ad and reset the count to 0. Two retries reach 2 with no
        // ad, and the third reaches 3 and shows one.
        Assert.False(Ad("pause", "retry", "pause", "retry"));
        Assert.True(Ad("pause", "retry"));
        s.Do("pause", "retry");
        Lose();
        // A retry (1) and a loss (2) leave "again" with no ad. The next loss makes 3, so "again"
        // shows one.
        Assert.False(Ad("again"));
        Lose();
        Assert.True(Ad("again"));
        s.Do("pause", "retry");
        Lose();
        // A retry (1) and a loss (2) mean neither menu nor play shows an ad. The next loss makes
        // 3, and "menu" shows the ad and leaves 0.
        Assert.False(Ad("menu"));
        Assert.False(Ad("play"));
        Lose();
        Assert.True(Ad("menu"));
        Assert.Equal(0, PlayerPrefs.GetInt("PlayCountForAds"));
    }

    [Fact]
    public void RemoveAdsIsDeclinedUnpaidAndRestoreReportsThePlatform()
    {
        Session s = new Session();
        // With no paid purchase, remove-ads is declined. Restore is refused on the default
        // platform and goes ahead once the platform is set to iPhone.
        Assert.Contains("PaymentDeclined", s.Printed("settings", "remove-ads"));
        Assert.False(PlayerSettings.Instance.GetRemoveAds());
        Assert.Contains("Not supported on this platform", s.Printed("restore"));
        Application.platform = RuntimePlatform.IPhonePlayer;
        Assert.Contains("RestorePurchases continuing: True", s.Printed("restore"));

        // Approving the non-consumable product turns remove-ads on, after which even a count of 5
        // shows no ad on play.
        UnityEngine.Purchasing.UnityPurchasing.ApprovePurchase(Purchaser.kProductIDNonConsumable);
        Assert.True(PlayerSettings.Instance.GetRemoveAds());
        PlayerPrefs.SetInt("PlayCountForAds", 5);
        Assert.DoesNotContain("[ad]", s.Printed("play"));
    }

    [Fact]
    public void TallPhoneGetsTheLargeLayoutAndOthersKeepTheSmallOne()
    {
        // A 1125×2436 screen gets an orthographic size of 53, a 750×1500 reference resolution and
        // a top window 42 units lower. The default screen keeps 45, 1080×1920 and 1840.
        Session s = new Session(true, 1125, 2436);
        s.Do("play");
        Assert.Equal(53f, Camera.main.orthographicSize);
        Assert.Equal(new Vector2(750, 1500), Find("Canvas").GetComponent<CanvasScaler>().referenceResolution);
        Assert.Equal(1840f - 42f, Find("TopWindow").transform.localPosition.y);

        new Session().Do("play");
        Assert.Equal(45f, Camera.main.orthographicSize);
        Assert.Equal(new Vector2(1080, 1920), Find("Canvas").GetComponent<CanvasScaler>().referenceResolution);
        Assert.Equal(1840f, Find("TopWindow").transform.localPosition.y);
    }

    [Fact]
    public void LevelLabelsFollowTheirOwnersAndPulse()
    {
        Session s = NewGame();
        // On maps a cell in the x 0 column to screen coordinates, so label positions are checked
        // against board cells.
        Vector2 On(float z) => Camera.main.WorldToScreenPoint(At(0, z));
        Enemy slime = Place(1, 0, -14);
        s.Do("wait 0.1");
        GameObject label = EngineHost.Objects.Single(go => go.activeInHierarchy && go.GetComponent<EnemyLevelText>()?.enemy == slime);
        // Labels sit at the screen point 5 units below their owner. The slime at z -14 has its
        // label at z -19, and the hero's label lands there too after the hero moves in.
        Assert.Equal(On(-19), (Vector2)label.transform.position);
        Assert.Equal("1", label.GetComponentInChildren<Text>().text);
        s.Do("up");
        Text heroLabel = Player.Instance.playerLevelText.GetComponentInChildren<Text>();
        Assert.Equal("4", heroLabel.text);
        Assert.Equal(On(-19), (Vector2)heroLabel.transform.position);
        Assert.Equal(14, heroLabel.fontSize);

        ClearBoard();
        Place(1, -10, -28);
        // A strike for 1 takes the level from 4 to 3 and enlarges the label's font, which returns
        // to 14 within 0.2 seconds.
        Assert.Contains("effect LevelDownEffect(Clone)", s.Do("down"));
        Assert.Equal("3", heroLabel.text);
        Assert.True(heroLabel.fontSize > 14);
        s.Do("wait 0.2");
        Assert.Equal(14, heroLabel.fontSize);

        GameObject follower = Find("LevelUpAndDownText");
        // The follower sits at z -23, 5 units above the hero at z -28.
        Assert.Equal(On(-23), (Vector2)follower.transform.position);
        s.Do("pause", "retry");
        // Retry destroys the old follower, and Unity's bool conversion reports a destroyed object
        // as false. A new follower appears at the same point.
        Assert.False(follower);
        Assert.Equal(On(-23), (Vector2)Find("LevelUpAndDownText").transform.position);
    }

    [Fact]
    public void EffectsOfAKillAndAStrikeScaleSoundAndDestroyThemselves()
    {
        Session s = NewGame();
        Place(1, 0, -14);
        Assert.Contains("effect DeathEffect(Clone)", s.Do("up"));
        // The death effect is already gone when the move ends, while the level-up effect has grown
        // past a scale of 1.5.
        Assert.Null(Find("DeathEffect(Clone)"));
        Assert.True(Find("LevelUpEffect(Clone)").transform.localScale.x > 1.5f);

        ClearBoard();
        // The hero at (0, -14) moves down to (0, -28), next to a level-50 enemy at (-10, -28) that
        // kills it.
        Place(50, -10, -28);
        string strike = s.Do("down");
        Assert.Contains("effect GameOverDeathEffect(Clone)", strike);
        Assert.Contains("sound Explosion", strike);
        Assert.Contains("effect HouseFire", strike);
        Assert.Contains("sound Fire", strike);
        s.Do("wait 1");
        Assert.Null(Find("GameOverDeathEffect(Clone)"));
    }

    [Fact]
    public void SmoothlyLookTurnsAStepTowardThePoint()
    {
        new Session();
        Transform looker = new GameObject("Looker").transform;
        // At(10, 0) lies due +x of the new looker at the origin, so the target is a 90° yaw. One
        // step must close between 5% and 30% of it, leaving an angle of 63° to 85.5°.
        Quaternion turned = UtilityMethods.SmoothlyLook(looker, At(10, 0));
        Quaternion target = Quaternion.LookRotation(Vector3.right);
        float before = Angle(Quaternion.identity, target);
        Assert.InRange(Angle(turned, target), before * 0.7f, before * 0.95f);
        looker.localRotation = turned;
        // Looking at its own position leaves the rotation unchanged.
        Assert.Equal(turned, UtilityMethods.SmoothlyLook(looker, looker.position));

        // Under a parent yawed 90°, local identity already faces +x, and the result lands within
        // 1° of the target, so the returned rotation is expressed in world terms.
        Transform turnedParent = new GameObject("Parent").transform;
        turnedParent.Rotate(new Vector3(0, 90, 0));
        looker.SetParent(turnedParent, false);
        looker.localRotation = Quaternion.identity;
        Assert.True(Angle(UtilityMethods.SmoothlyLook(looker, At(10, 0)), target) < 1f);
    }
}
