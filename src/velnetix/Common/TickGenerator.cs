/*
 * Calls every registered callback about once per second through a self-restarting coroutine on the
 * MonoBehaviour given to init. register and unregister do nothing until init has created the
 * instance.
 */
using UnityEngine;
using System.Collections;

public class TickGenerator {

	// only one monobehavior maintained
	private MonoBehaviour mb;

	private static TickGenerator instance;

	// delagate
	public delegate void callback();
	public event callback updater;

	// init
	public static void init (MonoBehaviour mb) {
		if (instance == null) {
			instance = new TickGenerator ();
		}
		instance.mb = mb;
		instance.startTick ();
	}
	
	public static void register(callback call) {
		if (instance == null) {
			return;
		}
		instance.updater += call;
	}
	
	public static void unregister(callback call) {
		if (instance == null) {
			return;
		}
		instance.updater -= call;
	}

	private void startTick () {
		this.mb.StartCoroutine (tickOn (1f));
	}
	
	/// <summary>
	/// Fires immediately, waits delayTime, then starts a fresh coroutine for the next tick instead
	/// of looping.
	/// </summary>
	private IEnumerator tickOn (float delayTime) {
		
		if (updater != null) {
			updater ();
		}
		
		yield return new WaitForSeconds (delayTime);
		this.mb.StartCoroutine (tickOn (delayTime));						
	}
}
