/*
 * Shows a popup that lists owned cards of one grade for a mix slot and reports the one the player
 * picks. OnEnable reads the grade, the selection count, a check map, the slot index and a
 * callback, then calls Build. Build asks CardData for matching cards and sorts them. It then fills
 * pooled slot objects that are reused across openings, and sizes the scroll content to fit. When a
 * slot reports a pick, onSelectCard passes the slot index and the card to the callback and closes
 * the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MixSelectPopup : MonoBehaviour {

	public Text textTitle;
	public Text textSubDesc;
	public RectTransform trContent;
	public Transform scrollTr;
	public ScrollRect scrollRectT;

	private GameObject		objSlot;
	private Popup 			basePopup;
	private System.Action	callback;
	private int 			selectGrade;
	private int 			selectCount;
	private int				selectIdx;
	private Card			ownCard;

	private System.Action<int, Card>				selectCallback;
	private Dictionary<int, bool>                   chkMap;
	/// <summary>
	/// Pool of slot objects keyed by 1-based list position. Entries are reused and never removed,
	/// so the pool grows to the longest list shown.
	/// </summary>
	private Dictionary<int, GameObject>				curCardListDic = new Dictionary<int, GameObject>();

	private int slotCount = 0;

	void Awake()
	{
		basePopup               = GetComponent<Popup>();
		objSlot                 = PrefabLoader.load("mix_select");
	}
	void Start()
	{
	}

	void OnEnable()
	{
		// Data order: grade (int), number to select (int), check map, target slot index (int),
		// then a callback taking that index and the chosen card.
		object[] param 		= basePopup.getData().data;
		selectGrade			= (int)param[0];
		selectCount			= (int)param[1];
		chkMap				= param[2] as Dictionary<int, bool>;
		selectIdx			= (int)param[3];
		selectCallback      = param[4] as System.Action<int, Card>;

		Build();

		TextureLoader.loadComplete();
	}

	void OnDisable()
	{
		// Dropping the callback here means slot clicks after closing do nothing until the next
		// OnEnable sets it again.
		selectCallback 		= null;
	}

	private void initCardSlot()
	{
		// Detaches every pooled slot from the scroll and clears it. Slots left over from a longer
		// earlier list then drop out of view.
		if (curCardListDic.Count > 0) {
			foreach (GameObject ga in curCardListDic.Values) {
				ga.transform.SetParent(null);
				MixArmySelect mixSelect = ga.GetComponent<MixArmySelect>();
				mixSelect.Clear();
			}
		}
	}

	public void Build()
	{
		string  gradeName = null;
		if(selectGrade == 1) {
			gradeName = "N";
		} else if(selectGrade == 2) {
			gradeName = "HN";
		} else if(selectGrade == 3) {
			gradeName = "R";
		} else if(selectGrade == 4) {
			gradeName = "SR";
		} else if(selectGrade == 5) {
			gradeName = "SSR";
		}
		// The KO locale puts the grade number into the title; other locales use the grade letters.
		// A grade outside 1 to 5 passes a null name.
		if (Setting.locale.Equals("KO")) {
			textTitle.text = L.get("ID_POPUP_MIX_MSG_SELECT_TITLE_NOTICE", selectGrade.ToString());
		} else {
			textTitle.text = L.get("ID_POPUP_MIX_MSG_SELECT_TITLE_NOTICE", gradeName);
		}
		textSubDesc.text = 	L.get("ID_POPUP_MIX_MSG_SELECT_SUB_TITLE_NOTICE", selectCount.ToString());

		List<Card>  list	= CardData.getCardListByGradeChkMap(selectGrade, chkMap);
		initCardSlot();

		// An empty list returns here, after the old slots are detached, so the content height is
		// not recomputed.
		if(list.Count <= 0) {
			return;
		}

		list.Sort(compareNeed);
		int count = 1;

		slotCount = 0;
		foreach(Card card in list) {
			GameObject      slotObj  = null;
			MixArmySelect  popup     = null;
			if (curCardListDic.ContainsKey(count)) {
				slotObj = curCardListDic[count];
				popup = slotObj.GetComponent<MixArmySelect>();
			} else {
				slotObj = Instantiate(objSlot);
				curCardListDic.Add(count, slotObj);
				popup = slotObj.GetComponent<MixArmySelect>();
				popup.Init();
			}
			popup.Clear();
			popup.Build(card, selectCount);
			popup.setCallback(onSelectCard);

			slotObj.transform.SetParent(scrollTr);
			++count;
			++slotCount;
		}

		float contentHeight = 0;
		if (slotCount == 0) {
			contentHeight = 0;
		} else if (slotCount == 1) {
			contentHeight = 195;
		} else {
			// Slots are laid out five to a row, each row 400 high, and a single slot gets 195. For
			// example, 7 slots give (6 / 5 + 1) * 400 = 800, using integer division.
			contentHeight = ((slotCount - 1) / 5 + 1) * 400;
		}
		scrollRectT.verticalNormalizedPosition = 1f;
		trContent.sizeDelta = new Vector2(trContent.sizeDelta.x, contentHeight);
	}

	public void onClose()
	{
		SoundManager.playSound(SoundManager.Ch.UI, "click_back");

		basePopup.closePopup();
	}

	private int compareNeed(Card one, Card two)
	{
		// Sorts by reinforcement from highest to lowest, with ties broken by exp from highest to
		// lowest. A card with reinforce 3 comes before one with reinforce 1. Two cards at
		// reinforce 2 are ordered exp 500 before exp 100.
		int	rt  = one.reinforce.CompareTo(two.reinforce) * -1;
		if(rt == 0) {
			return rt 	= one.exp.CompareTo(two.exp) * -1;
		}
		return rt;
	}

	private void onSelectCard(Card selectCard)
	{
		if(selectCallback != null) {
			selectCallback(selectIdx, selectCard);
			basePopup.closePopup();
		}
	}
}
