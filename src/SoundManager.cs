/*
 * Plays music and sound effects for a single MonoBehaviour instance that registers itself in
 * Awake. Music uses an AudioSource added in Awake; effects use the component's audio source. Clips
 * loaded through ResUtils.LoadAudioClip are cached by name, and each cached clip is renamed to its
 * key. PlayMusic records the requested name, the load callback keeps the clip only if that name is
 * still current, and Update swaps and replays it on time. PreloadSound counts pending loads down
 * through the success and error callbacks until PreloadOver turns true.
 */
using UnityEngine;
using System.Collections.Generic;
	
public class SoundManager : MonoBehaviour {
	
	private static SoundManager _soundMgr;

	/// <summary>
	/// This stays null until Awake runs.
	/// </summary>
	public static SoundManager Instance { get { return _soundMgr; } }

	/// <summary>
	/// Holds the name of the most recently requested music; Update only swaps clips while it is
	/// non-empty.
	/// </summary>
	public string _nextMusic = string.Empty;
	/// <summary>
	/// A value of zero means no music has played yet, which forces both checks in Update.
	/// </summary>
	private float _timeStartMusic;
	private float _timeMusic;
	private AudioClip _nextMusicClip;
	private int _soundsToLoad;
		
	public bool PreloadOver = true;
	private AudioSource m_audsMusic;
	public AudioSource audioMusic { get { return m_audsMusic; } }
	
	/// <summary>
	/// Cached clips carry their key as clip.name, which StopMusic, StopSFX and OnClipMusic compare
	/// against.
	/// </summary>
	private Dictionary<string, AudioClip> m_clipInMemory = new Dictionary<string, AudioClip>();
	
	public bool muteMusic {
		get {
			return audioMusic != null && audioMusic.mute;
		}
		set {
			if (audioMusic != null)
				audioMusic.mute = value;
		}
	}
	
	public bool muteSfx {
		get {
			return audio != null && audio.mute;
		}
		set {
			if (audio != null)
				audio.mute = value;
		}
	}
	
	void Awake ()
	{
		_soundMgr = this;
		
		m_audsMusic = gameObject.AddComponent<AudioSource>();
	}
	
	public void PreloadSound( List<string> toPreload ) {
		
		PreloadOver = false;
		// For example, ["a", "", "b"] gives 3, drops to 2 for the empty name, and reaches 0
		// through the two callbacks. An empty list ends the preload at once.
		_soundsToLoad = toPreload.Count;
		
		foreach( string name in toPreload ) {
			
			if( string.IsNullOrEmpty( name ) ) {
				_soundsToLoad--;
			} else {
				LoadSFX( name, OnSoundLoaded, OnSoundLoadError );
			}
			
		}
		
		if( _soundsToLoad == 0 ) {
			PreloadOver = true;
		}
		
	}
	
	public void OnSoundLoaded( ObjectLoader obj ) {
				
		_soundsToLoad--;
		
		// A duplicate name is not cached again, but it still counts as one finished load.
		if(!m_clipInMemory.ContainsKey(obj.nameToLoad)) {
			AudioClip clip = obj.asset as AudioClip;
			if(clip!=null) {
				clip.name = obj.nameToLoad;
				m_clipInMemory.Add(clip.name, clip);
			}
		}
		
		PreloadOver = ( _soundsToLoad == 0 ) ? true : false;
		
	}
	
	/// <summary>
	/// Failures also count down, so one failed load does not keep the preload from finishing.
	/// </summary>
	public void OnSoundLoadError( ObjectLoader obj ) {
    	Debug.Log( obj.error );
    	Debug.LogError( "Sound not preloaded : " + obj.nameToLoad );
		
		_soundsToLoad--;
		PreloadOver = ( _soundsToLoad == 0 ) ? true : false;
		
	}	
	
	public void PlayMusic (string name)
	{
		if(m_clipInMemory.ContainsKey(name)) {
			_nextMusic = name;
			OnClipMusic(m_clipInMemory[name]);
		} else {
			ResUtils.LoadAudioClip( "audio/android/musics/", name, gameObject, OnLoadingMusicComplete );
			
			_nextMusic = name;
		}
		
	}
	
	/// <summary>
	/// While this is still the pending music, each loader on this object for that name is stopped.
	/// After that, the playing clip is stopped only if its name matches.
	/// </summary>
	public void StopMusic( string name ) {
		
		if( this._nextMusic == name ) {
			
			ObjectLoader[] arrayOLoader = this.gameObject.GetComponents<ObjectLoader>();
			
			foreach(ObjectLoader loader in arrayOLoader ) {
				
				if( loader.nameToLoad == name ) {
					
					loader.Stop();
					
				}
				
			}
		}
		
		if( audioMusic != null && audioMusic.clip != null && name == audioMusic.clip.name ) {
			
			audioMusic.Stop();
			
			audioMusic.clip = null;
			
		}
		
	}
	
