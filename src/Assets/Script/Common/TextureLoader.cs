/*
 * Loads textures and Spine skeleton and material assets. Each request checks static in-memory
 * caches first, then Resources, and finally AssetBundles registered through addAssetBundle, loaded
 * on coroutines started on the MonoBehaviour given to init. The caches are two-level dictionaries
 * keyed by folder and asset name, and bundles are looked up by the folder name in lower case. Each
 * kind of bundle coroutine waits on its own busy flag, so only one load of that kind is in flight
 * at a time. The dialog loader has its own flag, while skeleton and gacha loads share one.
 * startLoading keeps a loading screen up until reqCount drops and loadComplete has been called, or
 * about 20 seconds pass, then fires callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Spine.Unity;

public class TextureLoader 
{
	/// <summary>
	/// Keyed first by folder (key1), then by asset name. Only init clears it.
	/// </summary>
	private static Dictionary<string, Dictionary<string, object>> cache = new Dictionary<string, Dictionary<string, object>> ();
	/// <summary>
	/// Same shape as cache, but saveSpineToMemory bounds it per folder, and ClearCache and init
	/// empty it.
	/// </summary>
	private static Dictionary<string, Dictionary<string, object>> spineCache = new Dictionary<string, Dictionary<string, object>>();

	/// <summary>
	/// The coroutines look bundles up with key1.ToLower(), so a key containing capitals is never
	/// matched.
	/// </summary>
	public static Dictionary<string, AssetBundle> cacheAssetBundle = new Dictionary<string, AssetBundle>();
	public static bool chkAssetBundleLoaded = false;

	/// <summary>
	/// Set to 0 by init, startLoading and loadAndRelease, and decremented here only on failed
	/// bundle loads. loadAndRelease waits while it is above 0.
	/// </summary>
	public static int reqCount = 0;
	
	private static bool isOnCoroutine = false;
    private static bool isOnSpineCoroutine = false;
	
	private static bool isOnCoroutineSpine = false;
    public static int reqSpineCount = 0;

	public static bool onLoadComplete = false;

	private static MonoBehaviour mb;

	public static System.Action callback;

	public TextureLoader() {}

	public static void init (MonoBehaviour mb) {
		TextureLoader.mb = mb;

		// 자동 캐쉬 삭제 기능
		if (Setting.streamAssetVersion == -1) {
			Caching.CleanCache();
		}

		cache.Clear();
		spineCache.Clear();
		cacheAssetBundle.Clear();
		reqCount = 0;
		// loadAndRelease invokes this callback once loading ends or times out.
		callback = GameView.removePageLoading;
	}

	public static void addAssetBundle (string key, AssetBundle assetBundle) {		
		// The first bundle registered under a key wins; later ones with the same key are ignored.
		if (!cacheAssetBundle.ContainsKey(key))
			cacheAssetBundle.Add(key, assetBundle);
	}

	/// <summary>
	/// Only the Spine cache is cleared; textures and registered bundles stay.
	/// </summary>
	public static void ClearCache() {
		spineCache.Clear();
	}

	/**
	 * Common
	 */
	public static void request (string key1, string key2, System.Action<Texture2D, object> callback, object identifier, string extension="png") {
		// A hit in memory or Resources calls callback before request returns, and a Resources hit
		// is not stored in the memory cache. A bundle load calls it on a later frame, and not at
		// all if the texture is missing.
		string key = key1 + "/" + key2;
		
		object tex = loadFromMemory(key1, key2);
        if (tex != null)
        {
            callback.Invoke(tex as Texture2D, identifier);
            return;
        }
		
		tex = Resources.Load<Texture2D>(key);
		if (tex != null)
        {
            callback.Invoke(tex as Texture2D, identifier);
            return;
        }
		
		// load from bundle		
        mb.StartCoroutine(requestOnCoroutine(key1, key2, callback, identifier));
	}
	
	static IEnumerator requestOnCoroutine (string key1, string key2, System.Action<Texture2D, object> callback, object identifier) {
		Stopwatch stopWatch = new Stopwatch();
		stopWatch.Start();
		
		//이미지 불러오기가 완료되기 전까지 대기한다.
		while(!Caching.ready)
		{
			yield return null;
		}
		
		//이미 진행중인 코루틴이 있으면 진행중인 코루틴이 끝날때까지 기다린다.
		while(isOnCoroutine)
		{
			yield return null;
		}

		isOnCoroutine = true;
		
		// Bundles are matched on the lowercased folder, but the texture is cached under key1 as
		// given. For example, key1 Icon looks up bundle icon and caches under Icon.
		if (cacheAssetBundle.ContainsKey(key1.ToLower())) {
			
			AssetBundle ab = cacheAssetBundle[key1.ToLower()];
			
			AssetBundleRequest abRequest = ab.LoadAssetAsync<Texture2D>(key2);
			
			yield return abRequest;		
			
			Texture2D tex = abRequest.asset as Texture2D;
			
			if (tex != null) {
				saveToMemory(key1, key2, tex);
				// The flag has to be cleared on every exit path, or all later bundle texture loads
				// would wait forever.
				isOnCoroutine = false;
				callback.Invoke(tex, identifier);
				yield break;
				
			} 
			
		}
		
		isOnCoroutine = false;
		
		// Reached only when the bundle or the texture is missing. The callback is not called, and
		// reqCount drops by one.
		reqCount --;
	}
	
	/**
     * 메모리에 캐시해둔 텍스쳐 반환.
     */
    static object loadFromMemory (string key1, string key2) {
        if (!cache.ContainsKey(key1)) {
            return null;
        }

        Dictionary<string, object> map = cache[key1];

        if (!map.ContainsKey(key2)) {
            return null;
        }

        return map[key2];
    }

    /**
     * 텍스쳐를 메모리에 캐시해둔다.
     */
    static void saveToMemory (string key1, string key2, object tex) {
        // An existing entry is kept, so a second save of the same key2 is ignored.
        if (!cache.ContainsKey(key1)) {
            cache.Add(key1, new Dictionary<string, object>());
        }

        if (cache[key1].ContainsKey(key2)) {
            return;
        }

        cache[key1].Add(key2, tex);
    }
	
	
    /**
     * 메모리에 캐시해둔 텍스쳐 반환.
     */
    static object loadSpineFromMemory (string key1, string key2) {
        if (!spineCache.ContainsKey(key1)) {
            return null;
        }

        Dictionary<string, object> map = spineCache[key1];

        if (!map.ContainsKey(key2)) {
            return null;
        }

        return map[key2];
    }

    /**
     * 텍스쳐를 메모리에 캐시해둔다.
     */
    static void saveSpineToMemory (string key1, string key2, object tex, bool ignore = false) {
        if (!spineCache.ContainsKey(key1)) {
            spineCache.Add(key1, new Dictionary<string, object>());
        }

        if (spineCache[key1].ContainsKey(key2)) {
            return;
        }
		
		// CharLeader and CharMain hold up to 31 entries, and other folders up to 15. A save into a
		// full folder empties it, calls Resources.UnloadUnusedAssets and drops the new asset, so
		// the next save starts the folder afresh; for example, the 16th distinct save into a
		// normal folder leaves it empty. Passing ignore skips this limit.
		bool isClear = false;

		if (key1.Equals("CharLeader") || key1.Equals("CharMain"))
		{
			if (spineCache[key1].Count > 30)
			{
				isClear = true;
			}
		}
		else
		{
			if (spineCache[key1].Count >= 15)
			{
				isClear = true;
			}
		}

		if (ignore) {
			isClear = false;
		}

		if (isClear)
		{
			spineCache[key1].Clear();
			Resources.UnloadUnusedAssets();
		}
		else
		{
			spineCache[key1].Add(key2, tex);
		}
    }


	public static void requestObjectDialoge(string mainPath, string imgName, System.Action<object, object, object> callback, object identifier, bool ignore = false) {
		// Both names derive from imgName; for example, Hero gives Hero_SkeletonData and
		// Hero_Material. Each is checked in memory, then in Resources at mainPath/name.
		var spineName = imgName + "_SkeletonData";
		var materialName = imgName + "_Material";

		object spineObj = loadSpineFromMemory(mainPath, spineName);
		object materialObj = loadSpineFromMemory(mainPath, materialName);
		if (spineObj == null) spineObj = Resources.Load<SkeletonDataAsset>(mainPath + "/" + spineName);
		if (materialObj == null) materialObj = Resources.Load<Material>(mainPath + "/" + materialName);

		// Both assets must be found to answer at once. Otherwise both are reloaded from the
		// bundle, even the one already found.
		if (spineObj != null && materialObj != null) {
			callback.Invoke(spineObj, materialObj, identifier);
			return;
		}
		mb.StartCoroutine(requestOnSpineCoroutine(mainPath, spineName, materialName, callback, identifier, ignore));
	}
	
	static IEnumerator requestOnSpineCoroutine (string key1, string spineName, string materialName, System.Action<object, object, object> callback, object identifier, bool ignore = false) {
		Stopwatch stopWatch = new Stopwatch();
		stopWatch.Start();

		//이미지 불러오기가 완료되기 전까지 대기한다.
		while(!Caching.ready)
		{
			yield return null;
		}
		
		//이미 진행중인 코루틴이 있으면 진행중인 코루틴이 끝날때까지 기다린다.
		while(isOnSpineCoroutine)
		{
			yield return null;
		}

		isOnSpineCoroutine = true;
		
		if (cacheAssetBundle.ContainsKey(key1.ToLower()))
		{
			AssetBundle ab = cacheAssetBundle[key1.ToLower()];
			AssetBundleRequest abRequest = ab.LoadAssetAsync<SkeletonDataAsset>(spineName);
			
			yield return abRequest;					
			
			SkeletonDataAsset spineObj = abRequest.asset as SkeletonDataAsset;			
			
			if (spineObj != null) {
				saveSpineToMemory(key1, spineName, spineObj, ignore);
			}

			AssetBundleRequest abRequestMat = ab.LoadAssetAsync<Material>(materialName);

			yield return abRequestMat;					

			Material materialObj = abRequestMat.asset as Material;		
			
			if (materialObj != null)
			{
				saveSpineToMemory(key1, materialName, materialObj, ignore);
			}
			
			// The callback fires if either asset loaded, so one of its two arguments can be null.
			// If neither loaded, it is not called and a log line is written instead.
			if (spineObj != null || materialObj != null)
			{
				isOnSpineCoroutine = false;
				callback.Invoke(spineObj, materialObj, identifier);
				yield break;
			}
		}

		isOnSpineCoroutine = false;

		Log.i("[TextureLoader spine and material request fail]");
		
		reqCount --;
	}

	public static void requestDSpineObject (string mainPath, string spineName, System.Action<SkeletonDataAsset, object> callback, object identifier) {
		// Resources is tried at mainPath/spineName_SkeletonData, while the bundle asset name
		// carries the .asset suffix. The memory lookup uses spineName itself as its key.
		string key1 = mainPath + "/";
		string key2 = spineName + "_SkeletonData.asset";
		
		object spineObj = loadSpineFromMemory(mainPath, spineName);
        if (spineObj != null)
        {
            callback.Invoke(spineObj as SkeletonDataAsset, identifier);
            return;
        }
		
		if (spineObj == null)
		{
			spineObj = Resources.Load<SkeletonDataAsset>(key1 + spineName + "_SkeletonData");
			if (spineObj == null)
				mb.StartCoroutine(requestOnCoroutineSpine(mainPath, key2, callback, identifier));
		}
		
		if (spineObj != null)
		{
			callback.Invoke(spineObj as SkeletonDataAsset, identifier);
		}
	}
	
	static IEnumerator requestOnCoroutineSpine (string key1, string key2, System.Action<SkeletonDataAsset, object> callback, object identifier) {
		Log.i("TextureLoader::requestOnCoroutitneSpine Start:: key1 - " + key1 + "/ key1 - " + key2);
		Stopwatch stopWatch = new Stopwatch();
		stopWatch.Start();
		
		//이미지 불러오기가 완료되기 전까지 대기한다.
		while(!Caching.ready)
		{
			yield return null;
		}
		
		//이미 진행중인 코루틴이 있으면 진행중인 코루틴이 끝날때까지 기다린다.
		while(isOnCoroutineSpine)
		{
			yield return null;
		}

		isOnCoroutineSpine = true;
		// Raised only after the flag is taken and lowered on both exits, so it is 1 while a
		// skeleton bundle load is running and 0 otherwise.
		reqSpineCount ++;
		
		
		if (cacheAssetBundle.ContainsKey(key1.ToLower())) {
			
			AssetBundle ab = cacheAssetBundle[key1.ToLower()];
			
			AssetBundleRequest abRequest = ab.LoadAssetAsync<SkeletonDataAsset>(key2);
			
			yield return abRequest;					
			
			SkeletonDataAsset skelAnim = abRequest.asset as SkeletonDataAsset;		
			
			if (skelAnim != null) {
				// Saved with ignore left false, so this save can trigger the folder limit in
				// saveSpineToMemory. key1 here is mainPath without the trailing slash.
				saveSpineToMemory(key1, key2, skelAnim);
				
				isOnCoroutineSpine = false;
				reqSpineCount --;
				callback.Invoke(skelAnim, identifier);
				yield break;
			} 
			
		} 
		
		isOnCoroutineSpine = false;
		reqSpineCount --;
		reqCount --;
	}
	
	
	public static void requestGachaSpineObject (string mainPath, string spineName, System.Action<SkeletonDataAsset, object> callback, object identifier) {
		string key1 = mainPath + "/";
		string key2 = spineName + "_SkeletonData.asset";
		
		object spineObj = loadSpineFromMemory(mainPath, spineName);
        if (spineObj != null)
        {
            callback.Invoke(spineObj as SkeletonDataAsset, identifier);
            return;
        }
		
		if (spineObj == null)
		{
			spineObj = Resources.Load<SkeletonDataAsset>(key1 + spineName + "_SkeletonData");
			if (spineObj == null)
				mb.StartCoroutine(requestOnCoroutineGacha(mainPath, key2, callback, identifier));
		}
		
		if (spineObj != null)
		{
			callback.Invoke(spineObj as SkeletonDataAsset, identifier);
		}
	}
	
	/// <summary>
	/// Works like requestOnCoroutineSpine and shares its busy flag, so skeleton and gacha loads
	/// wait on each other. The loaded skeleton is not stored in the Spine cache.
	/// </summary>
	static IEnumerator requestOnCoroutineGacha (string key1, string key2, System.Action<SkeletonDataAsset, object> callback, object identifier) {
		Log.i("TextureLoader::requestOnCoroutitneSpine Start:: key1 - " + key1 + "/ key1 - " + key2);
		Stopwatch stopWatch = new Stopwatch();
		stopWatch.Start();
		
		//이미지 불러오기가 완료되기 전까지 대기한다.
		while(!Caching.ready)
		{
			yield return null;
		}
		
		//이미 진행중인 코루틴이 있으면 진행중인 코루틴이 끝날때까지 기다린다.
		while(isOnCoroutineSpine)
		{
			yield return null;
		}

		isOnCoroutineSpine = true;
		reqSpineCount ++;
		
		
		if (cacheAssetBundle.ContainsKey(key1.ToLower())) {
			
			AssetBundle ab = cacheAssetBundle[key1.ToLower()];
			
			AssetBundleRequest abRequest = ab.LoadAssetAsync<SkeletonDataAsset>(key2);
			
			yield return abRequest;					
			
			SkeletonDataAsset skelAnim = abRequest.asset as SkeletonDataAsset;		
			
			if (skelAnim != null) {
				isOnCoroutineSpine = false;
				reqSpineCount --;
				callback.Invoke(skelAnim, identifier);
				yield break;
			} 
			
		} 
		
		isOnCoroutineSpine = false;
		reqSpineCount --;
		reqCount --;
	}	

    /**
     * 캐쉬된 모든 이미지 로딩이 완료되면 callbakc을 호출한다.
     */
    public static void startLoading (float delay=0f)
	{
		GameView.addPageLoading(true);	//로딩시 로딩중 이미지표시 유지
		reqCount = 0;
		onLoadComplete = false;
		mb.StartCoroutine(loadAndRelease(delay));
	}
	
	public static void startLoadingTr ()
	{
		// Works like startLoading, but passes false to addPageLoading and has no extra delay.
		GameView.addPageLoading(false);
		reqCount = 0;
		onLoadComplete = false;
		mb.StartCoroutine(loadAndRelease());
	}

    /**
     * 최대 20초간 이미지 로딩이 끝날때까지 기다린다.
     */
    private static IEnumerator loadAndRelease (float delay=0f) 
	{
		// The first 0.8 s passes before reqCount and onLoadComplete are checked, which leaves time
		// for the page's requests to start.
		yield return new WaitForSeconds(0.8f);
		
		Stopwatch stopWatch = new Stopwatch();
		stopWatch.Start();
		
		// The wait ends when reqCount is at or below 0 and loadComplete has been called. It also
		// ends once the elapsed time's seconds component exceeds 20, that is, from 21 s on.
		while (reqCount > 0 || !onLoadComplete) {
			System.TimeSpan span = stopWatch.Elapsed;
			if (span.Seconds > 20) {
				break;
			}
			yield return null;
		}
		
		if (delay > 0f) {
			yield return new WaitForSeconds (delay);
		}
		
		// With no callback set, onLoadComplete and reqCount keep their values.
		if (callback != null)
        {
            callback.Invoke();
            onLoadComplete = true;
			reqCount = 0;
        }
	}

    public static void loadComplete () {
        onLoadComplete = true;
    }
}
