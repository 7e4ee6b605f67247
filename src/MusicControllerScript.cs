/*
 * Keeps a single persistent music player that loops theme or map music on its AudioSource,
 * respecting the saved music setting. A second instance destroys itself in Awake, and the first
 * one survives scene loads.
 */
using UnityEngine;

public class MusicControllerScript : MonoBehaviour
{
	public AudioClip themeMusic;
	public AudioClip mapMusic;
	public AudioClip timedLevelMusic;
	public static MusicControllerScript instance { get; private set; }

	private void Awake()
	{
		if (instance != null)
		{
			Destroy(gameObject);
			return;
		}
		
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void PlayMusic(EMusic music)
	{
		if (!MusicEnabled ())
						return;

		if(music == EMusic.ThemeMusic) {
			AudioClip audio = themeMusic;
			// Timed levels replace the theme with timedLevelMusic.
			if(WorldScript.instance != null && WorldScript.instance.gameRequirement == EGameRequirement.Time)
				audio = timedLevelMusic;
			// The clip is reassigned only when it differs, so asking for the track already set
			// leaves it alone.
			if(GetComponent<AudioSource>().clip != audio) {
				GetComponent<AudioSource>().loop = true;
				GetComponent<AudioSource>().clip = audio;
			}
		} else if(music == EMusic.MapMusic) {
			if(GetComponent<AudioSource>().clip != mapMusic) {
				GetComponent<AudioSource>().loop = true;
				GetComponent<AudioSource>().clip = mapMusic;
			}
		}

		// Starts playback only if stopped; EMusic values other than the two above just resume the
		// current clip.
		if(!GetComponent<AudioSource>().isPlaying)
			GetComponent<AudioSource>().Play();
	}

	public bool IsMusicPlaying()
	{
		return GetComponent<AudioSource>().isPlaying;
	}

	public void StopMusic()
	{
		if (GetComponent<AudioSource>().isPlaying)
						GetComponent<AudioSource>().Stop ();
	}

	public bool MusicEnabled()
	{
		return SaveDataScript.instance.MusicEnabled ();
	}

	public void SetMusicEnabled(bool enabled)
	{
		SaveDataScript.instance.SetMusicEnabled (enabled);
		// Disabling stops music at once, while enabling does not start it; callers must call
		// PlayMusic.
		if (!enabled)
			GetComponent<AudioSource>().Stop ();
	}
}
