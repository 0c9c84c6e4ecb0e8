/*
 * Plays one-shot UI and game sound effects from assigned AudioSources and runs two background
 * music tracks that crossfade into each other. On Awake, saved settings set the global listener
 * volume for effects and the volume of both music sources. The music sources ignore the listener
 * volume, so the two settings stay independent. Music starts on the light track. IntenseMusic
 * crossfades to the intense track and sets a flag that lets the next LightMusic call crossfade
 * back, so LightMusic does nothing unless IntenseMusic ran since the last switch back.
 */
using UnityEngine;
using DG.Tweening;

public class Audio_Manager : MonoBehaviour
{
    // VARIABLES
    // --------------------------------------------------------------------
    [Header("UI")]
    public AudioSource  MenuClick_Audio;
    public AudioSource  MenuBack_Audio;
    public AudioSource  InApp_Audio;
    public AudioSource  Reward_Audio;
    public AudioSource  Lose_Audio;
    public AudioSource  Consumable_Audio;
    public AudioSource  UnlockSucceed_Audio;
    public AudioSource  UnlockFailed_Audio;
    public AudioSource  Select_Audio;
    public AudioSource  ColorChange_Audio;
    public AudioSource  Obstacle_Audio;
    
    [Header("Music")]
    public AudioSource  LightMusic_Audio;
    public AudioSource  IntenseMusic_Audio;

    [Header("Values")]
    [Range(0,1)]
    public float        backgroundMusicVolume;
    /// <summary>
    /// Starts false, becomes true in IntenseMusic and false again in the next LightMusic that
    /// actually switches.
    /// </summary>
    private bool        didChangeMusic;
    // FUNCTIONS
    // --------------------------------------------------------------------
    private void Awake() 
    {
        // Audio_Init sets the music volumes before InitBackGroundMusic starts the light track, so
        // it starts at the saved level rather than the inspector volume.
        Audio_Init();
        InitBackGroundMusic();
    }

    // Setup audio settings by prefs
    private void Audio_Init ()
    {
        bool soundCanPlay   = PlayerPrefs_Settings.LoadSoundSetUp();
        bool musicCanPlay   = PlayerPrefs_Settings.LoadMusicSetUp();

        // Effects are muted through AudioListener.volume, which scales every source that doesn't
        // ignore it; only full volume or silence is used.
        if (soundCanPlay) SetAudioListernerVolume(1);
        else              SetAudioListernerVolume(0);

        if (musicCanPlay) SetBackGroundMusicVolume(backgroundMusicVolume);
        else              SetBackGroundMusicVolume(0);
    }

    public void SetAudioListernerVolume (float value)
    {
        // Affects every AudioSource except those with ignoreListenerVolume set, such as the two
        // music sources.
        AudioListener.volume = value;
    }

    public void MenuClick ()
    {
        // AudioSource.Play restarts the clip from the beginning, so a quick second call cuts the
        // first one off; the same holds for every effect method below.
        MenuClick_Audio.Play();
    }

    public void MenuBack ()
    {
        MenuBack_Audio.Play();
    }

    public void InApp ()
    {
        InApp_Audio.Play();
    }

    public void Reward ()
    {
        Reward_Audio.Play();
    }

    public void Lose ()
    {
        Lose_Audio.Play();
    }

    public void Consumable ()
    {
        Consumable_Audio.Play();
    }

    public void UnlockSucceed ()
    {
        UnlockSucceed_Audio.Play();
    }

    public void UnlockFailed ()
    {
        UnlockFailed_Audio.Play();
    }

    public void Select ()
    {
        Select_Audio.Play();
    }

    public void ColorChange ()
    {
        ColorChange_Audio.Play();
    }

    public void Obstacle ()
    {
        Obstacle_Audio.Play();
    }

    

    //----------------------------------------------------
    // Background Audio - Music
    //----------------------------------------------------
    private void InitBackGroundMusic ()
    {
        // Without this, muting sound effects through the listener would also silence the music.
        LightMusic_Audio.ignoreListenerVolume = true;
        LightMusic_Audio.Play();

        // The intense source is prepared but not started; SwitchBackgroundMusic plays it when
        // needed.
        IntenseMusic_Audio.ignoreListenerVolume = true;
    }

    public void SetBackGroundMusicVolume (float value)
    {
        // A crossfade tween still running keeps writing volume and overrides this value until it
        // ends.
        LightMusic_Audio.volume     = value;
        IntenseMusic_Audio.volume   = value;
    }

    public void LightMusic ()
    {
        // Change back to light music only once after each switch to the intense one
        if (!didChangeMusic) return;
        didChangeMusic = false;

        SwitchBackgroundMusic(IntenseMusic_Audio, LightMusic_Audio);
    }

    public void IntenseMusic ()
    {
        didChangeMusic = true;

        SwitchBackgroundMusic(LightMusic_Audio, IntenseMusic_Audio);
    }

    private void SwitchBackgroundMusic (AudioSource from, AudioSource to)
    {
        // Killing tweens on both sources first cancels any crossfade still running, together with
        // its pending Stop callback, so a fast back-and-forth doesn't stop the track now wanted.
        from.DOKill();
        to.DOKill();

        // Copying the playback position makes the new track continue from the same point as the
        // old one instead of from its start.
        to.time     = from.time;
        from.DOFade(0, 1).OnComplete(() => { from.Stop(); });
        // DOFade tweens from the current volume, so this makes the fade-in start silent.
        to.volume   = 0;
        // A one-second crossfade: the old track fades to 0 and stops, and the new one rises to
        // backgroundMusicVolume, or stays at 0 with music off in settings.
        to.DOFade(PlayerPrefs_Settings.LoadMusicSetUp() ? backgroundMusicVolume : 0, 1);
        to.Play();
    }
}
