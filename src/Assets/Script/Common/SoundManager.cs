/*
 * Plays background music and sound effects through one shared instance that owns two AudioSources
 * under the MonoBehaviour given to init: one loops music, the other plays effects. Each channel's
 * on/off setting is kept in PlayerPrefs, where 0 means off and any other value means on. Clips
 * load from Resources under Sound/bgm/ or Sound/effect/ and are kept in a static dictionary keyed
 * by full path, so each path is loaded once. The getters, setters and stopBgm use the instance
 * without checking it, so init must run first; the two play methods just return when it is
 * missing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class SoundManager
{
	private MonoBehaviour mb;

    /// <summary>
    /// Keyed by full Resources path such as Sound/effect/click. Being static, it survives unInit
    /// and keeps every clip loaded so far.
    /// </summary>
    private static Dictionary<string, object> _sounds = new Dictionary<string, object>();

	private static SoundManager instance;
	
	private int is_bgm;
	
	private int is_effect;
	
	private GameObject objBgm;
	
	private GameObject objEffect;
	
	private AudioSource asBgm;
	
	private AudioSource asEffect;
	
	private static bool isInit = false;

	/// <summary>
	/// Name of the last music request. Both play methods skip a music request for this same name,
	/// and isPlayingNow compares against it.
	/// </summary>
	private string lastBgm;

	// the channel (type) of playSound and playDefenceEffect: 1 = bgm, 2 = effect
	public class Ch { public const int BGM = 1; public const int UI = 2; }

	public SoundManager()
	{
	}

    public static void init(MonoBehaviour mb)
	{		
		// A second init call returns here without changing mb, the audio objects or the settings.
		if (instance == null)
		{
		    instance = new SoundManager();	
		}
		else
		{
		    return; 	
		}
    	
		instance.mb = mb;		
		
		GameObject goal = new GameObject();
		goal.AddComponent<AudioListener>();
		goal.transform.parent = instance.mb.transform;
		
		GameObject objAudioEffect = new GameObject();
		objAudioEffect.AddComponent<AudioSource>();
		
		GameObject objAudioBgm = new GameObject();
		objAudioBgm.AddComponent<AudioSource>();
		
		objAudioEffect.transform.parent = instance.mb.gameObject.transform;
        objAudioBgm.transform.parent = instance.mb.gameObject.transform;
		
		if (PlayerPrefs.HasKey("is_bgm"))
		{
		    instance.is_bgm = PlayerPrefs.GetInt("is_bgm");
		}
		else
		{
		    instance.is_bgm = 1;
		}
		
		if (PlayerPrefs.HasKey("is_effect"))
		{
		    instance.is_effect = PlayerPrefs.GetInt("is_effect");
		}
		else
		{
		    instance.is_effect = 1;	
		}
		
		instance.objBgm = objAudioBgm;
		instance.objEffect = objAudioEffect;
		
		// get AudioSource component from gameObject
		instance.asBgm = objAudioBgm.GetComponent<AudioSource>();
		instance.asBgm.loop = true;	
		instance.asBgm.playOnAwake = true;
		
		instance.asEffect = objAudioEffect.GetComponent<AudioSource>();
		
		// Is Bgm?
		if (instance.is_bgm == 0)
		{
			instance.asBgm.mute = true; 
		}
		else
		{
			instance.asBgm.mute = false;
		}
		
		isInit = true;
	}
	
	public static void unInit()
	{
		// Only the static reference and flag are cleared. The GameObjects made by init stay under
		// mb, and a later init creates a new set.
		instance = null;
		isInit = false;
	}
	
	public static bool isAlive()
	{
		return isInit;
	}
	
	public static int getBgm()
	{
		return instance.is_bgm;
	}
	
	public static int getEffect()
	{
		return instance.is_effect;
	}
	
	/// <summary>
	/// Music is silenced by muting asBgm rather than stopping it, so it becomes audible again when
	/// the value is set back to nonzero.
	/// </summary>
	public static void setBgm(int value)
	{
		instance.is_bgm = value;
		
		PlayerPrefs.SetInt("is_bgm",value);
		
		if (instance.is_bgm == 0)
		{
			instance.asBgm.mute = true; 
		}
		else
		{
			instance.asBgm.mute = false;
		}
	}
	
	/// <summary>
	/// Unlike setBgm, this touches no AudioSource. The value is only checked when an effect is
	/// requested, so an effect that is already playing is not cut off.
	/// </summary>
	public static void setEffect(int value)
	{
		instance.is_effect = value;
	
		PlayerPrefs.SetInt("is_effect",value);
	}
	
	public static void stopBgm()
	{
		// lastBgm is left as it was, so a later request for the same music name still returns
		// early and plays nothing.
		instance.asBgm.Stop();
	}
	
	/// <summary>
	/// The Resources path is built from the channel and name; for example, (Ch.BGM, "title") gives
	/// Sound/bgm/title. Any type other than Ch.UI takes the music branch and records lastBgm, but
	/// only Ch.BGM and Ch.UI reach a play call.
	/// </summary>
	public static void playSound (int type, string name)
	{
		StringBuilder sb = new StringBuilder("Sound/");
		
		if (instance == null)
		{
			return;
		}
		
		AudioSource audioSource;
		
		if (type == Ch.UI)
		{
			if (instance.is_effect == 0)
			{
				return;
			}
			
			sb.Append("effect/");
			audioSource = instance.asEffect;
		}
		else 
		{
			// A request for the music already recorded returns before anything restarts, even if
			// that music was stopped.
			if (instance.lastBgm != null && instance.lastBgm == name)
			{
				return;
			}
			else
			{
				sb.Append("bgm/");
				audioSource = instance.asBgm;
				// lastBgm is set before the clip is loaded, so it names the request even if
				// Resources finds no clip.
				instance.lastBgm = name;
			}
		}
		
		sb.Append(name);
		
		string key = sb.ToString();

        if (type == Ch.BGM)
        {
            if (_sounds.ContainsKey(key))
            {
                AudioClip clip = _sounds[key] as AudioClip;
                audioSource.clip = clip;
                audioSource.Play();
            }
            else
            {
                AudioClip clip = Resources.Load<AudioClip>(key);
                _sounds.Add(key, clip);

                audioSource.clip = clip;
                audioSource.Play();
            }
        }
        else if (type == Ch.UI)
        {
            if (_sounds.ContainsKey(key))
            {
                // A cached effect replaces asEffect's clip and restarts the source. A first-time
                // effect below uses PlayOneShot instead, which layers on top of whatever is
                // playing.
                AudioClip clip = _sounds[key] as AudioClip;
                audioSource.clip = clip;
                audioSource.Play();
            }
            else
            {
                AudioClip clip = Resources.Load<AudioClip>(key);
                _sounds.Add(key, clip);

                audioSource.PlayOneShot(clip);
            }
        }
		
	}
	
	/// <summary>
	/// Returns true when name matches the last music requested, not when the source is actually
	/// playing.
	/// </summary>
	public static bool isPlayingNow (string name)
	{
		bool result = false;
		
		if (name == instance.lastBgm)
		{
			result = true;
		}
		
		return result;
	}
    
    /// <summary>
    /// Follows the same flow as playSound, except that effects always go through PlayOneShot.
    /// Cached and new effects therefore overlap instead of cutting each other off.
    /// </summary>
    public static void playDefenceEffect(int type, string name)
    {
        StringBuilder sb = new StringBuilder("Sound/");

        if (instance == null)
        {
            return;
        }

        AudioSource audioSource;

        if (type == Ch.UI)
        {
            if (instance.is_effect == 0)
            {
                return;
            }

            sb.Append("effect/");
            audioSource = instance.asEffect;
        }
        else
        {
            if (instance.lastBgm != null && instance.lastBgm == name)
            {
                return;
            }
            else
            {
                sb.Append("bgm/");
                audioSource = instance.asBgm;
                instance.lastBgm = name;
            }
        }

        sb.Append(name);

        string key = sb.ToString();

        if (type == Ch.BGM)
        {

            if (_sounds.ContainsKey(key))
            {
                AudioClip clip = _sounds[key] as AudioClip;
                audioSource.clip = clip;
                audioSource.Play();
            }
            else
            {
                AudioClip clip = Resources.Load<AudioClip>(key);
                _sounds.Add(key, clip);

                audioSource.clip = clip;
                audioSource.Play();
            }
        }
        else if (type == Ch.UI)
        {
            if (_sounds.ContainsKey(key))
            {
                AudioClip clip = _sounds[key] as AudioClip;
                audioSource.PlayOneShot(clip);
            }
            else
            {
                AudioClip clip = Resources.Load<AudioClip>(key);
                _sounds.Add(key, clip);

                audioSource.PlayOneShot(clip);
            }

        }
    }
	
}
