/*
 * Keeps the most recently awakened instance in a static field and plays a named UI sound through
 * an AudioSource that it adds to its own object.
 */
using UnityEngine;

public class AudioEmitter
{
	public enum PlayMode
	{
		OneShot,
	}
}

/// <summary>Plays the UI's sound clips by name.</summary>
public class UIAudioManager : MonoBehaviour
{
	public static UIAudioManager Instance;

	AudioSource _source;

	void Awake()
	{
		Instance = this;
		_source = gameObject.AddComponent<AudioSource>();
	}

	public void PlayAudio(string clip, AudioEmitter.PlayMode mode = AudioEmitter.PlayMode.OneShot)
	{
		_source.clip = clip;
		_source.Play();
	}
}
