/*
 * Plays a fire particle effect and, when player settings allow sound effects, its audio, through a
 * singleton that keeps the first instance.
 */
using UnityEngine;

public class HouseFire : MonoBehaviour
{

    public static HouseFire Instance;

    public ParticleSystem houseFireParticleSystem;
    public AudioSource houseFireSFX;
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    public void StartTheHouseFire()
    {
        houseFireParticleSystem.Play();
        if (PlayerSettings.Instance.GetCanSFXPlay()) houseFireSFX.Play();
    }
}
