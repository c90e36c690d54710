using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests : System.IDisposable
{
    public void Dispose() => Session.RemoveFolders();

    static Vector3 At(float x, float z) => new Vector3(x, 0, z);

    [Fact]
    public void HeroSlidesOverFreeCellsIntoEnemiesAndStopsAtTheHouseAndEdges()
    {
        Session.NewGame();
        Grid grid = Grid.Instance;
        Session.Place(1, -20, 0);
        Assert.Equal(At(20, -14), grid.MoveToNode(At(-20, -14), "right"));
        Assert.Equal(At(-20, -14), grid.MoveToNode(At(20, -14), "left"));
        Assert.Equal(At(10, 0), grid.MoveToNode(At(20, 0), "left"));
        Assert.Equal(At(0, 14), grid.MoveToNode(At(0, 28), "down"));
        Assert.Equal(At(-20, 0), grid.MoveToNode(At(-20, 28), "down"));
        Assert.Equal(At(-20, 0), grid.MoveToNode(At(-20, -14), "up"));
        Assert.Equal(At(10, 28), grid.MoveToNode(At(10, -14), "up"));
        Assert.Equal(At(10, -14), grid.MoveToNode(At(10, -14), "sideways"));
    }

    [Fact]
    public void EnemiesShiftOneFreeCellButNotOffTheEdgeIntoTheHouseOrAnotherEnemy()
    {
        Session.NewGame();
        Grid grid = Grid.Instance;
        Session.Place(1, -20, 0);
        Session.Place(1, -20, 14);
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
        Session.NewGame();
        EnemyManager manager = EnemyManager.Instance;
        GameObject next = ObjectPooler.SharedInstance.GetPooledObject();
        manager.needNewHighLevelEnemy = true;
        manager.enemyLevelsArrayValue = 4;
        manager.spawnCounter = 0;
        manager.SpawnEnemies("left");
        Assert.Equal(32, next.GetComponent<Enemy>().enemyLevel);
        Assert.Same(next, manager.highestLevelEnemy);
        Assert.Equal(20f, next.transform.position.x);
        Assert.True(next.activeSelf);

        string[] directions = { "down", "right", "left", "down", "right" };
        foreach (string direction in directions)
        {
            next = ObjectPooler.SharedInstance.GetPooledObject();
            manager.SpawnEnemies(direction);
            Assert.Contains(next.GetComponent<Enemy>().enemyLevel, new[] { 1, 2 });
        }
        Assert.Equal(5, manager.spawnCounter);
        foreach (string direction in directions)
        {
            manager.spawnCounter = 5;
            next = ObjectPooler.SharedInstance.GetPooledObject();
            manager.SpawnEnemies(direction);
            Assert.Contains(next.GetComponent<Enemy>().enemyLevel, new[] { 8, 16 });
            Assert.Equal(0, manager.spawnCounter);
        }
        Assert.Same(manager.highestLevelEnemy, Session.Enemies.Single(e => e.enemyLevel == 32).gameObject);

        manager.enemyLevelsArrayValue = 1;
        next = ObjectPooler.SharedInstance.GetPooledObject();
        manager.SpawnEnemies("right");
        Assert.Equal(1, next.GetComponent<Enemy>().enemyLevel);
        Assert.Equal(-20f, next.transform.position.x);
    }

    [Fact]
    public void OnlyEnemiesBesideTheHeroStrikeAndBelowOneTheHeroDies()
    {
        Session s = Session.NewGame();
        GameManager.Instance.playerLevel = 100;
        Session.Place(1, 10, -28);
        Session.Place(2, -10, -28);
        Session.Place(4, 0, -14);
        Session.Place(8, 20, -28);
        Session.Place(16, 10, -14);
        Session.Place(32, 0, 0 + 14);
        EnemyManager.Instance.AttackPlayer(Session.HeroAt);
        Assert.Equal(100 - 1 - 2 - 4, GameManager.Instance.playerLevel);
        Assert.True(Player.Instance.gameObject.activeSelf);

        GameManager.Instance.playerLevel = 7;
        EnemyManager.Instance.AttackPlayer(Session.HeroAt);
        Assert.False(Player.Instance.gameObject.activeSelf);
        s.Do("wait 1");
        Assert.Equal("THEY GOT YOU :(", Session.TextOf("LabelText"));
    }

    [Fact]
    public void TheTwentyThirdEnemyOnTheBoardLosesTheGame()
    {
        Session s = Session.NewGame();
        for (int i = 0; i < 22; i++) Session.Place(1, -20 + 10 * (i % 5), -14 + 14 * (i / 5 % 4));
        Assert.True(Player.Instance.canMove);
        Session.Place(1, 20, 28);
        Assert.False(Player.Instance.canMove);
        s.Do("wait 1");
        Assert.Equal("THEY GOT YOU :(", Session.TextOf("LabelText"));
    }

    [Fact]
    public void MovesIntoTheHouseAndOffTheBoardAreRefused()
    {
        Session s = Session.NewGame();
        foreach (var (cell, key) in new[] { (At(10, 0), "left"), (At(-10, 0), "right"), (At(0, 14), "down"), (At(-20, -28), "left"), (At(20, 28), "up") })
        {
            Player.Instance.transform.position = cell;
            Player.Instance.SetTempVec(cell);
            Grid.Instance.UpdateGrid();
            s.Do(key);
            Assert.Equal(cell, Session.HeroAt);
        }
        Assert.Equal("MOVES: 0", Session.TextOf("MoveText"));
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
        PlayerPrefs.SetInt("FewestMoves", 81);
        Assert.Equal("notEarned", achievements.CheckAchievement("FewestMoves"));
        PlayerPrefs.SetInt("FewestMoves", 60);
        Assert.Equal("awarded", achievements.CheckAchievement("FewestMoves"));
        Assert.Equal("SLAY DRAGON IN 60 MOVES OR LESS", achievements.GetTempAchievementName());
        Assert.True(achievements.DisplayTrophy("WonIn80Moves"));
        PlayerPrefs.SetInt("FewestMoves", 40);
        Assert.Equal("awarded", achievements.CheckAchievement("FewestMoves"));

        foreach (var (minutes, seconds, result, title) in new[] {
            (5, 1, "notEarned", null), (5, 0, "awarded", "SLAY DRAGON IN 5 MINUTES OR LESS"), (4, 59, "earned", null),
            (3, 0, "awarded", "SLAY DRAGON IN 3 MINUTES OR LESS"), (1, 0, "awarded", "SLAY DRAGON IN 1 MINUTE OR LESS") })
        {
            PlayerPrefs.SetInt("BestTimeMinutes", minutes);
            PlayerPrefs.SetInt("BestTimeSeconds", seconds);
            Assert.Equal(result, achievements.CheckAchievement("BestTime"));
            if (title != null) Assert.Equal(title, achievements.GetTempAchievementName());
        }

        string[] trophies = { "SlimesDefeatedAchievement", "SpidersDefeatedAchievement", "SkeletonsDefeatedAchievement",
            "GoblinsDefeatedAchievement", "OrcsDefeatedAchievement", "TrollsDefeatedAchievement", "DarkKnightsDefeatedAchievement",
            "DarkWizardsDefeatedAchievement", "FirstDragonSlainDefeatedAchievement", "100DragonsSlainDefeatedAchievement",
            "100GamesPlayed", "1000GamesPlayed" };
        foreach (string trophy in trophies.Skip(1)) PlayerPrefs.SetString(trophy, "true");
        Assert.Equal("notEarned", achievements.CheckAchievement("EarnedAllAchievements"));
        PlayerPrefs.SetString(trophies[0], "true");
        Assert.Equal("awarded", achievements.CheckAchievement("EarnedAllAchievements"));
        Assert.True(achievements.DisplayTrophy("AllAchievementsEarned"));
    }

    [Fact]
    public void SaveKeepsTheBestTimeFewestMovesAndHighScore()
    {
        Session.NewGame();
        PlayerPrefs.SetInt("BestTimeMinutes", 2);
        PlayerPrefs.SetInt("BestTimeSeconds", 30);
        PlayerPrefs.SetInt("FewestMoves", 50);
        PlayerPrefs.SetInt("HighScore", 100);
        foreach (var (minutes, seconds, moves, score, best, fewest, high) in new[] {
            (2, 40, 60, 50, "2:30", 50, 100), (3, 0, 51, 99, "2:30", 50, 100), (2, 10, 49, 101, "2:10", 49, 101), (1, 59, 70, 0, "1:59", 49, 101) })
        {
            UIManager.Instance.minutes = minutes;
            UIManager.Instance.seconds = seconds;
            GameManager.Instance.numberOfMoves = moves;
            GameManager.Instance.score = score;
            UIManager.Instance.newBestTime = UIManager.Instance.newFewestMoves = UIManager.Instance.newBestScore = false;
            PlayerSettings.Instance.Save();
            Assert.Equal(best, PlayerPrefs.GetInt("BestTimeMinutes") + ":" + PlayerPrefs.GetInt("BestTimeSeconds"));
            Assert.Equal(best == minutes + ":" + seconds, UIManager.Instance.newBestTime);
            Assert.Equal(fewest, PlayerPrefs.GetInt("FewestMoves"));
            Assert.Equal(fewest == moves, UIManager.Instance.newFewestMoves);
            Assert.Equal(high, PlayerPrefs.GetInt("HighScore"));
            Assert.Equal(high == score, UIManager.Instance.newBestScore);
        }
        Assert.Equal(4, PlayerPrefs.GetInt("TotalDragonsSlain"));
    }

    [Fact]
    public void ASaveIsDroppedWhenTheHeroHasFallen()
    {
        Session s = Session.NewGame();
        GameManager.Instance.playerLevel = 1;
        Session.Place(4, 10, -28);
        EnemyManager.Instance.AttackPlayer(Session.HeroAt);
        File.WriteAllText(Session.SavePath, "{}");
        s.Do("background");
        Assert.False(File.Exists(Session.SavePath));
    }

    [Fact]
    public void ASaveIsIgnoredWhileTheTutorialIsUnfinished()
    {
        Session s = new Session();
        s.Do("play", "up", "pause", "save-and-menu", "settings", "reset", "play");
        Assert.True(UIManagerTutorial.Instance.TutorialWindow.activeSelf);
        Assert.Equal(new Vector3(0, 0, -28), Session.HeroAt);
    }

    [Fact]
    public void DyingInTheTutorialOffersRetryAndMenu()
    {
        Session s = new Session(tutorialDone: false);
        s.Do("tutorial", "next");
        Session.Place(8, 0, -14);
        s.Do("up", "wait 1");
        Assert.True(UIManagerTutorial.Instance.TutorialFailedWindow.activeSelf);
        Assert.False(UIManager.Instance.GameOverPanel.activeSelf);
        s.Do("tutorial-retry");
        Assert.True(Player.Instance.gameObject.activeSelf);
        Assert.StartsWith("WELCOME", Session.TextOf("TutorialText"));
        Session.Place(8, 0, -14);
        s.Do("next", "up", "wait 1", "tutorial-menu");
        Assert.Equal("MENU", SceneManager.GetActiveScene().name);
    }
}
