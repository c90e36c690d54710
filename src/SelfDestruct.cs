/*
 * Destroys its own game object timeInSecondsBeforeDestruction seconds after Start runs, not after
 * the object is created.
 */
using UnityEngine;

public class SelfDestruct : MonoBehaviour
{
    #region FIELDS
    public float timeInSecondsBeforeDestruction = 3.0f;
    #endregion

    #region MONOBEHAVIOUR METHODS

    private void Start()
    {
        // Destroy game object after x seconds
        Destroy(gameObject, timeInSecondsBeforeDestruction);
    }

    #endregion
}
