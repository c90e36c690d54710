/*
 * Runs the tutorial's step windows. OpenTutorialWindow shows the text for tutorialStep and pauses
 * the timer and the player; CloseTutorialWindow resumes them and picks what comes next.
 * steppingThru counts every text shown, and the fifth one leads to the closing step 6, which saves
 * the tutorial as complete.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UIManagerTutorial : MonoBehaviour
{

	/*==========
	*	FIELDS
	==========*/

	public static UIManagerTutorial Instance;
	public GameObject TutorialWindow;
	public GameObject TutorialLowerWindow;
	public GameObject TutorialFailedWindow;
	public Text tutorialText;
	public Text tutorialLowerText;

	/// <summary>
	/// Starts at 1. UIManager sets it to 2 at the fourth move, and this class moves it on to 3 and
	/// 6.
	/// </summary>
	public int tutorialStep = 1;

	/// <summary>
	/// Incremented on every SetTutorialStepText call, whatever the step.
	/// </summary>
	private int steppingThru;

	/*===========
	*	METHODS
	===========*/

	private void Awake() {
		Instance = this;
	}

	public void OpenTutorialWindow() {
		CloseTutorialLowerWindow();
		SetTutorialStepText(tutorialStep);
		TutorialWindow.SetActive(true);
		// pause timer and movement of anything
		UIManager.Instance.timerOn = false;
		Player.Instance.canMove = false;
	}

	public void CloseTutorialWindow() {
		// unpause timer and movement of anything
		TutorialWindow.SetActive(false);
		UIManager.Instance.timerOn = true;
		Player.Instance.canMove = true;
		// Step 2 leads straight into step 3. Otherwise, while the tutorial is unfinished, the last
		// text stays visible in the lower window.
		if (tutorialStep == 2) {
			tutorialStep = 3;
			OpenTutorialWindow();
		}
		else if (GameManager.Instance.tutorialCompleted == false) {
			OpenTutorialLowerWindow();
		}
		// Example: after five texts have been shown, steppingThru is 5, so closing that window
		// hides the lower window and opens step 6. That call raises the count to 6, so this branch
		// does not run again.
		if (steppingThru == 5) {
			CloseTutorialLowerWindow();
			tutorialStep = 6;
			OpenTutorialWindow();
		}

	}

	public void OpenTutorialLowerWindow() {
		TutorialLowerWindow.SetActive(true);
	}
	public void CloseTutorialLowerWindow() {
		TutorialLowerWindow.SetActive(false);
	}

	public void OpenTutorialFailedWindow() {
		CloseTutorialLowerWindow();
		TutorialFailedWindow.SetActive(true);
	}
	public void CloseTutorialFailedWindow() {
		TutorialFailedWindow.SetActive(false);
	}

	public void SetTutorialStepText(int step) {
		steppingThru++;
		switch (step) {
			case 1:
				tutorialText.text = "WELCOME TO 4096 SLAYER!\nSWIPE LEFT, RIGHT, UP OR DOWN TO MOVE";
				// Each case copies the main text to the lower window, so it can still be read
				// after the main window closes.
				tutorialLowerText.text = tutorialText.text;
				break;
			case 2:
				tutorialText.text = "EACH TIME YOU MOVE A NEW MONSTER APPEARS";
				tutorialLowerText.text = tutorialText.text;
				break;
			case 3:
				tutorialText.text = "YOU CAN SLAY MONSTERS THAT HAVE A LOWER LEVEL THAN YOU BY MOVING INTO THEM";
				tutorialLowerText.text = tutorialText.text;
				break;
			case 4:
				tutorialText.text = "MONSTERS MOVE AFTER YOU FINISH MOVING AND MONSTERS BESIDE YOU WILL ATTACK!";
				tutorialLowerText.text = tutorialText.text;
				break;
			case 5:
				tutorialText.text = "WHEN YOU SLAY THE STRONGEST MONSTER A NEW ONE TWICE AS STRONG APPEARS";
				tutorialLowerText.text = tutorialText.text;
				break;
			case 6:
				tutorialText.text = "YOU HAVE COMPLETED THE TUTORIAL!\nGOOD LUCK SLAYING THE 4096 DRAGON!";
				tutorialLowerText.text = tutorialText.text;
				// Saves completion and updates GameManager, so CloseTutorialWindow stops reopening
				// the lower window.
				PlayerSettings.Instance.TutorialComplete();
				GameManager.Instance.tutorialCompleted = true;
				break;

		}
	}

	/// <summary>
	/// Clears the completion flag in GameManager only and leaves the saved key as it is, then
	/// reloads the GAME scene.
	/// </summary>
	public void RetryTutorial() {
		GameManager.Instance.ResetPlayerStuff();
		GameManager.Instance.tutorialCompleted = false;
		SceneManager.LoadScene("GAME");
	}

	public void ReturnToMainMenu() {
		SceneManager.LoadScene("MENU");
	}

}
