/*
 * Plays the audio sources as a looping playlist, one at a time, and moves on when the current clip
 * ends. The slider sets one shared volume on every track. The mute flag forces all volumes to zero
 * and causes slider changes to be ignored until unmuted. All public methods do nothing on an empty
 * array.
 */
using UnityEngine;
using UnityEngine.UI;

public class MusicManager : MonoBehaviour
{
    public AudioSource[] tracks;
    private int currentTrack = 0;
    private bool isMuted = false;
    private bool isPaused = false;
    private float[] originalVolumes;

    // Slider für Lautstärke
    public Slider volumeSlider;

    void Start()
    {
        if (tracks.Length == 0)
            return;

        originalVolumes = new float[tracks.Length];

        for (int i = 0; i < tracks.Length; i++)
        {
            originalVolumes[i] = tracks[i].volume;
        }

        // Slider-Anfangswert und Listener setzen
        if (volumeSlider != null)
        {
            // The slider starts at the first track's volume; the other tracks keep their own
            // volumes until the slider or mute sets them all.
            volumeSlider.value = tracks[currentTrack].volume;
            volumeSlider.onValueChanged.AddListener(SetVolume);
        }

        tracks[currentTrack].Play();
    }

    void Update()
    {
        if (tracks.Length == 0)
            return;

        AudioSource track = tracks[currentTrack];

        // Track automatisch wechseln, falls fertig
        if (!track.isPlaying && !isPaused)
        {
            Next();
        }
    }

    public void Play()
    {
        if (tracks.Length == 0)
            return;

        if (!tracks[currentTrack].isPlaying)
        {
            tracks[currentTrack].Play();
            isPaused = false;
        }
    }

    public void Pause()
    {
        if (tracks.Length == 0)
            return;

        if (tracks[currentTrack].isPlaying)
        {
            tracks[currentTrack].Pause();
            isPaused = true;
        }
    }

    public void Next()
    {
        if (tracks.Length == 0)
            return;

        tracks[currentTrack].Stop();
        // Wraps around: with 3 tracks, index 2 goes back to 0.
        currentTrack = (currentTrack + 1) % tracks.Length;
        tracks[currentTrack].Play();
        isPaused = false;

        // Lautstärkezustand berücksichtigen
        if (isMuted)
            tracks[currentTrack].volume = 0f;
        else if (volumeSlider != null)
            tracks[currentTrack].volume = volumeSlider.value;
    }

    public void MuteToggle()
    {
        if (tracks.Length == 0)
            return;

        isMuted = !isMuted;

        if (isMuted)
        {
            for (int i = 0; i < tracks.Length; i++)
                tracks[i].volume = 0f;
        }
        else
        {
            // Zurücksetzen auf Slider-Volume
            float volume = volumeSlider != null ? volumeSlider.value : 1f;
            for (int i = 0; i < tracks.Length; i++)
                tracks[i].volume = volume;
        }
    }

    public void SetVolume(float value)
    {
        // Slider moves while muted are dropped, but unmuting reads the slider's current value, so
        // the latest setting still takes effect.
        if (isMuted)
            return;

        for (int i = 0; i < tracks.Length; i++)
        {
            tracks[i].volume = value;
        }
    }
}
