/*
 * Loads prefabs from Resources/Prefab and keeps each one found in a name-keyed cache, so later
 * loads skip Resources.Load. initPrefab makes a new instance of the cached prefab on each call.
 */
using System.Collections.Generic;
using UnityEngine;

/**
 * Resources/Prefab/ 아래의 프리팹
 *  load       : 프리팹 원본 (Instantiate 해서 쓴다)
 *  initPrefab : 프리팹을 복제한 오브젝트
 */
public class PrefabLoader
{
	private const string PREFAB_PATH = "Prefab/";

	private static Dictionary<string, GameObject> cache = new Dictionary<string, GameObject>();

	public PrefabLoader() {}

	public static GameObject load(string name)
	{
		GameObject prefab;
		if (cache.TryGetValue(name, out prefab) && prefab != null) {
			return prefab;
		}

		prefab = Resources.Load<GameObject>(PREFAB_PATH + name);
		// A missing prefab is logged and not cached, so each later call searches Resources again.
		if (prefab == null) {
			Log.i("[PrefabLoader] not found : " + name);
			return null;
		}

		cache[name] = prefab;
		return prefab;
	}

	public static GameObject initPrefab(string name)
	{
		GameObject prefab = load(name);
		if (prefab == null) {
			return null;
		}

		return Object.Instantiate<GameObject>(prefab);
	}
}
