/*
 * Spins the object by rotation, in local Euler degrees per second, every frame.
 */
using UnityEngine;

public class LoopRotate : MonoBehaviour
{

    #region FIELDS
    public Vector3 rotation;

    #endregion

    #region MONOBEHAVIOUR METHODS
    void Update()
    {
        transform.Rotate(rotation * Time.deltaTime);
    }
    #endregion

}
