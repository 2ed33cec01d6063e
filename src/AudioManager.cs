using UnityEngine;

/// <summary>
/// Global music and sound-effect player reached through Instance.
/// </summary>
public class AudioManager : MonoBehaviour
{
    // Singleton para acceso global
    public static AudioManager Instance { get; private set; }

    // Fuentes de audio
    public AudioSource bgmSource;  // Música de fondo
    public AudioSource sfxSource;  // Efectos de sonido

    // Clips de audio
    public AudioClip startMusicClip;  // Música del menú principal
    [SerializeField] private AudioSource soundFXObject;

    /// <summary>
    /// Only the first instance registers; a later one stays active but is not reachable through
    /// Instance.
    /// </summary>
    void Awake()
    {
        // Configurar el singleton
        if (Instance == null)
        {
            Instance = this;
        }
    }

    /// <summary>
    /// Clearing only when this is the registered instance keeps a second copy from wiping the
    /// reference to the first.
    /// </summary>
    private void OnDestroy()
    {
        // Limpiar la referencia al destruirse
        if (Instance == this)
        {
            Instance = null;
        }
    }
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        PlayAudio(startMusicClip, true);
    }

    public void PlayAudio(AudioClip audioClip, bool isLoop)
    {
        if (audioClip != null)
        {
            bgmSource.clip = audioClip;
            bgmSource.loop = isLoop;
            bgmSource.Play();
        }
    }
    /// <summary>
    /// Restarts only when the clip name differs, so asking again for the current track does not
    /// restart it.
    /// </summary>
    public void PlayAudioIfNoPlaying(AudioClip audioClip, bool isLoop)
    {
        if (audioClip != null && (bgmSource.clip == null || audioClip.name != bgmSource.clip.name))
        {
            bgmSource.clip = audioClip;
            bgmSource.loop = isLoop;
            bgmSource.Play();
        }
    }

    public void PlayAudioShot(AudioClip audioClip)
    {
        sfxSource.PlayOneShot(audioClip);
    }

    /// <summary>
    /// Spawns a copy of soundFXObject at the position and destroys it once the clip length has
    /// passed; audioClip must be non-null.
    /// </summary>
    public void PlaySoundFXClip(AudioClip audioClip, Vector3 position)
    {
        //Spawn game Object
        AudioSource audioSource = Instantiate(soundFXObject, position, Quaternion.identity);

        //assign the audioClip
        audioSource.PlayOneShot(audioClip);

        //get the length of the sound FX clip
        float clipLength = audioClip.length;

        //delete the object after AudioClip is completed
        Destroy(audioSource.gameObject, clipLength);
    }

    /// <summary>
    /// Clearing the clip makes the next PlayAudioIfNoPlaying call play even the same clip again.
    /// </summary>
    public void StopAudio()
    {
        bgmSource.Stop();
        bgmSource.clip = null;
        bgmSource.loop = false;
    }
}
