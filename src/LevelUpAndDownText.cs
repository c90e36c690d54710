using UnityEngine;
using UnityEngine.UI;
public class LevelUpAndDownText : MonoBehaviour
{
    public Player player;
    private void Update()
    {
        // Follows the player 5 units ahead in z; the label destroys itself once the player is
        // gone.
        if (player) // Checks to see if player exists in the Scene
        {
            UtilityMethods.MoveUiElementToWorldPosition(GetComponent<RectTransform>(), player.transform.position + new Vector3(0, 0, 5));
            return;

        }
        Destroy(gameObject);
    }
}
