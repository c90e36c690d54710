/*
 * Holds one public string set in the Inspector; no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementImage : MonoBehaviour
{
    public string achievementTrophyName;

}
