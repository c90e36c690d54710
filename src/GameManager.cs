/*
 * Persistent game-flow controller. It survives scene loads, moves between the MENU and GAME
 * scenes, and keeps the player level, move count and score. A match is saved as JSON of Save to
 * gamesave.save under persistentDataPath, on request, on quit or on pause. OpenASavedGame sets a
 * static flag that DoLoadGame reports and LoadGame clears; LoadGame then restores pooled enemies
 * by index and deletes the file. Loss and win each run a timed coroutine that stops music, saves
 * through PlayerSettings, opens the end panel or the tutorial failure windows, and then shows any
 * newly awarded achievements.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.IO;


public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set only while still null, so the first GameManager stays the one that others,
    /// ResetPlayerStuff included, act on.
    /// </summary>
    public static GameManager Instance;

    public int playerLevel = 3;

    /// <summary>
    /// Static, so it outlives scene loads; only the first GameManager to wake is made persistent.
    /// </summary>
    private static bool created = false;
    /// <summary>
    /// Static, so a request made before loading GAME is still there once GAME has loaded.
    /// </summary>
    private static bool loadGame = false;
    private static bool canMusicPlay = true;
    private static bool canSFXPlay = true;

    public bool tutorialCompleted = true;

    public ParticleSystem gameOverDeathEffect;

    /// <summary>
    /// DisplayAchievements checks these in this order, so alerts appear in this order.
    /// </summary>
    private string[] achievementList = { "SlimesDefeated", "SpidersDefeated", "SkeletonsDefeated", "GoblinsDefeated", "OrcsDefeated", "TrollsDefeated", "DarkKnightsDefeated", "DarkWizardsDefeated", "TotalDragonsSlain", "TotalPlays", "FewestMoves", "BestTime", "EarnedAllAchievements" };

    public InterstitialGoogleAd adInstance;

    public int numberOfMoves;
    public int score;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }

        if (!created)
        {
            DontDestroyOnLoad(this.gameObject);
            created = true;
        }
    }


    private void Start()
    {
        // Stored settings are read before music starts, so a stored off choice is honored; the
        // toggle labels are set only when MENU is active.
        canMusicPlay = PlayerSettings.Instance.GetCanMusicPlay();
        canSFXPlay = PlayerSettings.Instance.GetCanSFXPlay();
        Instance.tutorialCompleted = PlayerSettings.Instance.GetTutorialCompleted();
        adInstance.RequestInterstitialAd();

        if (SceneManager.GetActiveScene().name == "MENU")
        {
            UIMenuManager.Instance.ToggleMusicTextOnOff(canMusicPlay);
            UIMenuManager.Instance.ToggleSFXTextOnOff(canSFXPlay);
        }

        if (canMusicPlay)
        {
            MusicManager.Instance.StartTheMusic();
        }
    }

    public bool DoLoadGame()
    {
        return loadGame;
    }

    void OnEnable()
    {
        // Unhooked in OnDisable, so a disabled or destroyed manager stops receiving scene loads.
        SceneManager.sceneLoaded += OnLevelFinishedLoading;
    }

    void OnDisable()
    {
        SceneManager.sceneLoaded -= OnLevelFinishedLoading;
    }

    /// <summary>
    /// Runs for every loaded scene, but only GAME acts. With the tutorial pending, the goal panel
    /// closes and the tutorial opens; otherwise the tutorial starts at step 2.
    /// </summary>
    void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == "GAME")
        {
            adInstance.RequestInterstitialAd();

            if (!Instance.tutorialCompleted)
            {
                UIManager.Instance.CloseGameGoalPanel();
                UIManagerTutorial.Instance.OpenTutorialWindow();
            }
            else
            {
                UIManagerTutorial.Instance.tutorialStep = 2;
            }
        }
    }

    public void RetryLevel()
    {
        // Retrying abandons the match, so any save is deleted first.
        if (File.Exists(Application.persistentDataPath + "/gamesave.save"))
        {
            File.Delete(Application.persistentDataPath + "/gamesave.save");
        }

        // The count is updated before the check below, so this retry counts toward the threshold.
        PlayerSettings.Instance.SetPlayCountForAds();

        // HasKey guards GetInt; an ad shows from a count of 3 upward unless ads were removed.
        if (PlayerPrefs.HasKey("PlayCountForAds") && !PlayerSettings.Instance.GetRemoveAds() && PlayerPrefs.GetInt("PlayCountForAds") > 2)
        {
            adInstance.ShowInterstitialAd();
        }

        ResetPlayerStuff();

        PlayerSettings.Instance.IncrementTotalPlayCount();

        SceneManager.LoadScene("GAME");
    }

    public void RetryAfterWinOrLoss()
    {
        // Unlike RetryLevel, this does not call SetPlayCountForAds, because LoseGame and WinGame
        // each call it; music is restarted because both end sequences stop it.
        if (File.Exists(Application.persistentDataPath + "/gamesave.save"))
        {
            File.Delete(Application.persistentDataPath + "/gamesave.save");
        }

        if (PlayerPrefs.HasKey("PlayCountForAds") && !PlayerSettings.Instance.GetRemoveAds() && PlayerPrefs.GetInt("PlayCountForAds") > 2)
        {
            adInstance.ShowInterstitialAd();
        }

        ResetPlayerStuff();
        MusicManager.Instance.StartTheMusic();
        SceneManager.LoadScene("GAME");
    }

    public void StartGameAndCheckForSave()
    {
        // A save is resumed only after the tutorial is done; otherwise a new match starts with
        // reset stats.
        if (File.Exists(Application.persistentDataPath + "/gamesave.save") && Instance.tutorialCompleted)
        {
            OpenASavedGame();
        }
        else
        {
            if (PlayerPrefs.HasKey("PlayCountForAds") && !PlayerSettings.Instance.GetRemoveAds() && PlayerPrefs.GetInt("PlayCountForAds") > 2)
            {
                adInstance.ShowInterstitialAd();
            }

            ResetPlayerStuff();

            SceneManager.LoadScene("GAME");
        }
    }

    public void OpenASavedGame()
    {
        // Read back through DoLoadGame; LoadGame clears it once the file is found.
        loadGame = true;
        SceneManager.LoadScene("GAME");
    }

    public void ReturnToMenu()
    {
        //delete file if it exists
        if (File.Exists(Application.persistentDataPath + "/gamesave.save"))
        {
            File.Delete(Application.persistentDataPath + "/gamesave.save");
        }

        if (PlayerPrefs.HasKey("PlayCountForAds") && !PlayerSettings.Instance.GetRemoveAds() && PlayerPrefs.GetInt("PlayCountForAds") > 2)
        {
            adInstance.ShowInterstitialAd();
        }

        ResetPlayerStuff();
        SceneManager.LoadScene("MENU");
    }

    public void StartTutorial()
    {
        ResetPlayerStuff();
        // Cleared in memory and in stored settings, so the GAME load handler opens the tutorial
        // window.
        Instance.tutorialCompleted = false;
        PlayerSettings.Instance.TutorialUnComplete();
        SceneManager.LoadScene("GAME");
    }

    public void ReturnToMenuAndSaveGame()
    {
        // Saved before loading MENU, while the GAME scene's objects still hold the match state.
        SaveGame();
        SceneManager.LoadScene("MENU");
    }

    public void LoseGame()
    {
        adInstance.RequestInterstitialAd();
        Player.Instance.canMove = false;
        // gameOver stops further attacks in AttackPlayer and keeps quit and pause from saving this
        // match.
        Player.Instance.gameOver = true;
        UIManager.Instance.timerOn = false;
        PlayerSettings.Instance.SetPlayCountForAds();
        StartCoroutine(LoseGameSequence());
    }

    IEnumerator LoseGameSequence()
    {
        MusicManager.Instance.StopTheMusic();
        HouseFire.Instance.StartTheHouseFire();
        // The end panel appears 1.1 s after the loss, once SaveAfterLoss has run.
        yield return new WaitForSeconds(1f);
        PlayerSettings.Instance.SaveAfterLoss();
        yield return new WaitForSeconds(0.1f);

        if (tutorialCompleted)
        {
            // false marks a loss; WinGameSequence passes true.
            UIManager.Instance.ActiveGameOverPanel(false);
            StartCoroutine(DisplayAchievements());
        }
        else
        {
            UIManagerTutorial.Instance.CloseTutorialLowerWindow();
            UIManagerTutorial.Instance.OpenTutorialFailedWindow();
        }
    }

    public void WinGame()
    {
        adInstance.RequestInterstitialAd();
        UIManager.Instance.timerOn = false;
        Player.Instance.canMove = false;

        PlayerSettings.Instance.SetPlayCountForAds();

        // Example: 20 moves in 1 min 39 s gives 10000/20 = 500 plus 2000/(60+39+1) = 20, adding
        // 520; the +1 keeps the divisor at least 1 at 0:00.
        score += Mathf.FloorToInt(10000f / numberOfMoves) + Mathf.FloorToInt(2000f / (60f * UIManager.Instance.minutes + UIManager.Instance.seconds + 1f));

        StartCoroutine(WinGameSequence());
    }

    IEnumerator WinGameSequence()
    {
        MusicManager.Instance.StopTheMusic();

        // Active enemies burst one by one, 0.1 s apart; inactive pooled ones are skipped.
        foreach (GameObject currentEnemy in ObjectPooler.SharedInstance.pooledObjects)
        {
            if (currentEnemy.activeInHierarchy)
            {

                currentEnemy.gameObject.SetActive(false);
                GameObject currentExplosion = Instantiate(gameOverDeathEffect.gameObject, currentEnemy.transform.position, Quaternion.identity);

                Destroy(currentExplosion, gameOverDeathEffect.main.startLifetimeMultiplier);

                yield return new WaitForSeconds(.1f);
            }
        }

        PlayerSettings.Instance.Save();
        yield return new WaitForSeconds(0.1f);

        UIManager.Instance.ActiveGameOverPanel(true);

        StartCoroutine(DisplayAchievements());
    }

    IEnumerator DisplayAchievements()
    {
        foreach (string nameOfAchievement in achievementList)
        {
            // Only an awarded result shows; each alert stays 1.5 s and is followed by a 1.5 s gap,
            // so each award takes 3 s.
            if (AchievementManager.Instance.CheckAchievement(nameOfAchievement) == "awarded")
            {
                UIManager.Instance.OpenAchievementAlert(AchievementManager.Instance.GetTempAchievementName());

                yield return new WaitForSeconds(1.5f);

                UIManager.Instance.CloseAchievementAlert();

                yield return new WaitForSeconds(1.5f);
            }
        }
    }

    /// <summary>
    /// Writes every pooled enemy, active or not, into four parallel lists in pool order. LoadGame
    /// reads them back by the same index, so the pool must have the same size and order on load.
    /// Heights are not stored, so y keeps its current value on load.
    /// </summary>
    Save CreateSaveGameObject()
    {
        Save save = new Save();
        save.playerLevelSaved = playerLevel;

        save.numberOfMovesSaved = numberOfMoves;
        save.scoreSaved = score;
        save.timeMinutes = UIManager.Instance.minutes;
        save.timeSeconds = UIManager.Instance.seconds;
        save.timer = UIManager.Instance.timer;

        save.playerPositionX = Player.Instance.transform.position.x;
        save.playerPositionZ = Player.Instance.transform.position.z;

        save.enemyLevelArrayValue = EnemyManager.Instance.enemyLevelsArrayValue;
        save.spawnCounter = EnemyManager.Instance.spawnCounter;

        foreach (GameObject enemy in ObjectPooler.SharedInstance.pooledObjects)
        {
            save.enemyLevels.Add(enemy.GetComponent<Enemy>().enemyLevel);
            save.enemyPositionX.Add(enemy.transform.position.x);
            save.enemyPositionZ.Add(enemy.transform.position.z);
            save.enemyActive.Add(enemy.activeInHierarchy);
        }

        return save;
    }

    public void SaveGame()
    {
        Save save = CreateSaveGameObject();

        // The write below replaces any earlier save.
        string json = JsonUtility.ToJson(save);

        //Application.persistentDataPath is a string, so if you wanted you can put that into debug.log if you want to know where save games are located
        File.WriteAllText(Application.persistentDataPath + "/gamesave.save", json); //you can call it whatever you want
    }

    public void LoadGame()
    {
        if (File.Exists(Application.persistentDataPath + "/gamesave.save"))
        {
            // Cleared only when a file is found; with no file, the flag stays set.
            loadGame = false;
            string json = File.ReadAllText(Application.persistentDataPath + "/gamesave.save");
            Save save = JsonUtility.FromJson<Save>(json);

            int spot = 0;
            foreach (GameObject enemy in ObjectPooler.SharedInstance.pooledObjects)
            {
                enemy.SetActive(save.enemyActive[spot]);
                enemy.GetComponent<Enemy>().enemyLevel = save.enemyLevels[spot];
                enemy.transform.position = new Vector3(save.enemyPositionX[spot], enemy.transform.position.y, save.enemyPositionZ[spot]);
                spot++;
            }

            playerLevel = save.playerLevelSaved;
            numberOfMoves = save.numberOfMovesSaved;
            score = save.scoreSaved;

            UIManager.Instance.minutes = save.timeMinutes;
            UIManager.Instance.seconds = save.timeSeconds;
            UIManager.Instance.timer = save.timer;

            Player.Instance.transform.position = new Vector3(save.playerPositionX, Player.Instance.transform.position.y, save.playerPositionZ);

            // The player gets the restored position through SetTempVec as well as its transform.
            Player.Instance.SetTempVec(Player.Instance.transform.position);

            // The grid is refreshed after enemies and the player are placed, so it sees the
            // restored positions.
            Grid.Instance.UpdateGrid();

            EnemyManager.Instance.enemyLevelsArrayValue = save.enemyLevelArrayValue;
            EnemyManager.Instance.spawnCounter = save.spawnCounter;

            UIManager.Instance.timerOn = true;

            //delete file if it exists
            if (File.Exists(Application.persistentDataPath + "/gamesave.save"))
            {
                // Deleted after restoring, so a save is resumed only once.
                File.Delete(Application.persistentDataPath + "/gamesave.save");
            }
        }
        else
        {
            Debug.Log("No game saved");
        }
    }

    void OnApplicationQuit()
    {
        // A match in progress is saved on quit, over any earlier save, so the file holds the
        // latest state.
        if (SceneManager.GetActiveScene().name == "GAME" && Player.Instance.gameOver == false && Instance.playerLevel > 0)
        {
            SaveGame();
        }
        else if (SceneManager.GetActiveScene().name != "MENU")
        {
            File.Delete(Application.persistentDataPath + "/gamesave.save");
        }
    }

    void OnApplicationPause(bool pause)
    {
        // The pause flag is not read, so the same check runs both when the app pauses and when it
        // resumes.
        if (SceneManager.GetActiveScene().name == "GAME" && Player.Instance.gameOver == false && Instance.playerLevel > 0)
        {
            SaveGame();
        }
        else if (SceneManager.GetActiveScene().name != "MENU")
        {
            File.Delete(Application.persistentDataPath + "/gamesave.save");
        }
    }

    public void ToggleMusicOnOff()
    {
        if (canMusicPlay)
        {
            canMusicPlay = false;
            // Stored through PlayerSettings, so Start restores the choice on the next launch.
            PlayerSettings.Instance.SetCanMusicPlay(canMusicPlay);
            MusicManager.Instance.StopTheMusic();
        }
        else
        {
            canMusicPlay = true;
            PlayerSettings.Instance.SetCanMusicPlay(canMusicPlay);
            MusicManager.Instance.StartTheMusic();
        }

        UIMenuManager.Instance.ToggleMusicTextOnOff(canMusicPlay);
    }

    public void ToggleSFXOnOff()
    {
        if (canSFXPlay)
        {
            canSFXPlay = false;
            // Only the stored setting changes; sound objects such as GameOverEnemyDeath read
            // GetCanSFXPlay when they start.
            PlayerSettings.Instance.SetCanSFXPlay(canSFXPlay);
        }
        else
        {
            canSFXPlay = true;
            PlayerSettings.Instance.SetCanSFXPlay(canSFXPlay);
        }

        UIMenuManager.Instance.ToggleSFXTextOnOff(canSFXPlay);
    }

    public void ResetPlayerStuff()
    {
        // Written through Instance, so a duplicate manager still resets the shared values; level 3
        // matches the field's default.
        Instance.playerLevel = 3;
        Instance.numberOfMoves = 0;
        Instance.score = 0;
    }
}
