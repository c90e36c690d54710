using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Keeps a UI label over its enemy and shows the enemy level.
/// </summary>
public class EnemyLevelText : MonoBehaviour
{
    public Enemy enemy;

    // Update is called once per frame
    void Update()
    {
        // A destroyed enemy compares as false in Unity, so the label stops following it.
        if (enemy) // If enemy hasn't been destroyed.
        {
            // The -5 z offset places the label in front of the enemy model.
            UtilityMethods.MoveUiElementToWorldPosition(GetComponent<RectTransform>(), enemy.transform.position + new Vector3(0, 0, -5));

            GetComponentInChildren<Text>().text = "" + enemy.enemyLevel;
             
        }
        else
        {
            // The label object goes with its enemy.
            Destroy(gameObject);
        }

    }
}
