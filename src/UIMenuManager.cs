/*
 * Drives the main menu. When it wakes, it refreshes the stored statistics through playerSettings.
 * In Start, it colours earned achievement trophies yellow using AchievementManager. It shows and
 * hides the settings and achievements panels through an animator flag, and it relabels the music
 * and sound-effect toggles. Its static Instance points at the last menu that woke.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UIMenuManager : MonoBehaviour
{
    #region FIELDS
    public static UIMenuManager Instance;

    // total plays, total kills, high score, best time
    public GameObject highScoreText, totalPlaysText, bestTimeText, fewestMovesText, dragonsSlainText;

    public Animator settingsPanel, achievementsPanel;
    public GameObject[] achievementTrophyImage = new GameObject[0];
    public GameObject musicToggleText, sfxToggleText;

    public PlayerSettings playerSettings;
    #endregion

    #region PUBLIC API
    public void ResetStatistics()
    {
        // Wiping every saved preference before refreshing and reloading the menu makes the
        // statistics show their default values.
        PlayerPrefs.DeleteAll();
        playerSettings.UpdateFields();
        SceneManager.LoadScene("MENU");
    }

    public void OpenSettings()
    {
        settingsPanel.SetBool("isHidden", false);
    }

    public void CloseSettings()
    {
        settingsPanel.SetBool("isHidden", true);
    }

    public void OpenAchievements()
    {
        achievementsPanel.SetBool("isHidden", false);
    }

    public void CloseAchievements()
    {
        achievementsPanel.SetBool("isHidden", true);
    }

    public void ToggleMusicTextOnOff(bool canMusicPlay)
    {
        if (canMusicPlay == true)
        {
            // The newline puts the on or off state under the label, on a second line.
            musicToggleText.GetComponent<Text>().text = "MUSIC\nON";
        }
        else
        {
            musicToggleText.GetComponent<Text>().text = "MUSIC\nOFF";
        }
    }

    public void ToggleSFXTextOnOff(bool canSFXPlay)
    {
        if (canSFXPlay == true)
        {
            sfxToggleText.GetComponent<Text>().text = "SFX\nON";
        }
        else
        {
            sfxToggleText.GetComponent<Text>().text = "SFX\nOFF";
        }
    }

    #endregion

    #region MONOBEHAVIOUR METHODS
    private void Awake()
    {
        Instance = this;

        // Update all text and images
        playerSettings.UpdateFields();

    }

    // Start is called before the first frame update
    void Start()
    {
        foreach (GameObject achievementImage in achievementTrophyImage)
        {
            // Only trophies that AchievementManager reports as earned are recoloured, and the
            // others keep their scene colour. Each entry needs AchievementImage and Image
            // components, plus a Text on itself or a parent.
            if (AchievementManager.Instance.DisplayTrophy(achievementImage.GetComponent<AchievementImage>().achievementTrophyName) == true)
            {
                achievementImage.GetComponent<Image>().color = Color.yellow;
                achievementImage.GetComponentInParent<Text>().color = Color.yellow;
            }
        }
    }
    #endregion

}
