/*
 * Each frame, pins this label to the screen point 5 units along −z from the player and shows the
 * player level; destroys itself once the player is gone.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerLevelText : MonoBehaviour {
    public Player player;	
    void Update() {
        if (player) {
            UtilityMethods.MoveUiElementToWorldPosition(GetComponent<RectTransform>(), player.transform.position + new Vector3(0,0,-5));
               GetComponentInChildren<Text>().text = "" + GameManager.Instance.playerLevel; //Changes levelText inside levelWindow
            }
        else
            Destroy(this.gameObject);
    }
}
