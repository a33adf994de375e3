/*
 * Static controller for UI views. It shows one page per group, keeps two popup layers, and holds
 * the single instances of overlays such as loading indicators and effects. Call init first,
 * because the register methods do nothing until then. Popups are stored in a type map (1 = base,
 * 10 = main), and each layer has a stack, a pool object and a cover object. loadPopup moves the
 * old top under the pool and the new popup under the cover. unloadPopup reverses this and calls
 * enableOpenPopup, which lets the next popup open and replays one request that was held back while
 * isOpenPopup was set. procBackBtn closes popups, base layer first, before it leaves a page or
 * asks to quit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameView
{
	/// <summary>
	/// A hook for attendance screens to register an action; it is null until something assigns it.
	/// </summary>
	public	static		Action						callbackAttendanceSe	= null;
	public	static		LoadingPage					loadingPageObj			= null;
	public	static		Loading						loadingObj				= null;
	public	static		Volatile					loadingVola				= null;
	public	static		ItemGetEffect				itemEffect				= null;
    private static      TutorialScript              tutoScript              = null;
    private static      LevelupEffect               levelEffectMain         = null;
    /// <summary>
    /// Raised by removePageLoading after the page loading overlay is hidden.
    /// </summary>
    public static event Action                      loadingCallBack;


	/// <summary>
	/// Key of the last page shown by loadPage; procBackBtn reads it to decide whether going back
	/// returns to the main page.
	/// </summary>
	private static		string						curPageKey				= null;
	public static		bool						isOpenLogBattle			= false;
	public static		bool						isOpenMainBattleState	= false;
	public static		bool						isReloadFirstTitle		= false;
	/// <summary>
	/// Until init sets this, registerPage and the popup register methods return early without
	/// recording anything.
	/// </summary>
	private static		bool						isInit					= false;
    public static       Dictionary<string, ViewData> pageMap                = null;
	/// <summary>
	/// Maps a group number to the page now shown in that group, so each group shows at most one
	/// page.
	/// </summary>
	public static		Dictionary<int, ViewData>	pageGroupMap			= null;

	public static		Dictionary<string, ViewData>basePopupMap			= null;
	public static		GameObject					popupBasePool			= null;
	public static		GameObject					popupBaseCover			= null;
	/// <summary>
	/// True while a popup load is in progress; loadPopup then queues requests instead of showing
	/// them.
	/// </summary>
	private static		bool						isOpenPopup				= false;
	/// <summary>
	/// A stack, so queued requests come back newest first.
	/// </summary>
	private static		Stack<PopupParam>			popupStackDelay			= new Stack<PopupParam>();
	public static		Stack<ViewData>				baseStack				= new Stack<ViewData>();
	/// <summary>
	/// Popup key to layer: 1 for the base layer, 10 for the main layer.
	/// </summary>
	public static		Dictionary<string, int>		popupTypeMap			= null;

	public static		Dictionary<string, ViewData>mainPopupMap			= null;
	public static		GameObject					popupMainPool			= null;
	public static		GameObject					popupMainCover			= null;
	public static		RawImage					popupMainCoverImage		= null;
	public static		Stack<ViewData>				mainStack				= new Stack<ViewData>();
	public static       Action                      popupLoadLastCallback   = null;
	public 	static		RetryAlet					retryPopup				= null;
	
	public static void init()
	{
		pageMap					= new Dictionary<string, ViewData>();//페이지맵 생생
		pageGroupMap			= new Dictionary<int, ViewData>();
		basePopupMap			= new Dictionary<string, ViewData>();
		mainPopupMap			= new Dictionary<string, ViewData>();
		popupTypeMap			= new Dictionary<string, int>();
		// The stacks are not cleared here, so popups already open stay tracked after a re-init.
		popupStackDelay.Clear();
		isInit = true;
	}

	public static void clickBackBtn()
	{
		string sceName = SceneControl.getCurSceneName();
		switch (sceName)
		{
			case "scMain":	procBackBtn(1); break;
			case "scTitle":	procBackBtn();	break;
		}
	}

	/// <summary>
	/// Back order: top base popup, then top main popup, then (with mainChk 1) return to the main
	/// page from any page other than create or main, and last a quit confirmation.
	/// </summary>
	private static void procBackBtn(int mainChk = 0)
	{
		int popupColBase = 0;
		int popupColMain = 0;

		if (ReferenceEquals(baseStack, null))	popupColBase	= 0;
		else									popupColBase	= baseStack.Count;

		if (popupColBase > 0)
		{
			unloadPopup(1);
			return;		
		}

		if (ReferenceEquals(mainStack, null))	popupColMain	= 0;
		else									popupColMain	= mainStack.Count;

		if (popupColMain > 0)
		{
			unloadPopup(0);
			return;
		}

		if (mainChk == 1)
		{
			if (!curPageKey.Equals("create") && !curPageKey.Equals("main"))
			{
				GameView.loadPage("main");
				return;
			}
		}

		loadPopupSimple("Decision", new object[]{ "ゲーム終了のお知らせ", "三極姫ディフェンスを終了しますか？", (Action)gameExit});
		return;
	}

	private static void gameExit()
	{
		Application.Quit();
	}

    /// <summary>
    /// The object is always deactivated, even when registration is skipped because init has not
    /// run.
    /// </summary>
    public static void registerPage(GameObject go, string key, int group)
    {
        go.SetActive(false);

        if (!isInit)
            return;

        // Registering a key again only swaps the GameObject; the group from the first registration
        // is kept.
        if (pageMap.ContainsKey(key))//pageMap에 키가 있을 경우 값대입 없을 경우 key가 string값으로 값 등록
        {
            pageMap[key].go = go;
            return;
        }
        pageMap.Add(key, new ViewData(go, key, group));
    }

	public static ViewData registerBasePopup(GameObject go, string key)
    {
        if (!isInit)
            return null;

		// The keys #pool and #cover do not register a popup; they set the layer's pool and cover
		// containers.
		if 		(key.Equals("#pool"))	popupBasePool	= go;
		else if (key.Equals("#cover")) 	popupBaseCover	= go;
		else
		{
			go.SetActive(false);

			ViewData pt = null;
			if (basePopupMap.ContainsKey(key))	{ pt = basePopupMap[key]; pt.go = go; }
			else								{ pt = new ViewData(go, key, 0); basePopupMap.Add(key, pt); }

			// Assigned with the indexer, so a key registered here always becomes a base popup,
			// even if the main layer registered it first.
			popupTypeMap[key] = 1;

			return pt;
		}

		return null;
    }

	public static void ClearMainPopup()
	{
		mainPopupMap.Clear();

		popupMainPool		= null;
		popupMainCover		= null;
		popupMainCoverImage = null;
	}

	/// <summary>
	/// Unlike registerBasePopup, this still deactivates the object when init has not run.
	/// </summary>
	public static ViewData registerMainPopup(GameObject go, string key)
	{
		if (!isInit)
		{
			go.SetActive(false);
			return null;
		}

		if 		(key.Equals("#pool"))	popupMainPool	= go;
		else if (key.Equals("#cover")) 
		{
			popupMainCover	 = go;
			popupMainCoverImage	= go.gameObject.GetComponent<RawImage>();
		}
		else
		{
			go.SetActive(false);

			ViewData pt = null;
			if (mainPopupMap.ContainsKey(key))	{ pt = mainPopupMap[key]; pt.go = go; }
			else								{ pt = new ViewData(go, key, 0); mainPopupMap.Add(key, pt); }
			
			// Only added when missing, so a key already registered as a base popup stays in the
			// base layer.
			if (!popupTypeMap.ContainsKey(key))
				popupTypeMap.Add(key, 10);

			return pt;
		}

		return null;
	}

	public static void onClosePopupMain()
	{
		if (popupMainCover != null && popupMainCover.activeSelf) popupMainCover.SetActive(false);
	}
    public static void start()
    {
        if (popupBaseCover != null)
            popupBaseCover.SetActive(false);
    }
	/// <summary>
	/// Throws KeyNotFoundException for an unregistered key. Whatever page is shown in the same
	/// group is unloaded first; for example, loading B in group 2 while A is shown hides A and then
	/// records B for group 2.
	/// </summary>
	public static void loadPage(string key, bool loading = true)
	{
		ViewData pt = pageMap[key];

		if 	(pageGroupMap.ContainsKey(pt.group))		unloadPage(pageGroupMap[pt.group].key);
		if	(loading)	TextureLoader.startLoading(0F);

		pt.go.SetActive(true);
		pageGroupMap[pt.group] = pt;

		switch (key)
		{
			case "card_deploy":GoogleAnalyticsV4.getInstance().LogScreen("페이지-편성");	break;
			case "search":	GoogleAnalyticsV4.getInstance().LogScreen("페이지-탐색");	break;
			case "tower":	GoogleAnalyticsV4.getInstance().LogScreen("페이지-시련의탑");break;
			case "relation":GoogleAnalyticsV4.getInstance().LogScreen("페이지-인연");	break;
			case "gacha":	GoogleAnalyticsV4.getInstance().LogScreen("페이지-뽑기");	break;
			case "guild":	GoogleAnalyticsV4.getInstance().LogScreen("페이지-길드");	break;
			case "battle":	GoogleAnalyticsV4.getInstance().LogScreen("페이지-PVP");	break;
		}

		curPageKey = key;
		Log.i("[Page load] " + key);
	}

	public static void unloadPage(string key)
	{
		ViewData pt = pageMap[key];

		pt.go.SetActive(false);
		pageGroupMap.Remove(pt.group);
		
		Log.i("[Page unload] " + key);
	}

	public static void loadPopupSimple(string key, params object[] data)
	{ 
		loadPopup(key, data);
	}

	public static void loadBasePopupSimple(string title, string detail, Action callback = null)
	{ 
		loadPopupSimple("Base", new object[] { title, detail, callback });
	}

	public static void loadNotice(string detail)
	{
		// Turns literal backslash-n sequences in the text into real line breaks before showing it.
		loadPopupSimple("Base", new object[]{ L.get("ID_COMMON_CONST_MSG_POST_NORMAL_EXIST"), detail.Replace("\\n", "\n"), null});
	}

	public static int getPopupCount()
	{
		int res = 0;

		if 	(ReferenceEquals(baseStack, null))	res = res;
		else									res += baseStack.Count;

		if 	(ReferenceEquals(mainStack, null))	res = res;
		else									res += mainStack.Count;

		return res;
	}

	public static void showPopupMainCover()
	{
		// Darkens the main cover to 70% black. loadPopup makes it fully transparent when the first
		// main popup opens, so this is the step that makes it visible.
		popupMainCoverImage.color = new Color(0.0F, 0.0F, 0.0F, 0.7F);
	}

	/// <summary>
	/// Clears the busy flag and replays at most one queued request; that loadPopup call sets the
	/// flag again, so any others wait for the next call.
	/// </summary>
	public static void enableOpenPopup()
	{
		isOpenPopup = false;

		if (popupStackDelay.Count > 0)
		{
			PopupParam pTemp = popupStackDelay.Pop();
			loadPopup(pTemp.key, pTemp.data);
		}
	}

	public static void disableOpenPopup()	{ isOpenPopup = true; }
	/// <summary>
	/// Keys missing from popupTypeMap are ignored without a message.
	/// </summary>
	public static void loadPopup(string key, object[] data = null)
	{
		if (!popupTypeMap.ContainsKey(key))
			return;

		if (isOpenPopup)
		{
			// At most three requests are held. With counts 0, 1 and 2 the request is pushed, and
			// at count 3 it is dropped.
			if (popupStackDelay.Count > 2)
				return;

			PopupParam pTemp = new PopupParam(key, data);
			popupStackDelay.Push(pTemp);
			return;
		}

		// Set before the layer is chosen; it stays set until enableOpenPopup runs.
		disableOpenPopup();

		int type = popupTypeMap[key];
		Stack<ViewData> curStack = null;
		GameObject		poolObj	 = null;
		GameObject		covrObj	 = null;
		Dictionary<string, ViewData> viewMap = null;

		if (type == 10)
        {
            curStack   = mainStack;
            poolObj    = popupMainPool;
            covrObj    = popupMainCover;
            viewMap    = mainPopupMap;
        }
		else if (type == 1)
        {
            curStack   = baseStack;
            poolObj    = popupBasePool;
            covrObj    = popupBaseCover;
            viewMap    = basePopupMap;
        }

        if (ReferenceEquals(curStack, null))
        {
            Log.i("[Popup load] paramStack null " + key);
            return;
        }

        // Moving the current top popup under the pool object takes it off the cover, so only the
        // newest popup is under the cover.
        if (curStack.Count > 0)
        {
            ViewData popup = curStack.Peek();
            popup.go.transform.SetParent(poolObj.transform);
            popup.go.transform.SetAsFirstSibling();
        }

        ViewData pt = viewMap[key];
        pt.data = data;
        pt.go.transform.SetParent(covrObj.transform);
        pt.go.transform.SetAsFirstSibling();
        
        // Main popups start the texture loader and call onPopupLoadStart; base popups only call
        // onPopupLoadOnly.
        if (type == 10)
        {
            TextureLoader.startLoadingTr();
            
            if (curStack.Count <= 0)
                popupMainCoverImage.color = new Color(0.0F, 0.0F, 0.0F, 0.0F);
            
            pt.go.SetActive(true);
            covrObj.SetActive(true);
            curStack.Push(pt);
            pt.go.GetComponent<Popup>().onPopupLoadStart();
        }
        else if (type == 1)
        {
            pt.go.SetActive(true);
            covrObj.SetActive(true);
            curStack.Push(pt);
            pt.go.GetComponent<Popup>().onPopupLoadOnly();
        }
        
		return;
	}

	/// <summary>
	/// The count is read before the loop because each unloadPopup call removes one entry from
	/// baseStack.
	/// </summary>
	public static void unloadAllBaseChkPopup()
	{
		if (baseStack.Count > 0)
		{
			int count = baseStack.Count;
			for (int i = 0; i < count; i++)
			{
				unloadPopup(1);
			}
		}
	}

	/// <summary>
	/// Any type other than 1 acts on the main layer.
	/// </summary>
	public static void unloadPopup(int type)
    {
        Stack<ViewData> curStack = null;
        GameObject poolObj = null;
        GameObject covrObj = null;
        Dictionary<string, ViewData> viewMap = null;

        if (type == 1)
        {
            curStack = baseStack;
            poolObj = popupBasePool;
            covrObj = popupBaseCover;
            viewMap = basePopupMap;
        }
        else
        {
            curStack = mainStack;
            poolObj = popupMainPool;
            covrObj = popupMainCover;
            viewMap = mainPopupMap;
        }


        if (curStack.Count == 0)
            return;

        ViewData pt = curStack.Pop();
        pt.go.SetActive(false);

        // Hides the cover once the layer is empty; otherwise the popup now on top goes back under
        // the cover.
        if (curStack.Count == 0)
        {
            covrObj.SetActive(false);
        }
        else
        {
            ViewData pt2 = curStack.Peek();
            pt2.go.transform.SetParent(covrObj.transform);
        }

        // Called even when nothing was popped earlier, so closing a popup always lets the next
        // queued popup open.
        enableOpenPopup();
		
        return;
    }

    /// <summary>
    /// The first registered instance is kept and later ones are ignored; it starts hidden.
    /// </summary>
    public static void registerLoading(Loading loadObj)
    {
        if (loadingObj != null)
            return;

        loadingObj = loadObj;
        loadingObj.removeLoading();
    }

    public static void addLoading()
    {
        if (loadingObj == null)
            return;
        loadingObj.addLoading();
    }

    public static void removeLoading()
    {
        if (loadingObj == null)
            return;
        loadingObj.removeLoading();
    }

	public static void registerVolatile(Volatile loadVolatile)
	{
		if (loadingVola != null)
			return;
		
		loadingVola = loadVolatile;
		loadingVola.remove();
	}

	public static void showVolatile(string msg)
	{
		if (loadingVola == null)
			return;
		
		loadingVola.addAndShow(msg);
	}

	public static void registerItemEffect(ItemGetEffect itemEffectTmp)
	{
		if (itemEffect != null)
			return;
		
		itemEffect = itemEffectTmp;
		itemEffect.remove();
	}

	public static void showItemEffect(RewardItem item)
	{
		if (itemEffect == null)
			return;
		
		itemEffect.addAndShow(item);
	}

	public static void showItemEffectList(List<RewardItem> itemList)
    {
        if (itemEffect == null)
            return;

        itemEffect.addListAndShow(itemList);
    }
	/// <summary>
	/// Unlike the loading, volatile, item-effect and retry registrations, this one replaces any
	/// earlier script when given a non-null one.
	/// </summary>
	public static void registerTutorialScript(TutorialScript objScript)
	{
		if (objScript == null)
			return;
		
		tutoScript = objScript;
		tutoScript.Clear();
	}

	public static void sciptTuto(Quest2 quest, bool openType)
	{
		if (tutoScript == null)
			return;

		tutoScript.Build(quest, openType);
	}

	public static void sciptTutoNext(Quest2 quest)
	{
		if (tutoScript == null)
			return;

		tutoScript.setNextScript(quest);
	}

	/// <summary>
	/// Replaces any earlier effect when given a non-null one, and clears it.
	/// </summary>
	public static void registerLevelupEffect(LevelupEffect objLevelEffect)
	{
		if (objLevelEffect == null)
			return;
		
		levelEffectMain = objLevelEffect;
		levelEffectMain.Clear();
	}

	public static void runLevelupEffect(Action callback)
	{
		if (levelEffectMain == null)
			return;
		
		levelEffectMain.onLevelUpEffect(callback);
		
	}

    public static void registerPageLoading(LoadingPage loadObj)
    {
        if (loadingPageObj != null)
            return;

        loadingPageObj = loadObj;
        loadingPageObj.removeLoading();
    }

    public static void addPageLoading(bool chkCover = true)
    {
        if (loadingPageObj == null)
            return;
        loadingPageObj.addLoading(chkCover);
    }

    public static void removePageLoading()
    {
        if (loadingPageObj == null)
            return;
        loadingPageObj.removeLoading();
        if (loadingCallBack != null)
            loadingCallBack();
    }

	public static void loadBasePopupDev()
	{
		loadPopupSimple("Base", new object[]{L.get("ID_COMMON_CONST_MSG_POPUP_TITLE_IN_DEV"), L.get("ID_COMMON_CONST_MSG_POPUP_DESC_IN_DEV"), null});
	}

	/// <summary>
	/// Returns an empty string for a null or empty id and for an id missing from
	/// ConstMsg.localeDict.
	/// </summary>
	public static string getLocaleString(string id)
	{
		if (id == null || id.Length <= 0)
			return string.Empty;
		
		if (ConstMsg.localeDict.ContainsKey(id))
			return ConstMsg.localeDict[id];
		
		return string.Empty;
	}

	public static void gotoShop()
	{
		loadPopupSimple("pay", new object[]{3});
	}

	public static void registerRetryPopup(RetryAlet alertObj)
	{
		if (retryPopup != null)
			return;
		
		retryPopup = alertObj;
		retryPopup.closePopup();
	}
	
	public static void showRetryPopup(Response res)
	{
		if (retryPopup == null)
			return;

		// The response is set before onBuild so that the popup can use it while building.
		retryPopup.setResponse(res);

		retryPopup.gameObject.SetActive(true);
		retryPopup.onBuild();
	}

	/// <summary>
	/// Entry for a page or a popup: its object, key and group (popups use group 0), plus the
	/// arguments from the last loadPopup call.
	/// </summary>
	public class		ViewData
	{
		public GameObject	go;//오브젝트
		public string		key;//페이지key
		public int			group;//그룹번호
		public object[]		data;

		public ViewData(GameObject go, string key, int group)
		{
			this.go		= go;
			this.key	= key;
			this.group	= group;
		}
	}
}
