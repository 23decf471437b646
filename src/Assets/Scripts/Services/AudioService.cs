/*
 * Plays a clip by looking up the AudioSource on the given object with FindSource. It remembers
 * that source in the sound or music list it was played through, and mutes it at once if that
 * switch is off. The switches are read from PlayerPrefs in Awake, flipped and saved by
 * OnSetSoundOnOff and OnSetMusicOnOff, and then applied to every remembered source by UnMute.
 * Stopping uses the same lookup and leaves the lists as they are.
 */
using UnityEngine;
using System.Collections.Generic;

// Plays and stops the clips of the AudioSources on an object, found by clip name (an empty name means the
// object's own source); the sound and music switches silence what they switch off and are saved.
public class AudioService : MonoBehaviour
{
	private bool soundOn = true;
	private bool musicOn = true;

	private List< AudioSource > soundSources = new List< AudioSource >();
	private List< AudioSource > musicSources = new List< AudioSource >();

	void Awake()
	{
		// A missing key reads as 1, so on a first run both switches start on.
		soundOn = PlayerPrefs.GetInt( "soundOn", 1 ) == 1;
		musicOn = PlayerPrefs.GetInt( "musicOn", 1 ) == 1;
	}

	private AudioSource FindSource( GameObject aGameObject, string aClipName )
	{
		foreach( AudioSource source in aGameObject.GetComponents< AudioSource >() )
		{
			// A null or empty name takes the first source on the object; with any other name, a
			// source that has no clip never matches.
			if( string.IsNullOrEmpty( aClipName ) || ( source.clip != null && source.clip.name == aClipName ) )
			{
				return source;
			}
		}

		Debug.LogWarning( "AudioService: no AudioSource " + aClipName + " on " + aGameObject.name );
		return null;
	}

	private void Play( List< AudioSource > aSources, bool anOnStatus, GameObject aGameObject, string aClipName )
	{
		AudioSource source = FindSource( aGameObject, aClipName );
		if( source != null )
		{
			// Each source is kept once, however often it is played.
			if( !aSources.Contains( source ) )
			{
				aSources.Add( source );
			}
			// The source is muted rather than skipped, so the clip still plays and is heard
			// mid-clip if the switch is turned on later.
			source.mute = !anOnStatus;
			source.Play();
		}
	}

	private void Stop( GameObject aGameObject, string aClipName )
	{
		AudioSource source = FindSource( aGameObject, aClipName );
		if( source != null )
		{
			source.Stop();
		}
	}

	public void PlaySound( GameObject aGameObject, string aClipName )
	{
		Play( soundSources, soundOn, aGameObject, aClipName );
	}

	public void StopSound( GameObject aGameObject, string aClipName )
	{
		Stop( aGameObject, aClipName );
	}

	public void PlayMusic( GameObject aGameObject, string aClipName )
	{
		Play( musicSources, musicOn, aGameObject, aClipName );
	}

	public void StopMusic( GameObject aGameObject, string aClipName )
	{
		Stop( aGameObject, aClipName );
	}

	public bool GetSoundOnOffStatus()
	{
		return soundOn;
	}

	public bool GetMusicOnOffStatus()
	{
		return musicOn;
	}

	public void OnSetSoundOnOff()
	{
		soundOn = !soundOn;
		PlayerPrefs.SetInt( "soundOn", soundOn ? 1 : 0 );
		PlayerPrefs.Save();
		// Reapplies both switches. A source played both as sound and as music ends with the music
		// switch's value, because that loop runs last.
		UnMute();
	}

	public void OnSetMusicOnOff()
	{
		musicOn = !musicOn;
		PlayerPrefs.SetInt( "musicOn", musicOn ? 1 : 0 );
		PlayerPrefs.Save();
		UnMute();
	}

	// gives back the sound of every source the switches allow
	public void UnMute()
	{
		foreach( AudioSource source in soundSources )
		{
			if( source != null )
			{
				source.mute = !soundOn;
			}
		}
		foreach( AudioSource source in musicSources )
		{
			if( source != null )
			{
				source.mute = !musicOn;
			}
		}
	}
}
