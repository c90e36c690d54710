/*
 * Keeps the player's lasting records and preferences in PlayerPrefs, and copies the records into
 * private fields for display. Save and SaveAfterLoss compare the finished game's score, move count
 * and time, read from GameManager and UIManager, against the stored bests. They write any
 * improvement and raise UIManager's new-best flags. UpdateFields and UpdateGameOverPanel then read
 * the stored values back into the menu and game-over texts. Options are stored as the strings
 * "true" or "false", and a missing key reads as a default. Every write path ends in
 * PlayerPrefs.Save, so changes are flushed at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerSettings : MonoBehaviour {

	/*==========
	*	FIELDS
	==========*/

    public static PlayerSettings Instance;

	/// <summary>
	/// Cached copies of stored records. Each is overwritten from PlayerPrefs when its key exists;
	/// otherwise it keeps its current value, which is 0 before anything is stored.
	/// </summary>
	[SerializeField] private int highScorce;
	[SerializeField] private int totalPlays;
	[SerializeField] private int fewestMoves;

	/// <summary>
	/// Best time is stored as two separate keys, and the readers below only load them when both
	/// exist.
	/// </summary>
	[SerializeField] private int bestTimeMinutes;
	[SerializeField] private int bestTimeSeconds;

	[SerializeField] private int totalDragonsSlain;

	/// <summary>
	/// Copy of the PlayCountForAds key, updated by SetPlayCountForAds only when that key already
	/// existed.
	/// </summary>
	[SerializeField] private int playCountForAds;

	/*===========
	*	METHODS
	===========*/

	private void Awake() {
		if (Instance == null) {
            Instance = this;
        }
	}

	/// <summary>
	/// Refreshes the main-menu record labels through UIMenuManager.Instance, so that manager must
	/// exist before this is called. Example: a stored best of 3 minutes 7 seconds shows as "BEST
	/// TIME: 03:07".
	/// </summary>
	public void UpdateFields() {
		if (PlayerPrefs.HasKey("HighScore")) {
			highScorce = PlayerPrefs.GetInt("HighScore");
		}
		UIMenuManager.Instance.highScoreText.GetComponent<Text>().text = "HIGH SCORE: " + highScorce;

		if (PlayerPrefs.HasKey("FewestMoves")) {
			fewestMoves = PlayerPrefs.GetInt("FewestMoves");
		}
		UIMenuManager.Instance.fewestMovesText.GetComponent<Text>().text = "FEWEST MOVES: " + fewestMoves;

		if (PlayerPrefs.HasKey("TotalPlays")) {
			totalPlays = PlayerPrefs.GetInt("TotalPlays");
		}
		UIMenuManager.Instance.totalPlaysText.GetComponent<Text>().text = "TOTAL PLAYS: " + totalPlays;

		if (PlayerPrefs.HasKey("TotalDragonsSlain")) {
			totalDragonsSlain = PlayerPrefs.GetInt("TotalDragonsSlain");
		}
		UIMenuManager.Instance.dragonsSlainText.GetComponent<Text>().text = "DRAGONS\n SLAIN\n" + totalDragonsSlain;

		if (PlayerPrefs.HasKey("BestTimeMinutes") && PlayerPrefs.HasKey("BestTimeSeconds")) {
			bestTimeMinutes = PlayerPrefs.GetInt("BestTimeMinutes");
			bestTimeSeconds = PlayerPrefs.GetInt("BestTimeSeconds");
		}
		UIMenuManager.Instance.bestTimeText.GetComponent<Text>().text = "BEST TIME: " + string.Format("{0:00}:{1:00}", bestTimeMinutes, bestTimeSeconds);
	}

	/// <summary>
	/// Records a finished game. On the first call every missing key is seeded from the current
	/// game; later calls keep the better value (higher score, fewer moves, shorter time). Each
	/// record written sets the matching UIManager flag that ActiveGameOverPanel reads, so this must
	/// run before that panel opens. Total plays and dragons slain always go up by one, and
	/// newDragonSlain is always set.
	/// </summary>
	public void Save() {
		//set up all variables if they do not already exist
		// high score
		if (!PlayerPrefs.HasKey("HighScore")) {
			highScorce = GameManager.Instance.score;
			PlayerPrefs.SetInt("HighScore", highScorce);
			UIManager.Instance.newBestScore = true;
		}

		//update high score if it was higher
		if (PlayerPrefs.GetInt("HighScore") < GameManager.Instance.score) {
			highScorce = GameManager.Instance.score;
			PlayerPrefs.SetInt("HighScore", highScorce);
			UIManager.Instance.newBestScore = true;
		}

		// fewest moves
		if (!PlayerPrefs.HasKey("FewestMoves")) {
			fewestMoves = GameManager.Instance.numberOfMoves;
			PlayerPrefs.SetInt("FewestMoves", fewestMoves);
			UIManager.Instance.newFewestMoves = true;
		}

		//update fewest moves if it was lower
		if (PlayerPrefs.GetInt("FewestMoves") > GameManager.Instance.numberOfMoves) {
			fewestMoves = GameManager.Instance.numberOfMoves;
			PlayerPrefs.SetInt("FewestMoves", fewestMoves);
			UIManager.Instance.newFewestMoves = true;
		}

		//update total plays each time you won or lost
		if (PlayerPrefs.HasKey("TotalPlays")) {
			totalPlays = PlayerPrefs.GetInt("TotalPlays");
			totalPlays++;
			PlayerPrefs.SetInt("TotalPlays", totalPlays);
		} else {
			totalPlays = 1;
			PlayerPrefs.SetInt("TotalPlays", totalPlays);
		}

		// total dragons slain
		if (PlayerPrefs.HasKey("TotalDragonsSlain")) {
			totalDragonsSlain = PlayerPrefs.GetInt("TotalDragonsSlain");
			totalDragonsSlain++;
			PlayerPrefs.SetInt("TotalDragonsSlain", totalDragonsSlain);
			UIManager.Instance.newDragonSlain = true;
		} else {
			totalDragonsSlain = 1;
			PlayerPrefs.SetInt("TotalDragonsSlain", totalDragonsSlain);
			UIManager.Instance.newDragonSlain = true;
		}

		//best time (minutes)
		if (!PlayerPrefs.HasKey("BestTimeMinutes")) {
			bestTimeMinutes = UIManager.Instance.minutes;
			PlayerPrefs.SetInt("BestTimeMinutes", bestTimeMinutes);
			UIManager.Instance.newBestTime = true;
		}
		//best time (seconds)
		if (!PlayerPrefs.HasKey("BestTimeSeconds")) {
			bestTimeSeconds = UIManager.Instance.seconds;
			PlayerPrefs.SetInt("BestTimeSeconds", bestTimeSeconds);
			UIManager.Instance.newBestTime = true;
		}

		// if statement checks if minutes are equal and that the seconds are lower in this most recent time
		if (PlayerPrefs.GetInt("BestTimeMinutes") == UIManager.Instance.minutes && PlayerPrefs.GetInt("BestTimeSeconds") > UIManager.Instance.seconds) {
			// Example: stored 2:30 against this run's 2:15 gives equal minutes and 30 > 15, so the
			// best becomes 2:15.
			bestTimeMinutes = UIManager.Instance.minutes;
			PlayerPrefs.SetInt("BestTimeMinutes", bestTimeMinutes);
			bestTimeSeconds = UIManager.Instance.seconds;
			PlayerPrefs.SetInt("BestTimeSeconds", bestTimeSeconds);
			UIManager.Instance.newBestTime = true;
		}
		
		// if statement checks if minutes is higher and updates the time
		if (PlayerPrefs.GetInt("BestTimeMinutes") > UIManager.Instance.minutes) {
			// Example: stored 2:30 against this run's 1:50 replaces both parts with 1:50. Seconds
			// are copied even when larger, because the minutes decide. This check runs after the
			// equal-minutes one, which leaves the stored minutes equal to the current ones, so the
			// two checks never both apply.
			bestTimeMinutes = UIManager.Instance.minutes;
			PlayerPrefs.SetInt("BestTimeMinutes", bestTimeMinutes);
			bestTimeSeconds = UIManager.Instance.seconds;
			PlayerPrefs.SetInt("BestTimeSeconds", bestTimeSeconds);
			UIManager.Instance.newBestTime = true;
		}

		// Flushes all the keys written above in one write.
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Lighter save after a loss. It counts the play and may raise the high score, but leaves
	/// moves, time and dragons slain untouched.
	/// </summary>
	public void SaveAfterLoss() {
		//update total plays
		if (PlayerPrefs.HasKey("TotalPlays")) {
			totalPlays = PlayerPrefs.GetInt("TotalPlays");
			totalPlays++;
			PlayerPrefs.SetInt("TotalPlays", totalPlays);
		} else {
			totalPlays = 1;
			PlayerPrefs.SetInt("TotalPlays", totalPlays);
		}
		//set high score if you lost if it is higher than your last one
		// high score
		if (!PlayerPrefs.HasKey("HighScore")) {
			highScorce = GameManager.Instance.score;
			PlayerPrefs.SetInt("HighScore", highScorce);
			UIManager.Instance.newBestScore = true;
		}

		//update high score if it was higher
		if (PlayerPrefs.GetInt("HighScore") < GameManager.Instance.score) {
			highScorce = GameManager.Instance.score;
			PlayerPrefs.SetInt("HighScore", highScorce);
			UIManager.Instance.newBestScore = true;
		}
		PlayerPrefs.Save();
	}


	/// <summary>
	/// Reads each stored record into its field and into UIManager's game-over value texts. A
	/// missing key leaves the field's earlier value, so a value cached by Save still shows. The
	/// slay rate is dragons slain over total plays as a rounded percentage; for example, 3 of 12
	/// gives 0.25 × 100 = 25, shown as "25%".
	/// </summary>
	public void UpdateGameOverPanel() {
		//best time
		if (PlayerPrefs.HasKey("BestTimeMinutes") && PlayerPrefs.HasKey("BestTimeSeconds")) {
			bestTimeMinutes = PlayerPrefs.GetInt("BestTimeMinutes");
			bestTimeSeconds = PlayerPrefs.GetInt("BestTimeSeconds");
		}
		UIManager.Instance.bestTimeValueText.GetComponent<Text>().text = string.Format("{0:00}:{1:00}", bestTimeMinutes, bestTimeSeconds);

		//fewest moves
		if (PlayerPrefs.HasKey("FewestMoves")) {
			fewestMoves = PlayerPrefs.GetInt("FewestMoves");
		}
		UIManager.Instance.fewestMovesValueText.GetComponent<Text>().text = "" + fewestMoves;

		//high score
		if (PlayerPrefs.HasKey("HighScore")) {
			highScorce = PlayerPrefs.GetInt("HighScore");
		}
		UIManager.Instance.bestScoreValueText.GetComponent<Text>().text = "" + highScorce;

		//total plays
		if (PlayerPrefs.HasKey("TotalPlays")) {
			totalPlays = PlayerPrefs.GetInt("TotalPlays");
		}
		UIManager.Instance.totalPlaysValueText.GetComponent<Text>().text = "" + totalPlays;

		//dragons slain
		if (PlayerPrefs.HasKey("TotalDragonsSlain")) {
			totalDragonsSlain = PlayerPrefs.GetInt("TotalDragonsSlain");
		}
		UIManager.Instance.dragonsSlainValueText.GetComponent<Text>().text = "" + totalDragonsSlain;

		//slay rate
		UIManager.Instance.slayRateValueText.GetComponent<Text>().text = ""+ Mathf.RoundToInt(((float)totalDragonsSlain / (float)totalPlays)*100) +"%";

	}

	/// <summary>
	/// Counts games toward the ad interval. The first call writes 1 without setting the field, and
	/// ResetPlayCountForAds puts the stored count back to 0.
	/// </summary>
	public void SetPlayCountForAds() {
		if (PlayerPrefs.HasKey("PlayCountForAds")) {
			playCountForAds = PlayerPrefs.GetInt("PlayCountForAds");
			playCountForAds++;
			PlayerPrefs.SetInt("PlayCountForAds", playCountForAds);
		} else {
			PlayerPrefs.SetInt("PlayCountForAds", 1);
		}
		PlayerPrefs.Save();
	}

	public void ResetPlayCountForAds() {
		PlayerPrefs.SetInt("PlayCountForAds", 0);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Called from Purchaser.ProcessPurchase and only ever writes "true", so repeating the call
	/// changes nothing.
	/// </summary>
	public void SetRemoveAds() {
		PlayerPrefs.SetString("RemoveAds", "true");
		PlayerPrefs.Save();
	}

	/// <summary>
	/// A missing key, or any string other than "true", reads as not purchased.
	/// </summary>
	public bool GetRemoveAds() {
		if (PlayerPrefs.HasKey("RemoveAds")) {
			if (PlayerPrefs.GetString("RemoveAds") == "true") {
				return true;
			} else {
				return false;
			}
		} else {
			return false;
		}
	}

	/// <summary>
	/// Same increment as in Save and SaveAfterLoss, with no other record touched.
	/// </summary>
	public void IncrementTotalPlayCount() {
		if (PlayerPrefs.HasKey("TotalPlays")) {
			totalPlays = PlayerPrefs.GetInt("TotalPlays");
			totalPlays++;
			PlayerPrefs.SetInt("TotalPlays", totalPlays);
		} else {
			totalPlays = 1;
			PlayerPrefs.SetInt("TotalPlays", 1);
		}
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Reading has a side effect: a missing key is written as "true" and saved, so music defaults
	/// to on and that default is stored. Any other stored string reads as off.
	/// </summary>
	public bool GetCanMusicPlay() {
		if (PlayerPrefs.HasKey("CanMusicPlay")) {
			if (PlayerPrefs.GetString("CanMusicPlay") == "true") {
				return true;
			} else {
				return false;
			}
		}
		// otherwise set it to true since it has not been set so default should be true
		else {
			PlayerPrefs.SetString("CanMusicPlay", "true");
			PlayerPrefs.Save();
			return true;
		}
	}

	/// <summary>
	/// The two checks cover both bool values, so exactly one string is written before saving.
	/// </summary>
	public void SetCanMusicPlay(bool canMusicPlay) {
		if (canMusicPlay == true)
			PlayerPrefs.SetString("CanMusicPlay", "true");

		if (canMusicPlay == false)
			PlayerPrefs.SetString("CanMusicPlay", "false");

		PlayerPrefs.Save();
	}

	/// <summary>
	/// Same default-on behaviour as GetCanMusicPlay, under its own key.
	/// </summary>
	public bool GetCanSFXPlay() {
		if (PlayerPrefs.HasKey("CanSFXPlay")) {
			if (PlayerPrefs.GetString("CanSFXPlay") == "true") {
				return true;
			} else {
				return false;
			}
		}
		// otherwise set it to true since it has not been set so default should be true
		else {
			PlayerPrefs.SetString("CanSFXPlay", "true");
			PlayerPrefs.Save();
			return true;
		}
	}

	public void SetCanSFXPlay(bool canSFXPlay) {
		if (canSFXPlay == true)
			PlayerPrefs.SetString("CanSFXPlay", "true");

		if (canSFXPlay == false)
			PlayerPrefs.SetString("CanSFXPlay", "false");

		PlayerPrefs.Save();
	}

	/// <summary>
	/// Writes the flag that GetTutorialCompleted reads; UIManagerTutorial calls this when it shows
	/// the last step.
	/// </summary>
	public void TutorialComplete() {
		PlayerPrefs.SetString("TutorialComplete", "true");
		PlayerPrefs.Save();
	}
	public void TutorialUnComplete() {
		PlayerPrefs.SetString("TutorialComplete", "false");
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Unlike the sound options, a missing key defaults to false, and that default is written and
	/// saved on first read.
	/// </summary>
	public bool GetTutorialCompleted() {
		if (PlayerPrefs.HasKey("TutorialComplete")) {
			if (PlayerPrefs.GetString("TutorialComplete") == "true") {
				return true;
			} else {
				return false;
			}
		}
		// otherwise set it to false since it has not been set so default should be false
		else {
			PlayerPrefs.SetString("TutorialComplete", "false");
			PlayerPrefs.Save();
			return false;
		}
	}
}
