/*
 * Keeps the sound on/off setting in the "Sound" preference, where a missing value counts as on. It
 * applies that setting to every listed button sprite and audio source. soundStatus mirrors the
 * setting, and the clip methods read it to decide whether to start music on GameController's audio
 * source.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;

public class SoundManager : MonoBehaviour {
	public static SoundManager instance;
	public Transform[] SoundButtons;
	public AudioSource[] AudioSources;

	public Sprite SoundOn;
	public Sprite SoundOff;

	[Header ("Sound Clips")]
	public AudioClip GameClip;
	public AudioClip MenuClip;
	[HideInInspector]
	public bool soundStatus;
	// Use this for initialization
	void Awake () {
		// The first instance to wake is kept, and later ones do not replace it.
		if (instance == null)
		{
			instance = this;
		}
	}
	void Start () 
	{
		InitiateSound ();
		
	}
	public void InitiateSound()
	{
		int soundSetting = PlayerPrefs.GetInt ("Sound", 1);
		if (soundSetting == 1) {
			EnableSound ();
		} else {
			DisableSound ();
		}
	}
	public void SwitchSound()
	{
		// The toggle reads the stored preference, not soundStatus, so it follows whatever was last
		// saved.
		int soundSetting = PlayerPrefs.GetInt ("Sound", 1);
		if (soundSetting == 1) {
			DisableSound ();
		} else {
			EnableSound ();
		}
	}

	public void EnableSound()
	{
		soundStatus = true;
		PlayerPrefs.SetInt ("Sound", 1);
		foreach(Transform button in SoundButtons)
		{
			button.GetComponent<Image>().sprite = SoundOn;
		}

		foreach(AudioSource aud in AudioSources)
		{
			aud.mute = false;
		}
	}

	public void DisableSound()
	{
		soundStatus = false;
		PlayerPrefs.SetInt ("Sound", 0);
		foreach(Transform button in SoundButtons)
		{
			button.GetComponent<Image>().sprite = SoundOff;
		}

		foreach(AudioSource aud in AudioSources)
		{
			aud.mute = true;
		}
	}

	public void SetMenuClip()
	{
		if (soundStatus)
		{
			try
			{
				// The menu music plays at half volume and the game music at a quarter. Assigning a
				// clip and calling Play restarts the track from the beginning.
				GameController.instance.audioSource.volume = 0.5f;
				GameController.instance.audioSource.clip = MenuClip;
				GameController.instance.audioSource.Play();
			}
			catch(Exception e)
			{
				Debug.Log("Cannot Play Sound " + e.ToString());
			}
		}
	}

	public void SetGameClip()
	{
		if (soundStatus) 
		{
			try
			{
				GameController.instance.audioSource.volume = 0.25f;
				GameController.instance.audioSource.clip = GameClip;
				GameController.instance.audioSource.Play();
			}
			catch(Exception e)
			{
				Debug.Log("Cannot Play Sound " + e.ToString());
			}
		}
	}
}
