/*
 * Grows local scale on all three axes by scaleSpeed per second; negative speeds shrink it.
 */
using UnityEngine;

public class AutoScaler : MonoBehaviour
{
    #region FIELDS
    public float scaleSpeed;
    #endregion

    #region MONOBEHAVIOUR METHODS
    private void Update()
    {
        transform.localScale += new Vector3(scaleSpeed, scaleSpeed, scaleSpeed) * Time.deltaTime;
    }
    #endregion
}
