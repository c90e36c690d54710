/*
 * Tracks kill counts and achievement flags in PlayerPrefs, and reports whether each achievement
 * was just awarded, already earned or not earned. SaveMonstersDefeated adds one to a per-monster
 * count. CheckAchievement reads that count or another stored statistic, picks the tier reached,
 * stores its display title in tempAchievementName and passes the flag key to AchievementEarned,
 * which writes "true" the first time. Callers should read GetTempAchievementName right after
 * CheckAchievement, because the next check overwrites that shared title. DisplayTrophy only reads
 * a flag, so it never awards anything, and the single instance is reached through the static
 * Instance field.
 */
using UnityEngine;
using UnityEngine.UI;
public class AchievementManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. With more than one manager the last one to wake wins, and it stays null until
    /// an Awake has run.
    /// </summary>
    public static AchievementManager Instance;

    [SerializeField] private int slimesDefeated;
    [SerializeField] private int spidersDefeated;
    [SerializeField] private int skeletonsDefeated;
    [SerializeField] private int goblinsDefeated;
    [SerializeField] private int orcsDefeated;
    [SerializeField] private int trollsDefeated;
    [SerializeField] private int darkKnightsDefeated;
    [SerializeField] private int darkWizardsDefeated;

    /// <summary>
    /// Status strings returned by CheckAchievement: NOT_EARNED when the key is missing or no tier
    /// is met, EARNED when the flag already reads "true", and AWARDED on the call that first writes
    /// it.
    /// </summary>
    private const string NOT_EARNED = "notEarned";
    private const string EARNED = "earned";
    private const string AWARDED = "awarded";

    /// <summary>
    /// Every flag that must read "true" before EarnedAllAchievements is met. These 18 keys must
    /// match the ones passed to AchievementEarned exactly, and the AllAchievementsEarned flag
    /// itself is not in the list.
    /// </summary>
    string[] achievementSaveNames = {"SlimesDefeatedAchievement", "SpidersDefeatedAchievement", "SkeletonsDefeatedAchievement",
        "GoblinsDefeatedAchievement", "OrcsDefeatedAchievement", "TrollsDefeatedAchievement", "DarkKnightsDefeatedAchievement",
        "DarkWizardsDefeatedAchievement", "FirstDragonSlainDefeatedAchievement", "100DragonsSlainDefeatedAchievement", "WonIn40Moves",
        "WonIn60Moves", "WonIn80Moves", "100GamesPlayed", "1000GamesPlayed", "WonIn1MinOrLess", "WonIn3MinOrLess", "WonIn5MinOrLess"};

    /// <summary>
    /// Title of the last tier CheckAchievement found met. It reads "blank" until then and is left
    /// unchanged when a check returns NOT_EARNED, so it can still hold an older title.
    /// </summary>
    private string tempAchievementName = "blank";


    private void Awake()
    {      
        Instance = this;

    }

    /// <summary>
    /// Levels are powers of two, and pairs share a count: 4 and 8 both add to SkeletonsDefeated, as
    /// do 16 and 32 for goblins, 64 and 128 for orcs, and 256 and 512 for trolls.
    /// </summary>
    public void SaveMonstersDefeated(int monsterLevel)  // increases by +1 every time a certain monster is defeated.
    {
        int tempValue = 0; // set to this value. If its the first time we are using PlayerPrefs for that monster.
        string monsterKey = "";

        switch (monsterLevel)
        {
            case 1:
                tempValue = slimesDefeated;
                monsterKey = "SlimesDefeated";
                break;
            case 2:
                tempValue = spidersDefeated;
                monsterKey = "SpidersDefeated";
                break;
            case 4:
            case 8:
                tempValue = skeletonsDefeated;
                monsterKey = "SkeletonsDefeated";
                break;
            case 16:
            case 32:
                tempValue = goblinsDefeated;
                monsterKey = "GoblinsDefeated";
                break;
            case 64:
            case 128:
                tempValue = orcsDefeated;
                monsterKey = "OrcsDefeated";
                break;
            case 256:
            case 512:
                tempValue = trollsDefeated;
                monsterKey = "TrollsDefeated";
                break;
            case 1024:
                tempValue = darkKnightsDefeated;
                monsterKey = "DarkKnightsDefeated";
                break;
            case 2048:
                tempValue = darkWizardsDefeated;
                monsterKey = "DarkWizardsDefeated";
                break;

            // A dragon returns before any write, so none of these counts includes dragons.
            case 4096: // dragon level.
                return;

        }

        if (PlayerPrefs.HasKey(monsterKey))
        {
            // +1 to achievement saved value.
            tempValue = PlayerPrefs.GetInt(monsterKey) + 1;
            PlayerPrefs.SetInt(monsterKey, tempValue);
        }
        else
        {
            // This is the first time the player has defeated a monster.
            tempValue = 1;
            PlayerPrefs.SetInt(monsterKey, tempValue);
        }
        // Writes to disk now rather than when the application quits, so the new count survives an
        // abrupt exit.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Takes a statistic key, not a flag key. An unknown key falls to the default and returns
    /// NOT_EARNED without touching the title or any flag.
    /// </summary>
    public string CheckAchievement(string achievement)
    {
        switch (achievement)
        {
            // Monsters defeated.
            case "SlimesDefeated":
            case "SpidersDefeated":
            case "SkeletonsDefeated":
            case "GoblinsDefeated":
            case "OrcsDefeated":
            case "TrollsDefeated":
            case "DarkKnightsDefeated":
            case "DarkWizardsDefeated":
                // A count above 99 meets the tier: 100 kills awards DEFEAT 100 SLIMES, while 99
                // returns NOT_EARNED. A missing key also returns NOT_EARNED.
                if (PlayerPrefs.HasKey(achievement))
                {
                    if (PlayerPrefs.GetInt(achievement) > 99)
                    {
                        // Maps each count key to its flag key and title; it runs only for the
                        // eight keys the outer cases let through.
                        switch (achievement)
                        {
                            case "SlimesDefeated":
                                tempAchievementName = "DEFEAT 100 SLIMES";
                                return AchievementEarned("SlimesDefeatedAchievement");

                            case "SpidersDefeated":
                                tempAchievementName = "DEFEAT 100 SPIDERS";
                                return AchievementEarned("SpidersDefeatedAchievement");

                            case "SkeletonsDefeated":
                                tempAchievementName = "DEFEAT 100 SKELETONS";
                                return AchievementEarned("SkeletonsDefeatedAchievement");

                            case "GoblinsDefeated":
                                tempAchievementName = "DEFEAT 100 GOBLINS";
                                return AchievementEarned("GoblinsDefeatedAchievement");

                            case "OrcsDefeated":
                                tempAchievementName = "DEFEAT 100 ORCS";
                                return AchievementEarned("OrcsDefeatedAchievement");

                            case "TrollsDefeated":
                                tempAchievementName = "DEFEAT 100 TROLLS";
                                return AchievementEarned("TrollsDefeatedAchievement");

                            case "DarkKnightsDefeated":
                                tempAchievementName = "DEFEAT 100 DARK KNIGHTS";
                                return AchievementEarned("DarkKnightsDefeatedAchievement");

                            case "DarkWizardsDefeated":
                                tempAchievementName = "DEFEAT 100 DARK WIZARDS";
                                return AchievementEarned("DarkWizardsDefeatedAchievement");

                            default:
                                return NOT_EARNED;
                        }
                    }
                }

                return NOT_EARNED;

            // Dragons defeated.
            case "TotalDragonsSlain": // earned when 1st dragon is killed, another when 100 dragons have been killed.

                if (PlayerPrefs.HasKey(achievement))
                {
                    // Counts from 1 to 99 give the first-dragon flag, and 100 or more check only
                    // the hundred-dragon flag. The first-dragon flag is therefore written only by
                    // a check made while the count was below 100. Zero or less returns NOT_EARNED.
                    if (PlayerPrefs.GetInt(achievement) > 0 && PlayerPrefs.GetInt(achievement) < 100)
                    {
                        tempAchievementName = "1ST DRAGON DEFEATED";
                        return AchievementEarned("FirstDragonSlainDefeatedAchievement");
                    }
                    else if (PlayerPrefs.GetInt(achievement) > 99)
                    {
                        tempAchievementName = "DEFEAT 100 DRAGONS";
                        return AchievementEarned("100DragonsSlainDefeatedAchievement");
                    }
                    else
                    {
                        return NOT_EARNED;
                    }
                }

                return NOT_EARNED;

            // Fewest moves.
            case "FewestMoves": // In 40, 60 or 80 moves.

                if (PlayerPrefs.HasKey(achievement))
                {
                    // Fewer moves is better and each bound is inclusive, so 40 or fewer moves
                    // earns all three tiers.
                    if (PlayerPrefs.GetInt(achievement) < 41)
                    {
                        tempAchievementName = "SLAY DRAGON IN 40 MOVES OR LESS";
                        // Easier tiers are set to "true" directly rather than through
                        // AchievementEarned. Their later checks then return EARNED, so only the
                        // highest tier reached is reported as AWARDED.
                        PlayerPrefs.SetString("WonIn60Moves", "true");
                        PlayerPrefs.SetString("WonIn80Moves", "true");
                        PlayerPrefs.Save();
                        return AchievementEarned("WonIn40Moves");
                    }
                    else if (PlayerPrefs.GetInt(achievement) < 61)
                    {
                        // Example: 55 moves fails the 40 bound and passes this one, so it marks
                        // the 80-move flag and awards the 60-move flag.
                        tempAchievementName = "SLAY DRAGON IN 60 MOVES OR LESS";
                        PlayerPrefs.SetString("WonIn80Moves", "true");
                        PlayerPrefs.Save();
                        return AchievementEarned("WonIn60Moves");
                    }
                    else if (PlayerPrefs.GetInt(achievement) < 81)
                    {
                        tempAchievementName = "SLAY DRAGON IN 80 MOVES OR LESS";
                        return AchievementEarned("WonIn80Moves");
                    }
                    else
                    {
                       return NOT_EARNED;
                    }
                }

                return NOT_EARNED;

            // Total plays.
            case "TotalPlays": // 100 or 1000.
                if (PlayerPrefs.HasKey(achievement))
                {
                    // Plays from 100 to 999 give the 100-game flag, while 1000 or more check only
                    // the 1000-game flag. The 100-game flag therefore depends on a check made in
                    // the lower range.
                    if (PlayerPrefs.GetInt(achievement) > 99 && PlayerPrefs.GetInt(achievement) < 1000)
                    {
                        tempAchievementName = "PLAY 100 GAMES";
                        return AchievementEarned("100GamesPlayed");
                    }
                    else if (PlayerPrefs.GetInt(achievement) > 999)
                    {
                        tempAchievementName = "PLAY 1000 GAMES";
                        return AchievementEarned("1000GamesPlayed");
                    }
                    else
                    {
                        return NOT_EARNED;
                    }
                }

                return NOT_EARNED;

            // Best time  
            case "BestTime": // <= 1 min, 3 mins or 5 mins.
                // Both parts of the best time must be stored; if either is missing the result is
                // NOT_EARNED.
                if (PlayerPrefs.HasKey("BestTimeMinutes") && PlayerPrefs.HasKey("BestTimeSeconds"))
                {
                    // Branch order gives each tier an inclusive bound: exactly M:00, or any time
                    // with fewer than M whole minutes. Examples: 0:45 and 1:00 take the 1-minute
                    // tier. 1:30 fails the first three tests and takes the 3-minute tier. 4:59 and
                    // 5:00 take the 5-minute tier, and 5:01 earns nothing.
                    if (PlayerPrefs.GetInt("BestTimeMinutes") == 1 && PlayerPrefs.GetInt("BestTimeSeconds") == 0)
                    {
                        tempAchievementName = "SLAY DRAGON IN 1 MINUTE OR LESS";
                        // As with moves, faster tiers mark the slower flags directly, so those
                        // flags report EARNED rather than AWARDED afterwards.
                        PlayerPrefs.SetString("WonIn3MinOrLess", "true");
                        PlayerPrefs.SetString("WonIn5MinOrLess", "true");
                        PlayerPrefs.Save();
                        return AchievementEarned("WonIn1MinOrLess");
                    }
                    else if (PlayerPrefs.GetInt("BestTimeMinutes") == 0)
                    {
                        tempAchievementName = "SLAY DRAGON IN 1 MINUTE OR LESS";
                        PlayerPrefs.SetString("WonIn3MinOrLess", "true");
                        PlayerPrefs.SetString("WonIn5MinOrLess", "true");
                        PlayerPrefs.Save();
                        return AchievementEarned("WonIn1MinOrLess");
                    }
                    else if (PlayerPrefs.GetInt("BestTimeMinutes") == 3 && PlayerPrefs.GetInt("BestTimeSeconds") == 0)
                    {
                        tempAchievementName = "SLAY DRAGON IN 3 MINUTES OR LESS";
                        PlayerPrefs.SetString("WonIn5MinOrLess", "true");
                        PlayerPrefs.Save();
                        return AchievementEarned("WonIn3MinOrLess");
                    }
                    else if (PlayerPrefs.GetInt("BestTimeMinutes") < 3)
                    {
                        tempAchievementName = "SLAY DRAGON IN 3 MINUTES OR LESS";
                        PlayerPrefs.SetString("WonIn5MinOrLess", "true");
                        PlayerPrefs.Save();
                        return AchievementEarned("WonIn3MinOrLess");
                    }
                    else if (PlayerPrefs.GetInt("BestTimeMinutes") == 5 && PlayerPrefs.GetInt("BestTimeSeconds") == 0)
                    {
                        tempAchievementName = "SLAY DRAGON IN 5 MINUTES OR LESS";
                        return AchievementEarned("WonIn5MinOrLess");
                    }
                    else if(PlayerPrefs.GetInt("BestTimeMinutes") < 5)
                    {
                        tempAchievementName = "SLAY DRAGON IN 5 MINUTES OR LESS";
                        return AchievementEarned("WonIn5MinOrLess");
                    }
                    else
                    {
                        return NOT_EARNED;
                    }
                }

                return NOT_EARNED;

            case "EarnedAllAchievements":

                for (int i = 0; i < achievementSaveNames.Length; i++)
                {
                    // A key that was never written reads as the default rather than "true", so any
                    // missing flag stops the loop at once.
                    if (PlayerPrefs.GetString(achievementSaveNames[i]) != "true")
                    {
                        return NOT_EARNED;
                    }                   
                }

                // Reached only when all 18 flags read "true".
                tempAchievementName = "EARNED ALL ACHIEVEMENTS!";
                return AchievementEarned("AllAchievementsEarned");

            default:
                return NOT_EARNED;
        }     
    }

    /// <summary>
    /// A flag is either the string "true" or treated as unset, so any other stored string is
    /// overwritten like a missing key. Example: the first call for WonIn80Moves writes it and
    /// returns AWARDED, and every later call returns EARNED without writing.
    /// </summary>
    private string AchievementEarned(string achievementName)
    {
        if (PlayerPrefs.HasKey(achievementName))
        {
            if (PlayerPrefs.GetString(achievementName) == "true")
            {
                return EARNED;
            }
            else
            {
                // Achievement earned.
                PlayerPrefs.SetString(achievementName, "true");
                PlayerPrefs.Save();
                return AWARDED;
            }
        }
        else
        {
            // Achievement earned.
            PlayerPrefs.SetString(achievementName, "true");
            PlayerPrefs.Save();
            return AWARDED;
        }
    }

    /// <summary>
    /// Meaningful only right after a CheckAchievement call that met a tier.
    /// </summary>
    public string GetTempAchievementName()
    {
        return tempAchievementName;
    }


    /// <summary>
    /// True only when the flag exists and reads "true". Unlike AchievementEarned, it writes
    /// nothing.
    /// </summary>
    public bool DisplayTrophy(string achievementName)
    {
        if (PlayerPrefs.HasKey(achievementName))
        {
            if (PlayerPrefs.GetString(achievementName) == "true")
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }



}