	#region	EventUpdate
	
	void Update() {
		if (this._nextMusic != string.Empty) {
			// && binds tighter than ||, so a zero start time swaps the clip even without a current
			// clip. Otherwise, a 120 s clip started at t=10 is replaced after t=130.
			if (audioMusic != null && audioMusic.clip != null && ((audioMusic.clip.length + this._timeStartMusic) < Time.time) || this._timeStartMusic == 0) {
				audioMusic.clip = this._nextMusicClip;
			}
		}
		
		if (audioMusic != null && audioMusic.clip != null && audioMusic.clip.isReadyToPlay)
		{
			// The clip restarts once its length has elapsed: a 60 s clip started at t=5 plays
			// again after t=65.
			if (((this._timeMusic + this._timeStartMusic) < Time.time) || this._timeStartMusic == 0) {
				audioMusic.Play();
				this._timeMusic = audioMusic.clip.length;
				this._timeStartMusic = Time.time;
			}
		}
	}
	
	#endregion
	
	#region MUSIC

	private void OnLoadingMusicComplete(ObjectLoader loader) {
		
		AudioClip sound;
		if(!m_clipInMemory.ContainsKey(loader.nameToLoad)) {
			sound = loader.asset as AudioClip;
			if(sound != null) {
				sound.name = loader.nameToLoad;
				m_clipInMemory.Add(sound.name, sound);
			}
		} else {
			sound = m_clipInMemory[loader.nameToLoad];
		}

		OnClipMusic(sound);
	}
	
	private void OnClipMusic(AudioClip clip) {
		// This drops a late load of music that a newer PlayMusic call has replaced.
		if(clip.name==_nextMusic) {
			_nextMusicClip = clip;
		}
	}

	
	#endregion

	#region SFX

	public void PlaySFX( string name, bool loop = false ) {
		
		if( !string.IsNullOrEmpty( name ) ) {
			
			if(m_clipInMemory.ContainsKey(name)) {
				// Looping effects take over audio.clip, while one-shots go through PlayOneShot and
				// can overlap.
				if(loop) {
					OnClipSfxLoop(m_clipInMemory[name]);
				} else {
					OnClipSfx(m_clipInMemory[name]);
				}
			} else {

				CallBackLoad load;
				if(loop) {
					load = OnLoadingSFXLoopComplete;
				} else {
					load = OnLoadingSFXComplete;
				}
				
				ResUtils.LoadAudioClip( "audio/android/sounds/", name, gameObject, load );
			}
		}
		
	}
	
	public void LoadSFX( string name, CallBackLoad onFinishCallBack, CallBackLoad onErrorCallBack ) {
		
		if( !string.IsNullOrEmpty( name ) ) {
			
			ResUtils.LoadAudioClip( "audio/android/sounds/", name, gameObject, onFinishCallBack, onErrorCallBack );
			
		}
		
	}

	private void OnLoadingSFXLoopComplete(ObjectLoader loader) {
		AudioClip sound;
		if(!m_clipInMemory.ContainsKey(loader.nameToLoad)) {
			sound = loader.asset as AudioClip;
			if(sound != null) {
				sound.name = loader.nameToLoad;
				m_clipInMemory.Add(sound.name, sound);
			}
		} else {
			sound = m_clipInMemory[loader.nameToLoad];
		}
		
		// A clip whose load took 0.3 s or more is cached but not played. For example, a load
		// started at 2.0 that ends at 2.5 is only logged.
		if (Time.time - loader.TimeStartLoading < 0.3f) {
			OnClipSfxLoop(sound);
		} else {
			Debug.LogError("Sound " + loader.nameToLoad + " not loaded.");
		}
	}
	
	private void OnClipSfxLoop(AudioClip clip) {
		audio.clip = clip;
		audio.loop = true;
		audio.Play();
	}
	
	private void OnLoadingSFXComplete(ObjectLoader loader) {
		
		AudioClip sound;
		if(!m_clipInMemory.ContainsKey(loader.nameToLoad)) {
			sound = loader.asset as AudioClip;
			if(sound != null) {
				sound.name = loader.nameToLoad;
				m_clipInMemory.Add(sound.name, sound);
			}
		} else {
			sound = m_clipInMemory[loader.nameToLoad];
		}

		if (Time.time - loader.TimeStartLoading < 0.3f) {
			OnClipSfx(sound);
		} else {
			Log.Warn("Sound " + loader.nameToLoad + " not loaded fast enough to be played. (" + (Time.time - loader.TimeStartLoading) + ")", 128);
		}
	}

	private void OnClipSfx(AudioClip clip) {
		audio.PlayOneShot(clip);
	}
	
	public void StopSFX( string name ) {
		
		// Only the looping clip held in audio.clip is stopped; one-shot sounds keep playing.
		if( audio.clip != null && audio.clip.name == name ) {
			
			audio.Stop();
			
			audio.clip = null;
		}
		
	}
	
	#endregion
	
}
