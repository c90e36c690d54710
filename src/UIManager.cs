/*
 * Drives the in-game HUD and the win-or-loss panel. The timer adds up seconds in Update, and OnGUI
 * turns them into whole minutes and seconds. Those public fields, like the new-best flags, are
 * shared state that PlayerSettings.Save reads and writes. AddOneToMoveText counts moves: the first
 * move starts the timer and the fourth can open a tutorial step. The pause menu and the tutorial
 * windows stop and resume the timer through timerOn, and the button handlers pass their work on to
 * GameManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour {

    /*
	========
	FIELDS
	========
	*/

    // singleton to be able to access the UIManager from other classes
    public static UIManager Instance;

    // dynamic text above each enemy and player with their level
    public GameObject enemyLevelTextPrefab;
    /// <summary>
    /// Parent transforms that hold the spawned level labels.
    /// </summary>
    public Transform enemyLevelText;

    public GameObject playerLevelTextPrefab;
    public Transform playerLevelText;

    // ======
    // player win or loss window
    // ======
    public GameObject GameOverPanel;

    // label text of whether you won or lost
    public GameObject labelText;

    // time panel stuff
    public GameObject timeValueText;
    public GameObject bestTimeText;
    public GameObject bestTimeValueText;
    /// <summary>
    /// PlayerSettings.Save sets these flags when a record is written, and ActiveGameOverPanel reads
    /// them to colour the matching panel yellow and show its star. Nothing here clears them.
    /// </summary>
    public bool newBestTime;

    public GameObject newBestTimeStar;

    // moves panel stuff
    public GameObject movesValueText;
    public GameObject fewestMovesText;
    public GameObject fewestMovesValueText;
    public bool newFewestMoves;

    public GameObject newFewestMovesStar;

    // score panel stuff
    public GameObject scoreValueText;
    public GameObject bestScoreText;
    public GameObject bestScoreValueText;
    public bool newBestScore;

    public GameObject newBestScoreStar;

    // stats panel stuff
    public GameObject totalPlaysValueText;



    public GameObject dragonsSlainText;
    public GameObject dragonsSlainValueText;
    public bool newDragonSlain;

    public GameObject newDragonSlainStar;


    public GameObject slayRateValueText;


    public Animator achievementAlert;
    public GameObject achievemntAlertText;

    /*
	============================
	PAUSE MENU - BUTTONS, ETC.
	============================
	*/
    public Button pauseButton;
    public GameObject MenuPanel;

    // game goal panel and variables
    public GameObject GameGoalPanel;

    public GameObject moveText;

    // Time Variable and timerOn boolean
    public GameObject timerText;
    /// <summary>
    /// timer counts seconds while timerOn is true. minutes and seconds are derived from it in OnGUI
    /// and read by PlayerSettings.Save and the game-over panel.
    /// </summary>
    public bool timerOn;
    public int minutes;
    public int seconds;
    public float timer;

    /*
	========
	METHODS
	========
	*/

    private void Awake() {

        // Assigned on every Awake, so the most recently woken UIManager replaces any earlier one,
        // unlike PlayerSettings, which keeps the first.
        Instance = this;
        
    }

    // Use this for initialization
    void Start () {
        moveText.GetComponent<Text>().text = "MOVES: " + GameManager.Instance.numberOfMoves;
    }

    void Update () {
		// Time.deltaTime is added only while timerOn is true, so paused stretches are not counted.
		if(timerOn == true)
			timer += Time.deltaTime;
    }

    void OnGUI ()
	{
		if (timerOn == true)
		{

			// Example: a timer of 125.7 gives minutes 2 and seconds floor(125.7 - 120) = 5, shown
			// as "TIME: 02:05". These fields only change while timerOn is true.
			minutes = Mathf.FloorToInt (timer / 60F);
			seconds = Mathf.FloorToInt (timer - minutes * 60);

			timerText.GetComponent<Text> ().text = "TIME: " + string.Format ("{0:00}:{1:00}", minutes, seconds);
		}

	}

	/// <summary>
	/// Counts a move and refreshes the label. After the increment the count is 1 only on the first
	/// move, so the &lt; 2 check starts the timer then. The tutorial check is true only at move 4
	/// (&gt; 3 and &lt; 5), and only while the tutorial is unfinished.
	/// </summary>
	public void AddOneToMoveText() {
		GameManager.Instance.numberOfMoves += 1;
		moveText.GetComponent<Text>().text = "MOVES: " + GameManager.Instance.numberOfMoves;

		if (GameManager.Instance.numberOfMoves < 2) {
			timerOn = true;
		}

		if (GameManager.Instance.tutorialCompleted == false && GameManager.Instance.numberOfMoves > 3 && GameManager.Instance.numberOfMoves < 5 ) {
			UIManagerTutorial.Instance.tutorialStep = 2;
			UIManagerTutorial.Instance.OpenTutorialWindow();
		}
	}

    /// <summary>
    /// Spawns a label from the prefab showing the enemy's level. It is parented under
    /// enemyLevelText with worldPositionStays false, so it takes the container's local layout, and
    /// its EnemyLevelText is linked to the enemy. The player version below shows GameManager's
    /// playerLevel, not a value read from the Player.
    /// </summary>
    public GameObject CreateLevelTextForEnemy(Enemy enemy)
    {

        GameObject e = Instantiate(enemyLevelTextPrefab);

        e.GetComponentInChildren<Text>().text = "" + enemy.enemyLevel;

        e.transform.SetParent(enemyLevelText, false);

        e.GetComponent<EnemyLevelText>().enemy = enemy;

        return e;

    }

    public GameObject CreateLevelTextForPlayer(Player player)
    {

        GameObject p = Instantiate(playerLevelTextPrefab);

        p.GetComponentInChildren<Text>().text = "" + GameManager.Instance.playerLevel;

        p.transform.SetParent(playerLevelText, false);

        p.GetComponent<PlayerLevelText>().player = player;

        return p;

    }


    // ==============================
    // Menu Panel Open and Close Functions
    // ==============================

    public void OpenMenu() {
        MenuPanel.SetActive(true);
        timerOn = false;
        Player.Instance.canMove = false;
    }

    public void CloseMenu() {
        MenuPanel.SetActive(false);
        // The timer runs again only once the first move has started it.
        timerOn = GameManager.Instance.numberOfMoves > 0;
        Player.Instance.canMove = true;
    }

    // ======================
    // Achievement Alert Functions
    // ======================
    public void OpenAchievementAlert(string achievementName)
    {
        achievemntAlertText.GetComponent<Text>().text = achievementName; //achievement name
        achievementAlert.SetBool("isHidden", false);
    }

    public void CloseAchievementAlert()
    {
        achievementAlert.SetBool("isHidden", true);
    }


    // ==============================
    // Game Over - Active the display you see when you win or lost
    // ==============================

    public void ActiveGameOverPanel(bool win) {
		// Disables the pause button first, then lets PlayerSettings fill the stored-best texts
		// before this method adds this game's values. A loss shows "-" for time and moves.
		pauseButton.interactable = false;
		GameOverPanel.SetActive(true);

        PlayerSettings.Instance.UpdateGameOverPanel();

		if (win) {
			labelText.GetComponent<Text>().text = "YOU SLAYED THE DRAGON :D";

			//time panel win
			timeValueText.GetComponent<Text>().text = string.Format ("{0:00}:{1:00}", minutes, seconds);
			//moves panel win
			movesValueText.GetComponent<Text>().text = "" + GameManager.Instance.numberOfMoves;
		}
		else {
			labelText.GetComponent<Text>().text = "THEY GOT YOU :(";

			//time panel loss
			timeValueText.GetComponent<Text>().text = "-";

			//moves panel loss
			movesValueText.GetComponent<Text>().text = "-";
		}

		//time panel
		if (newBestTime)
		{
			bestTimeText.GetComponent<Text>().color = Color.yellow;
			bestTimeValueText.GetComponent<Text>().color = Color.yellow;
			newBestTimeStar.SetActive(true);
		}
		//moves panel
		if (newFewestMoves)
		{
			fewestMovesText.GetComponent<Text>().color = Color.yellow;
			fewestMovesValueText.GetComponent<Text>().color = Color.yellow;
			newFewestMovesStar.SetActive(true);
		}
		//score panel
		scoreValueText.GetComponent<Text>().text = "" + GameManager.Instance.score;
		if (newBestScore)
		{
			bestScoreText.GetComponent<Text>().color = Color.yellow;
			bestScoreValueText.GetComponent<Text>().color = Color.yellow;
			newBestScoreStar.SetActive(true);
		}
		//stats panel
		if (newDragonSlain)
		{
			dragonsSlainText.GetComponent<Text>().color = Color.yellow;
			dragonsSlainValueText.GetComponent<Text>().color = Color.yellow;
			newDragonSlainStar.SetActive(true);
		}
	}

    // =========================================
    // Button Click Functions For Retry or Exit
    // =========================================

    public void RetryAfterWinOrLossButton() {
        // These buttons only call the matching GameManager method.
        GameManager.Instance.RetryAfterWinOrLoss();
        
    }

    public void RetryFromPauseMenuButton() {
        GameManager.Instance.RetryLevel();
    }

    public void ReturnToMenuAfterWinOrLossButton() {
		GameManager.Instance.ReturnToMenu();
    }

    public void ReturnToMenuAndSaveFromPauseMenuButon() {
        GameManager.Instance.ReturnToMenuAndSaveGame();
    }

    public void CloseGameGoalPanel() {
        GameGoalPanel.SetActive(false);
    }

}
