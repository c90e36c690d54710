using UnityEngine;

public class GameOverEnemyDeath : MonoBehaviour
{
    public AudioSource effectSFX;

    // Start is called before the first frame update
    void Start()
    {
        // The sound plays on spawn only when the sound effects setting is on.
        if (PlayerSettings.Instance.GetCanSFXPlay())
        {
            effectSFX.Play();
        }
    }
}
