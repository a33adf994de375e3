/*
 * Persists on-device flags in PlayerPrefs: push notifications, story skipping, two agreement
 * consents, and a per-story seen marker keyed by story_first_key plus the story name. Each flag is
 * stored as 10 when set and 0 when cleared. Any value above zero reads back as true, so a key that
 * was never written reads as false.
 */
using System.Text;
using UnityEngine;

class DataDic
{
	private MonoBehaviour mb;
	private static DataDic instance;

	private const string push_key = "internal_push";
	private const string story_key = "story_skip";
	private const string agree1_key = "agree1_key";
	private const string agree2_key = "agree2_key";
	private const string story_first_key = "srory_f_";
	
	// init
	public static void init(MonoBehaviour mb) {
		// Only the first init stores the MonoBehaviour; later calls return without replacing it.
		if (instance == null) {
			instance = new DataDic();
		} else {
			return;
		}
		
		instance.mb = mb;
	}
	
	public static bool chkPushState() {
		int i = PlayerPrefs.GetInt(push_key);
		if(i > 0)
			return true;
		
		return false;
	}
	
	public static void setPushState(bool chk) {
		if(chk)
			PlayerPrefs.SetInt(push_key, 10);
		else
			PlayerPrefs.SetInt(push_key, 0);
	}
	
	public static bool chkStorySkip() {
		int i = PlayerPrefs.GetInt(story_key);
		if(i > 0)
			return true;
		
		return false;
	}
	
	public static void setStorySkip(bool chk) {
		if(chk)
			PlayerPrefs.SetInt(story_key, 10);
		else
			PlayerPrefs.SetInt(story_key, 0);
	}
	
	public static bool chkFirstStory(string storyName) {
		
		StringBuilder sb = new StringBuilder ();
		sb.Append (story_first_key).Append (storyName);
		
		int i = PlayerPrefs.GetInt(sb.ToString());
		if(i > 0)
			return true;
		
		return false;		
	}

	/// <summary>
	/// Writes only when the marker is not yet positive, e.g. story "s1" sets key "srory_f_s1" to 10
	/// once. No method in this class clears it.
	/// </summary>
	public static void setFirstStory(string storyName) {
		
		StringBuilder sb = new StringBuilder ();
		sb.Append (story_first_key).Append (storyName);
	
		int i = PlayerPrefs.GetInt(sb.ToString());
		if (i <= 0)	
			PlayerPrefs.SetInt(sb.ToString(), 10);
	}
	
	public static bool chkAgree1() {
		int i = PlayerPrefs.GetInt(agree1_key);
		if(i > 0)
			return true;
		
		return false;
	}
	
	public static void setAgree1(bool chk) {
		if(chk)
			PlayerPrefs.SetInt(agree1_key, 10);
		else
			PlayerPrefs.SetInt(agree1_key, 0);
	}
	
	public static bool chkAgree2() {
		int i = PlayerPrefs.GetInt(agree2_key);
		if(i > 0)
			return true;
		
		return false;
	}
	
	public static void setAgree2(bool chk) {
		if(chk)
			PlayerPrefs.SetInt(agree2_key, 10);
		else
			PlayerPrefs.SetInt(agree2_key, 0);
	}	
}
