/*
 * Checks single rules directly on the managers: the hero's slide and enemy shifts in Grid,
 * spawning and strikes in EnemyManager, counters and trophy ranges in AchievementManager, and the
 * bests kept by PlayerSettings.Save. Refused moves, ties and tutorial edge cases are driven
 * through Session commands. Most tests start from NewGame, set fields or prefs by hand and then
 * call one method, so each expected value follows from the inputs shown. Rows in the table-driven
 * loops share prefs and run in order, so later rows see what earlier ones stored.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Session;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests : System.IDisposable
{
    public void Dispose() => RemoveFolders();

    [Fact]
    public void HeroSlidesOverFreeCellsIntoEnemiesAndStopsAtTheHouseAndEdges()
    {
        NewGame();
        Grid grid = Grid.Instance;
        // One enemy at (-20, 0) blocks the left column, while the house at (0, 0) blocks the
        // middle.
        Place(1, -20, 0);
        // An empty row lets the hero slide from edge to edge.
        Assert.Equal(At(20, -14), grid.MoveToNode(At(-20, -14), "right"));
        Assert.Equal(At(-20, -14), grid.MoveToNode(At(20, -14), "left"));
        // Sliding left from (20, 0) stops at (10, 0), the cell before the house; sliding down the
        // middle column stops at (0, 14) for the same reason.
        Assert.Equal(At(10, 0), grid.MoveToNode(At(20, 0), "left"));
        Assert.Equal(At(0, 14), grid.MoveToNode(At(0, 28), "down"));
        // A slide into the enemy at (-20, 0) ends on its cell, from either side.
        Assert.Equal(At(-20, 0), grid.MoveToNode(At(-20, 28), "down"));
        Assert.Equal(At(-20, 0), grid.MoveToNode(At(-20, -14), "up"));
        Assert.Equal(At(10, 28), grid.MoveToNode(At(10, -14), "up"));
        // An unknown direction returns the starting cell.
        Assert.Equal(At(10, -14), grid.MoveToNode(At(10, -14), "sideways"));
    }

    [Fact]
    public void EnemiesShiftOneFreeCellButNotOffTheEdgeIntoTheHouseOrAnotherEnemy()
    {
        NewGame();
        Grid grid = Grid.Instance;
        Place(1, -20, 0);
        Place(1, -20, 14);
        // A shift moves exactly one free cell. Down is blocked by the enemy below, edges keep the
        // cell on left and right, and (10, 0) can't step left into the house.
        Assert.Equal(At(-10, 14), grid.EnemyShiftNode(At(-20, 14), "right"));
        Assert.Equal(At(-20, 28), grid.EnemyShiftNode(At(-20, 14), "up"));
        Assert.Equal(At(-20, 14), grid.EnemyShiftNode(At(-20, 14), "down"));
        Assert.Equal(At(-20, 14), grid.EnemyShiftNode(At(-20, 14), "left"));
        Assert.Equal(At(20, 14), grid.EnemyShiftNode(At(20, 14), "right"));
        Assert.Equal(At(10, 28), grid.EnemyShiftNode(At(10, 28), "up"));
        Assert.Equal(At(10, -28), grid.EnemyShiftNode(At(10, -28), "down"));
        Assert.Equal(At(10, 0), grid.EnemyShiftNode(At(10, 0), "left"));
    }

    [Fact]
    public void SpawnsRaiseTheStrongestThenBringWeakOnesThenNearTheTop()
    {
        NewGame();
        EnemyManager manager = EnemyManager.Instance;
        // The pool's next object is taken before spawning, and the asserts show that the spawn
        // used it.
        GameObject next = ObjectPooler.SharedInstance.GetPooledObject();
        // With a new strongest needed and an array value of 4, the spawn is level 32, becomes the
        // highest, and enters at x 20 for a "left" move.
        manager.needNewHighLevelEnemy = true;
        manager.enemyLevelsArrayValue = 4;
        manager.spawnCounter = 0;
        manager.SpawnEnemies("left");
        Assert.Equal(32, next.GetComponent<Enemy>().enemyLevel);
        Assert.Same(next, manager.highestLevelEnemy);
        Assert.Equal(20f, next.transform.position.x);
        Assert.True(next.activeSelf);

        next = ObjectPooler.SharedInstance.GetPooledObject();
        // With the counter at 0, a spawn is level 1 or 2 and raises the counter to 1. At 5, a
        // spawn is level 8 or 16 and the counter wraps to 0, while the 32 stays highest.
        manager.SpawnEnemies("down");
        Assert.Contains(next.GetComponent<Enemy>().enemyLevel, new[] { 1, 2 });
        Assert.Equal(1, manager.spawnCounter);
        manager.spawnCounter = 5;
        next = ObjectPooler.SharedInstance.GetPooledObject();
        manager.SpawnEnemies("right");
        Assert.Contains(next.GetComponent<Enemy>().enemyLevel, new[] { 8, 16 });
        Assert.Equal(0, manager.spawnCounter);
        Assert.Same(manager.highestLevelEnemy, Enemies.Single(e => e.enemyLevel == 32).gameObject);
    }

    [Fact]
    public void OnlyEnemiesBesideTheHeroStrikeAndBelowOneTheHeroDies()
    {
        NewGame();
        // Only the three enemies orthogonally beside (0, -28) strike: the 1 at (10, -28), the 2 at
        // (-10, -28) and the 4 at (0, -14). The 8 two cells away, the 16 on the diagonal and the
        // distant 32 don't, so the level becomes 100 - 7 = 93.
        GameManager.Instance.playerLevel = 100;
        Place(1, 10, -28);
        Place(2, -10, -28);
        Place(4, 0, -14);
        Place(8, 20, -28);
        Place(16, 10, -14);
        Place(32, 0, 14);
        EnemyManager.Instance.AttackPlayer(HeroAt);
        Assert.Equal(100 - 1 - 2 - 4, GameManager.Instance.playerLevel);
        Assert.True(Player.Instance.gameObject.activeSelf);

        // At level 7, the same strikes bring the hero to 0 and remove it.
        GameManager.Instance.playerLevel = 7;
        EnemyManager.Instance.AttackPlayer(HeroAt);
        Assert.False(Player.Instance.gameObject.activeSelf);
    }

    [Fact]
    public void MovesIntoTheHouseAndOffTheBoardAreRefused()
    {
        Session s = NewGame();
        // Each cell faces the house or an edge in the direction of its key.
        foreach (var (cell, key) in new[] { (At(10, 0), "left"), (At(-10, 0), "right"), (At(0, 14), "down"), (At(-20, -28), "left"), (At(20, 28), "up"), (At(20, -14), "right"), (At(-10, -28), "down") })
        {
            Player.Instance.transform.position = cell;
            // The position, SetTempVec and the grid are all updated before each key, so the move
            // starts from that cell.
            Player.Instance.SetTempVec(cell);
            Grid.Instance.UpdateGrid();
            s.Do(key);
            Assert.Equal(cell, HeroAt);
        }
        Assert.Equal("MOVES: 0", TextOf("MoveText"));
    }

    [Fact]
    public void ATieKillsBothInEachDirection()
    {
        // Each row places a level-3 hero and a level-3 enemy in line, covering up, down, left and
        // right.
        foreach (var (x, z, key, enemyX, enemyZ) in new[] { (0, -28, "up", 0, -14), (0, 28, "down", 0, 14), (0, -28, "left", -20, -28), (0, -28, "right", 20, -28) })
        {
            Session s = new Session();
            // Puts a level-3 hero at (x, z) with one move, a score of 0 and one second, plus one
            // level-3 enemy.
            s.WriteSave(3, x, z, 1, 0, 1, (3, enemyX, enemyZ));
            s.Do("play", key);
            Assert.False(Player.Instance.gameObject.activeSelf);
            Assert.Empty(Enemies);
        }
    }

    [Fact]
    public void MonsterKillsAreCountedByKindAndTrophiesAwardedOnce()
    {
        new Session();
        AchievementManager achievements = AchievementManager.Instance;
        achievements.SaveMonstersDefeated(4);
        achievements.SaveMonstersDefeated(8);
        achievements.SaveMonstersDefeated(4096);
        Assert.Equal(2, PlayerPrefs.GetInt("SkeletonsDefeated"));
        Assert.False(PlayerPrefs.HasKey(""));

        // Rows share prefs in order. A second check at 100 returns "earned" instead of awarding
        // again, and each higher count awards its own title.
        foreach (var (key, count, result, title) in new[] {
            ("SkeletonsDefeated", 99, "notEarned", null), ("SkeletonsDefeated", 100, "awarded", "DEFEAT 100 SKELETONS"),
            ("SkeletonsDefeated", 100, "earned", null), ("TotalDragonsSlain", 1, "awarded", "1ST DRAGON DEFEATED"),
            ("TotalDragonsSlain", 100, "awarded", "DEFEAT 100 DRAGONS"), ("TotalPlays", 99, "notEarned", null),
            ("TotalPlays", 100, "awarded", "PLAY 100 GAMES"), ("TotalPlays", 1000, "awarded", "PLAY 1000 GAMES") })
        {
            PlayerPrefs.SetInt(key, count);
            Assert.Equal(result, achievements.CheckAchievement(key));
            if (title != null) Assert.Equal(title, achievements.GetTempAchievementName());
        }
    }

    [Fact]
    public void MoveAndTimeTrophiesFollowTheirRangesAndAllEarnedNeedsEveryOne()
    {
        new Session();
        AchievementManager achievements = AchievementManager.Instance;
        string[] trophies = { "SlimesDefeatedAchievement", "SpidersDefeatedAchievement", "SkeletonsDefeatedAchievement",
            "GoblinsDefeatedAchievement", "OrcsDefeatedAchievement", "TrollsDefeatedAchievement", "DarkKnightsDefeatedAchievement",
            "DarkWizardsDefeatedAchievement", "FirstDragonSlainDefeatedAchievement", "100DragonsSlainDefeatedAchievement", "WonIn40Moves",
            "WonIn60Moves", "WonIn80Moves", "100GamesPlayed", "1000GamesPlayed", "WonIn1MinOrLess", "WonIn3MinOrLess", "WonIn5MinOrLess" };
        // Each row starts with no move or time trophy: moves or seconds, the title awarded (none: not earned), easier trophies marked too.
        foreach (var (key, value, title, easier) in new[] {
            ("FewestMoves", 81, null, ""), ("FewestMoves", 80, "80 MOVES", ""), ("FewestMoves", 61, "80 MOVES", ""),
            ("FewestMoves", 60, "60 MOVES", "WonIn80Moves"), ("FewestMoves", 40, "40 MOVES", "WonIn60Moves WonIn80Moves"),
            ("BestTime", 301, null, ""), ("BestTime", 300, "5 MINUTES", ""), ("BestTime", 299, "5 MINUTES", ""), ("BestTime", 180, "3 MINUTES", "WonIn5MinOrLess"),
            ("BestTime", 179, "3 MINUTES", "WonIn5MinOrLess"), ("BestTime", 60, "1 MINUTE", "WonIn3MinOrLess WonIn5MinOrLess"), ("BestTime", 45, "1 MINUTE", "") })
        {
            // Every WonIn trophy is reset to false so that each row starts with none. The value is
            // written both as moves and as minutes and seconds (299 gives 4 and 59), and the key
            // picks which one is checked.
            foreach (string trophy in trophies.Where(t => t.StartsWith("WonIn"))) PlayerPrefs.SetString(trophy, "false");
            PlayerPrefs.SetInt("FewestMoves", value);
            PlayerPrefs.SetInt("BestTimeMinutes", value / 60);
            PlayerPrefs.SetInt("BestTimeSeconds", value % 60);
            // The bounds are inclusive: 80 moves and 300 seconds earn, while 81 and 301 don't.
            Assert.Equal(title == null ? "notEarned" : "awarded", achievements.CheckAchievement(key));
            if (title != null) Assert.EndsWith(title + " OR LESS", achievements.GetTempAchievementName());
            // Only the listed easier trophies are checked; the 45-second row lists none.
            Assert.All(easier.Split(' ', System.StringSplitOptions.RemoveEmptyEntries), t => Assert.True(achievements.DisplayTrophy(t)));
        }

        // With any one of the 18 trophies false, the all-earned check fails.
        foreach (string missing in trophies)
        {
            foreach (string trophy in trophies) PlayerPrefs.SetString(trophy, trophy == missing ? "false" : "true");
            Assert.Equal("notEarned", achievements.CheckAchievement("EarnedAllAchievements"));
        }
        // The loop left only the last trophy false, so setting it makes all 18 true.
        PlayerPrefs.SetString(trophies.Last(), "true");
        Assert.Equal("awarded", achievements.CheckAchievement("EarnedAllAchievements"));
        Assert.True(achievements.DisplayTrophy("AllAchievementsEarned"));
    }

    [Fact]
    public void SaveKeepsTheBestTimeFewestMovesAndHighScore()
    {
        NewGame();
        PlayerPrefs.SetInt("BestTimeMinutes", 2);
        PlayerPrefs.SetInt("BestTimeSeconds", 30);
        PlayerPrefs.SetInt("FewestMoves", 50);
        PlayerPrefs.SetInt("HighScore", 100);
        // Each row: this game's time, moves and score, then the bests kept and which of the three are new.
        foreach (var (minutes, seconds, moves, score, best, fewest, high, news) in new[] {
            (2, 40, 60, 50, "2:30", 50, 100, "---"), (2, 30, 50, 100, "2:30", 50, 100, "---"), (3, 0, 51, 99, "2:30", 50, 100, "---"),
            (2, 10, 49, 101, "2:10", 49, 101, "TMS"), (1, 59, 70, 0, "1:59", 49, 101, "T--") })
        {
            // Each row's time, moves and score go into the managers, and the new-best flags are
            // cleared before Save. Trace: equal values (2:30, 50, 100) aren't new, 2:10, 49 and
            // 101 beat all three, and 1:59 beats only the time.
            UIManager.Instance.minutes = minutes;
            UIManager.Instance.seconds = seconds;
            GameManager.Instance.numberOfMoves = moves;
            GameManager.Instance.score = score;
            UIManager.Instance.newBestTime = UIManager.Instance.newFewestMoves = UIManager.Instance.newBestScore = false;
            PlayerSettings.Instance.Save();
            Assert.Equal(best, PlayerPrefs.GetInt("BestTimeMinutes") + ":" + PlayerPrefs.GetInt("BestTimeSeconds"));
            Assert.Equal(fewest, PlayerPrefs.GetInt("FewestMoves"));
            Assert.Equal(high, PlayerPrefs.GetInt("HighScore"));
            Assert.Equal(news, (UIManager.Instance.newBestTime ? "T" : "-") + (UIManager.Instance.newFewestMoves ? "M" : "-") + (UIManager.Instance.newBestScore ? "S" : "-"));
        }
        // Each of the five Save calls adds one slain dragon.
        Assert.Equal(5, PlayerPrefs.GetInt("TotalDragonsSlain"));
    }

    [Fact]
    public void ASaveIsIgnoredWhileTheTutorialIsUnfinished()
    {
        Session s = new Session();
        // After reset, the next play opens the tutorial window with the hero back at (0, 0, -28),
        // despite the stored board.
        s.Do("play", "up", "pause", "save-and-menu", "settings", "reset", "play");
        Assert.True(UIManagerTutorial.Instance.TutorialWindow.activeSelf);
        Assert.Equal(new Vector3(0, 0, -28), HeroAt);
    }

    [Fact]
    public void DyingInTheTutorialOffersRetryAndMenu()
    {
        Session s = new Session(tutorialDone: false);
        s.Do("tutorial", "next");
        // A level-8 enemy above the hero kills it on "up". The loss opens the tutorial's failed
        // window instead of the game-over panel.
        Place(8, 0, -14);
        s.Do("up", "wait 1");
        Assert.True(UIManagerTutorial.Instance.TutorialFailedWindow.activeSelf);
        Assert.False(UIManager.Instance.GameOverPanel.activeSelf);
        s.Do("tutorial-retry");
        Assert.True(Player.Instance.gameObject.activeSelf);
        Assert.StartsWith("WELCOME", TextOf("TutorialText"));
        Place(8, 0, -14);
        // After the retry, a second death followed by the tutorial's menu button returns to the
        // menu scene.
        s.Do("next", "up", "wait 1", "tutorial-menu");
        Assert.Equal("MENU", SceneManager.GetActiveScene().name);
    }
}
