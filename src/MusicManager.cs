/*
 * Keeps music playing across scene loads, playing its AudioSource only when player settings allow
 * music and it is not already playing.
 */
using UnityEngine;

public class MusicManager : MonoBehaviour
{
    public static MusicManager Instance;

    /// <summary>
    /// Static, so it outlives scenes: only the first MusicManager to wake is marked
    /// DontDestroyOnLoad.
    /// </summary>
    private static bool created = false;
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        if (!created)
        {
            DontDestroyOnLoad(this.gameObject);
            created = true;
        }
    }

    public void StartTheMusic()
    {
        if(gameObject.GetComponent<AudioSource>()!=null && !gameObject.GetComponent<AudioSource>().isPlaying && PlayerSettings.Instance.GetCanMusicPlay()) gameObject.GetComponent<AudioSource>().Play();
    }

    public void StopTheMusic()
    {
        if (gameObject.GetComponent<AudioSource>() != null) gameObject.GetComponent<AudioSource>().Stop();
    }
}
