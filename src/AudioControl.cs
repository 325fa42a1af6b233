using UnityEngine;

/// <summary>The music and sound effect levels, kept in the player's preferences.</summary>
public static class AudioControl
{
	public static float MusicLevel
	{
		get => PlayerPrefs.GetFloat("MusicLevel", 1f);
		set => PlayerPrefs.SetFloat("MusicLevel", value);
	}

	public static float SFXLevel
	{
		get => PlayerPrefs.GetFloat("SFXLevel", 1f);
		set => PlayerPrefs.SetFloat("SFXLevel", value);
	}
}
