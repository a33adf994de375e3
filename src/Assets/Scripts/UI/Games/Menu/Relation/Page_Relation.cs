/*
 * Runs a character relationship screen that shows one card at a time from a list, with its
 * neighbours as side previews, its relation level digits, an experience gauge, current and next
 * effect texts, the gifts needed for the next level and any active buff timer. OnEnable looks up
 * components, blanks the view, subscribes Build, BuildBuf and BuildResource to data events, loads
 * list mode 1 and builds; OnDisable removes the same three handlers. Buttons and horizontal drags
 * in Update move curCardIdx and rebuild, and short taps play a dialog line. While a gift request
 * and its effect are running, chkComplete stops BuildChar from redrawing the level digits and
 * gauge until endGiftEffect redraws them from the updated card.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class Page_Relation : MonoBehaviour
{
	public GameObject objSilver;
	/// <summary>
	/// Looked up from objSilver in OnStart the first time the page is enabled.
	/// </summary>
	SilverPanel silverPanel;
	public CashPanel cashPanel;

	public SkeletonGraphic charView;
	public RawImage imgNum1;
	public RawImage imgNum2;
	public RawImage imgNum;
	public Text textEffect1;
	public Text textEffect2;
	public Text textNextEffect1;
	public Text textNextEffect2;
	public Button btnFav;
	public Button btnNoFav;
	public Button btnView;
	public Text textViewMode;
	public Text textCount;
	public GameObject objInspire;
	public Text textInspireName;
	public Text textInspireRemain;


	public Button btnLeft;
	public Button btnRight;
	public Text textName;
	public Text textDialog;
	/// <summary>
	/// OnDisable drops its callback and sets the count to -1; DialogInspire and onDialogUpdate set
	/// it to 10.
	/// </summary>
	public RemainTimer dialogTimer = new RemainTimer ();

	public GameObject objLeftChar;
	public RawImage imgLeftChar;
	public Image imgLeftCharBg;

	public GameObject objRightChar;
	public RawImage imgRightChar;
	public Image imgRightCharBg;

	public GameObject[] objSlots;
	/// <summary>
	/// Built once with four entries from objSlots, so objSlots must hold at most four objects, and
	/// BuildGiftSlots fills slots by position in the required gift list, so that list must hold at
	/// most four gifts.
	/// </summary>
	GiftSlot[] slots;
	public Button btnGift;
	/// <summary>
	/// Recomputed on every BuildGiftSlots call: true only when every required gift is owned in the
	/// needed amount.
	/// </summary>
	bool isComplete = true;

	int curCardIdx;
	/// <summary>
	/// Entries may hold older card data; getCurCard and BuildChar look the card up again with
	/// CardData.get by card_id before reading relation fields.
	/// </summary>
	List<Card> viewCardList;

	public GameObject arrowClose;
	public GameObject arrowGift;

	public GameObject objGiftEffect;
	public Image imgComplete;
	public GameObject objSmile;

	public RawImage imgGauge;
	public RawImage imgGiftMain;
	public Image imgLock;
	public Image imgSendCom;
	public Text textGiftName;

	public GameObject objEffectLoop;

	public GameObject objHeart;
	public GameObject objHeartSe;

	/// <summary>
	/// Set by doGift and cleared at the end of endGiftEffect; while true, BuildChar leaves the
	/// level digits and gauge as they are.
	/// </summary>
	bool chkComplete;

	/// <summary>
	/// Identity of the last played dialog line (card, type, index), used by onNewDialogeMsg so a
	/// tap does not repeat the same line.
	/// </summary>
	int prevScriptId = 0;
	int prevScriptType = 0;
	int prevScriptIdx = 0;

	/// <summary>
	/// List mode, 1 or 2, passed to CardData.getRelationCard; onToggle switches between the two.
	/// </summary>
	int curMode;

	public void setCardList (int type)
	{
		this.curMode = type;
		// Any mode change starts again at the first card of the new list.
		this.curCardIdx = 0;
		this.viewCardList = CardData.getRelationCard (type);
	}

	void OnStart ()
	{
		// The null checks make repeated enables reuse the components found the first time.
		if (this.silverPanel == null) {
			this.silverPanel = this.objSilver.GetComponent<SilverPanel> ();
		}

		if (this.slots == null) {
			this.slots = new GiftSlot[4];
			int size = this.objSlots.Length;
			for (int i = 0; i < size; i++) {
				this.slots [i] = this.objSlots[i].GetComponent<GiftSlot> ();
			}
		}
	}

	void OnClear ()
	{
		// Needs slots filled by OnStart first, which is why OnEnable calls OnStart before OnClear.
		foreach (GiftSlot slot in this.slots) {
			slot.Clear ();
		}

		this.objLeftChar.SetActive (false);
		this.objRightChar.SetActive (false);

		this.objInspire.SetActive (false);

		this.imgNum1.enabled = false;
		this.imgNum2.enabled = false;
		this.imgNum.enabled = false;

		this.btnView.gameObject.SetActive (false);
		this.textViewMode.text = string.Empty;
		this.textCount.text = string.Empty;
		this.textDialog.text = string.Empty;
		this.charView.gameObject.SetActive(false);

		this.objGiftEffect.SetActive (false);

		this.imgComplete.enabled = false;
		this.imgGiftMain.enabled = false;
		this.imgLock.enabled = false;
		this.imgSendCom.enabled = false;

		this.textGiftName.text = string.Empty;

		this.objEffectLoop.SetActive (false);
		this.objHeart.SetActive (false);
		this.objHeartSe.SetActive (false);
	}

	void OnEnd ()
	{
	}

	/// <summary>
	/// Each enable starts from a blank view in mode 1 at the first card; isPlaySmile is reset so
	/// smileStop does not wait on a flag left from before.
	/// </summary>
	void OnEnable ()
	{
		this.OnStart ();
		this.OnClear ();
		this.isPlaySmile = false;

		// Data changes call Build, buff changes call BuildBuf and resource changes call
		// BuildResource while the page is active.
		CardData.updater += Build;
		PlayerData.onCardBufCallback += BuildBuf;
		PlayerData.onCallBack += BuildResource;

		this.setCardList (1);

		Build ();
		this.chkComplete = false;
		TextureLoader.loadComplete ();
	}

	void OnDisable ()
	{
		// Removes exactly the handlers OnEnable added, so the static events do not keep calling a
		// disabled page.
		CardData.updater -= Build;
		PlayerData.onCardBufCallback -= BuildBuf;
		PlayerData.onCallBack -= BuildResource;

		this.dialogTimer.completeCall = null;
		this.dialogTimer.setCount (-1);

		OnEnd ();
	}

	public void BuildResource ()
	{
		Player player = PlayerData.get ();
		this.silverPanel.Build (player.silver, true);
		this.cashPanel.Build (player.cash, true);
	}

	/// <summary>
	/// Full redraw of every section for the current card; the arrows are hidden first so only the
	/// tutorial check below can show the gift arrow.
	/// </summary>
	public void Build ()
	{
		this.arrowClose.SetActive (false);
		this.arrowGift.SetActive (false);

		this.BuildResource ();
		this.BuildCharSlot ();
		this.BuildFavBtnSLot ();
		this.BuildChar ();

		this.BuildGiftSlots ();
		this.BuildSay ();
		this.BuildBuf ();

		// Shows the gift arrow only outside the tutorial when the main quest has cond
		// reach_card_relation and state 1.
		if (PlayerData.player.tutorial <= 0) {
			Quest2 quest = null;
			if (Quest2Data.mainQuestQcode > 0) {
				quest = Quest2Data.getQuest2 (Quest2Data.mainQuestQcode);
			}

			if (quest != null && quest.cond == "reach_card_relation" && quest.state == 1) {
				this.arrowClose.SetActive (false);
				this.arrowGift.SetActive (true);
			}
		}
	}

	/// <summary>
	/// Shows previews of the neighbouring cards: with three cards and index 0 only the right
	/// preview (index 1) appears; at index 2 only the left one (index 1) appears; an empty list
	/// hides both.
	/// </summary>
	void BuildCharSlot ()
	{
		int count = viewCardList.Count;
		if (count <= 0) {
			this.btnLeft.gameObject.SetActive (false);
			this.objLeftChar.SetActive (false);

			this.btnRight.gameObject.SetActive (false);
			this.objRightChar.SetActive (false); 
			return;
		}

		if (curCardIdx <= 0) {
			this.btnLeft.gameObject.SetActive (false);
			this.objLeftChar.SetActive (false);
		} else {
			int leftIdx = curCardIdx - 1;
			Card leftItem = viewCardList [leftIdx];

			this.btnLeft.gameObject.SetActive (true);
			this.objLeftChar.SetActive (true);
			// The counter is raised before each request and lowered by the load callback, as
			// procCharSpine and procImgMain do.
			TextureLoader.reqCount++;
			TextureLoader.request ("CardBase", leftItem.getImage (), ImageLoader.procImgMain, this.imgLeftChar, "png");
			// Grade is shifted down by one to index the grade backgrounds, so grade 1 uses
			// background 0.
			this.imgLeftCharBg.sprite = AtlasMgr.getSpriteGradeBg ("card_main", leftItem.getGrade () - 1);
			this.imgLeftCharBg.enabled = true;
		}

		if (curCardIdx >= count - 1) {
			this.btnRight.gameObject.SetActive (false);
			this.objRightChar.SetActive (false);
		} else {
			this.objRightChar.SetActive (true);
			this.btnRight.gameObject.SetActive (true);

			int rightIdx = curCardIdx + 1;
			Card rightItem = viewCardList [rightIdx];
			TextureLoader.reqCount++;
			TextureLoader.request ("CardBase", rightItem.getImage (), ImageLoader.procImgMain, this.imgRightChar, "png");
			this.imgRightCharBg.sprite = AtlasMgr.getSpriteGradeBg ("card_main", rightItem.getGrade () - 1);
			this.imgRightCharBg.enabled = true;
		}
	}

	void BuildFavBtnSLot ()
	{
		// The toggle is hidden only in mode 1 when list 2 is empty; in mode 2 it stays visible so
		// the player can switch back.
		if (curMode == 1 && CardData.getRelationCardCount (2) <= 0) {
			this.btnView.gameObject.SetActive (false);
		} else {
			this.btnView.gameObject.SetActive (true);
		}

		if (this.curMode == 1) {
			this.textViewMode.text = L.get ("ID_COMMON_CONST_MSG_RELATION_ALL_VIEW");
		} else {
			this.textViewMode.text = L.get ("ID_COMMON_CONST_MSG_RELATION_FAV_VIEW");
		}

		int count = viewCardList.Count;

		if (count > 0) {
			// Shows a 1-based position, e.g. index 0 of 5 cards gives "1/5".
			this.textCount.text = (curCardIdx + 1) + "/" + (count);
		} else {
			this.textCount.text = "0/0";
		}
	}

	void BuildChar ()
	{
		Card viewCard = null;
		int viewCount = viewCardList.Count;
		// An index past the end, including any index on an empty list, leaves no card and hides
		// the spine view.
		if (curCardIdx > viewCount - 1) {
			viewCard = null;
		} else {
			viewCard = viewCardList [curCardIdx];
		}

		if (viewCard == null) {
			this.charView.skeletonDataAsset = null;
			this.charView.gameObject.SetActive(false);
			return;
		}

		int targetCardId = viewCard.card_id;

		viewCard = CardData.get (targetCardId);

		this.charView.gameObject.GetComponent<RectTransform> ().localScale = new Vector3 (0.78f, 0.78f, 0.78f);

		this.charView.gameObject.SetActive(true);
		TextureLoader.reqCount++;
		// The spine model loads asynchronously; procCharSpine attaches it and plays the first
		// dialog line.
		TextureLoader.requestObjectDialoge ("CharMain", viewCard.model.image, procCharSpine, this.charView, false);

		if (viewCard.is_fav > 0) {
			this.btnFav.gameObject.SetActive (true);
			this.btnNoFav.gameObject.SetActive (false);
		} else {
			this.btnFav.gameObject.SetActive (false);
			this.btnNoFav.gameObject.SetActive (true);
		}

		int level = viewCard.relation_level;

		if (!this.chkComplete) {
			// Splits the level into digit images: level 13 gives 1 and 3 in imgNum1 and imgNum2,
			// level 7 shows only imgNum with 7.
			int numTen = level / 10;
			int numIdx = level % 10;

			if (level >= 10) {
				this.imgNum1.enabled = true; 
				this.imgNum2.enabled = true;
				this.imgNum.enabled = false;

				TextureLoader.reqCount += 2;
				TextureLoader.request ("LevelNum", System.Convert.ToString (numTen), ImageLoader.procImgMain, this.imgNum1, "png");
				TextureLoader.request ("LevelNum", System.Convert.ToString (numIdx), ImageLoader.procImgMain, this.imgNum2, "png");
			} else {
				this.imgNum1.enabled = false; 
				this.imgNum2.enabled = false;
				this.imgNum.enabled = true;

				TextureLoader.reqCount++;
				TextureLoader.request ("LevelNum", System.Convert.ToString (numIdx), ImageLoader.procImgMain, this.imgNum, "png");
			}
		}

		CardModel cardModel = viewCard.model;
		string type = viewCard.getArmyType ();
		RelationModel curRelation = RelationData.getRelationModel (type, level);
		RelationModel nextRelation = RelationData.getRelationModel (type, level + 1);

		// Fills the gauge with progress inside the current level: prev 100, next 200, exp 150
		// gives 50/100 = 0.5 and a width of (int)(173*0.5) = 86. Zero or negative progress gives
		// an empty gauge, and the fraction is capped at 1.
		int curExp = viewCard.relation_exp - viewCard.relation_prev;
		int max = viewCard.relation_next - viewCard.relation_prev;
		float maxSize = 0f;
		if (curExp <= 0) {
			maxSize = 0;
		} else {
			maxSize = (curExp * 1f) / (max);
		}

		if (maxSize >= 1) {
			maxSize = 1;
		}

		int gaugeSize = (int)(173 * maxSize);

		if (!this.chkComplete) {
			// A relation_next of -1 draws the gauge at its full 173 width whatever the experience
			// is.
			if (viewCard.relation_next == -1) {
				this.imgGauge.gameObject.GetComponent<RectTransform> ().sizeDelta = new Vector2 (173f, 24f);
			} else {
				this.imgGauge.gameObject.GetComponent<RectTransform> ().sizeDelta = new Vector2 (gaugeSize, 24f);
			}
		}

		if (curRelation != null) {
			this.textEffect1.text = curRelation.effectStr1;
			this.textEffect2.text = curRelation.effectStr2;
		} else {
			this.textEffect1.text = string.Empty;
			this.textEffect2.text = string.Empty;
		}

		// Next level effect texts are filled only when relation_next is not -1 and a model exists
		// for level + 1.
		if (viewCard.relation_next != -1) {
			RelationModel nextCurRelation = RelationData.getRelationModel (type, level + 1);
			if (nextCurRelation != null) {
				this.textNextEffect1.text = nextCurRelation.effectNextStr1;
				this.textNextEffect2.text = nextCurRelation.effectNextStr2;
			} else {
				this.textNextEffect1.text = string.Empty;
				this.textNextEffect2.text = string.Empty;
			}
		} else {
			this.textNextEffect1.text = string.Empty;
			this.textNextEffect2.text = string.Empty;
		}

		this.textName.text = viewCard.model.name1;

		// Starts the tap count used by onDialogUpdate again for each card shown.
		clickCount = 0;

		CardData.chkCardOneRelationNewSave (viewCard.card_id);
	}

	/// <summary>
	/// Load callback for the spine request: attaches the skeleton and optional material, starts the
	/// looping "basic" animation, lowers the load counter, then plays gift dialog 0 and records it
	/// as the last played line.
	/// </summary>
	void procCharSpine (object objSpine, object objMaterial, object objTarget)
	{
		SkeletonGraphic skeGra = objTarget as SkeletonGraphic;

		skeGra.skeletonDataAsset = objSpine as SkeletonDataAsset;

		if (objMaterial != null) {
			skeGra.material = objMaterial as Material;
		}

		skeGra.startingLoop = true;
		skeGra.startingAnimation = "basic";
		skeGra.Initialize (true);
		skeGra.gameObject.SetActive (true);

		TextureLoader.reqCount--;

		Card curCard = this.getCurCard ();
		if (curCard != null) {
			ScriptModel model = CardData.getModel (curCard.card_id).scriptMan.getGiftDialog (0);
			if (model != null) {
				onPlayDialoge (curCard.model.name1, model);
				prevScriptId = model.card_id;
				prevScriptType = model.type;
				prevScriptIdx = model.idx;
			}
		}
	}

	/// <summary>
	/// Picks a line for a tap: gift dialog 0 plus one dialog chosen by level band (up to 4 gives 5,
	/// up to 8 gives 6, up to 12 gives 7, above that 8), leaving out whichever matches the last
	/// played line. For example, after dialog 0 at level 6 only dialog 6 remains and always plays;
	/// if both are left out nothing plays.
	/// </summary>
	public void onNewDialogeMsg ()
	{
		Card curCard = this.getCurCard ();
		if (curCard == null) {
			return;
		}

		if (curCard != null) {
			List<ScriptModel> dialogList = new List<ScriptModel>();
			ScriptModel basicModel = CardData.getModel (curCard.card_id).scriptMan.getGiftDialog (0);
			if (basicModel != null && (prevScriptId != basicModel.card_id || prevScriptType != basicModel.type || prevScriptIdx != basicModel.idx)) {
				dialogList.Add (basicModel);
			}

			if (curCard.relation_level <= 4) {
				ScriptModel giftModel = CardData.getModel (curCard.card_id).scriptMan.getGiftDialog (5);
				if (giftModel != null) {
					if ( prevScriptId != giftModel.card_id || prevScriptType != giftModel.type || prevScriptIdx != giftModel.idx) {
						dialogList.Add (giftModel);
					}
				}
			} else if (curCard.relation_level <= 8) {
				ScriptModel giftModel = CardData.getModel (curCard.card_id).scriptMan.getGiftDialog (6);
				if (giftModel != null && (prevScriptId != giftModel.card_id || prevScriptType != giftModel.type || prevScriptIdx != giftModel.idx)) {
					dialogList.Add (giftModel);
				}
			} else if (curCard.relation_level <= 12) {
				ScriptModel giftModel = CardData.getModel (curCard.card_id).scriptMan.getGiftDialog (7);
				if (giftModel != null && (prevScriptId != giftModel.card_id || prevScriptType != giftModel.type || prevScriptIdx != giftModel.idx)) {
					dialogList.Add (giftModel);
				}
			} else {
				ScriptModel giftModel = CardData.getModel (curCard.card_id).scriptMan.getGiftDialog (8);
				if (giftModel != null && (prevScriptId != giftModel.card_id || prevScriptType != giftModel.type || prevScriptIdx != giftModel.idx)) {
					dialogList.Add (giftModel);
				}
			}

			int size = dialogList.Count;

			if (size <= 0) {
				return;
			}

			// The integer overload of Random.Range excludes its upper bound, so the index stays
			// within 0 to size - 1.
			int rand = UnityEngine.Random.Range (0, size);
			ScriptModel model = dialogList [rand];

			onPlayDialoge (curCard.model.name1, model);
			prevScriptId = model.card_id;
			prevScriptType = model.type;
			prevScriptIdx = model.idx;
		}
	}

	/// <summary>
	/// Fills the gift slots for the current level's requirements; no card, level 10 or more, or no
	/// relation model clears all slots instead.
	/// </summary>
	public void BuildGiftSlots ()
	{
		Card curCard = this.getCurCard ();

		if (curCard == null || curCard.relation_level >= 10) {
			foreach (GiftSlot slot in this.slots) {
				slot.Clear ();
			}

			return;
		}

		string type = curCard.getArmyType ();
		RelationModel curRelation = RelationData.getRelationModel (type, curCard.relation_level);
		if (curRelation == null) {
			foreach (GiftSlot slot in this.slots) {
				slot.Clear ();
			}
			return;
		}

		List<GiftModel> reqGifts = curRelation.reqGiftList;
		string giftImg = curRelation.gift;
		TextureLoader.reqCount++;
		TextureLoader.request ("Gift", giftImg, ImageLoader.procImgMain, this.imgGiftMain, "png");

		this.textGiftName.text = curRelation.gift_name;

		int idx = 0;
		this.isComplete = true;
		foreach (GiftModel model in reqGifts) {
			GiftSlot slot = this.slots [idx];

			int needCount = curRelation.getReqCount (model.id);
			Gift gift = RelationData.getGiftOne (model.id);

			// A gift that is missing or short (e.g. 2 owned when 3 are needed) makes the set
			// incomplete, which disables the gift button and shows the lock.
			if (gift == null || gift.count < needCount) {
				this.isComplete = false;
			}

			slot.Build (model, needCount, gift);
			idx++;
		}

		if (this.isComplete) {
			this.btnGift.interactable = true;
			this.imgLock.enabled = false;
			this.imgSendCom.enabled = true;
			this.objEffectLoop.SetActive (true);
		} else {
			this.btnGift.interactable = false;
			this.imgLock.enabled = true;
			this.imgSendCom.enabled = false;
			this.objEffectLoop.SetActive (false);
		}
	}

	/// <summary>
	/// Replaces imgComplete's sprite with the loaded texture, reusing the old sprite's rect and
	/// pivot, so imgComplete must already hold a sprite; a null texture returns early and leaves
	/// the load counter as it is.
	/// </summary>
	public void procImgMain (Texture2D texture, object imgTarget)
	{
		if (texture == null) {
			return;
		}
		Sprite image = Sprite.Create (texture, this.imgComplete.sprite.rect, this.imgComplete.sprite.pivot);
		this.imgComplete.sprite = image;
		this.imgComplete.enabled = true;
		TextureLoader.reqCount--;
	}

	/// <summary>
	/// Repeats the tutorial quest check from Build, so the gift arrow can be shown again after a
	/// say action.
	/// </summary>
	public void BuildSay ()
	{
		if (PlayerData.player.tutorial <= 0) {
			Quest2 quest = null;
			if (Quest2Data.mainQuestQcode > 0) {
				quest = Quest2Data.getQuest2 (Quest2Data.mainQuestQcode);
			}

			if (quest != null && quest.cond == "reach_card_relation" && quest.state == 1) {
				this.arrowClose.SetActive (false);
				this.arrowGift.SetActive (true);
			}
		}
	}

	/// <summary>
	/// Shows the name and remaining time of the current card's buff; the panel is hidden for no
	/// card, no buff or a timer at zero or below.
	/// </summary>
	public void BuildBuf ()
	{
		Card curCard = this.getCurCard ();
		if (curCard == null) {
			this.objInspire.SetActive (false);
			return;
		}
		
		BufCard bufCard = PlayerData.getBufCard (curCard.card_id);
		
		if (bufCard == null) {
			this.objInspire.SetActive (false);
			return;
		}

		int remainTime = bufCard.timer.count;
		
		if (remainTime <= 0) {
			this.objInspire.SetActive (false);
			return;
		}

		this.objInspire.SetActive (true);

		BufModel model = PlayerData.getBufModel (bufCard.buf_id);

		this.textInspireName.text = model.name;
		this.textInspireName.enabled = true;

		// Splits seconds into hours, minutes and seconds: 3725 gives 1 hour, 125 left, so 2
		// minutes and 5 seconds.
		int hour = remainTime / 3600;
		int temp = remainTime % 3600;
		int min = temp / 60;
		int sec = temp % 60;

		this.textInspireRemain.enabled = true;
		this.textInspireRemain.text = Number.TwoDigitInt (hour) + ":" + Number.TwoDigitInt (min) + ":" + Number.TwoDigitInt (sec);
	}


	/// <summary>
	/// Returns the freshly fetched card at the current index, or null when the index is past the
	/// end of the list.
	/// </summary>
	public Card getCurCard ()
	{
		Card viewCard = null;
		int viewCount = viewCardList.Count;
		if (curCardIdx > viewCount - 1) {
			viewCard = null;
		} else {
			viewCard = CardData.get (viewCardList [curCardIdx].card_id);
		}

		return viewCard;
	}

	public void goRight ()
	{
		SoundManager.playSound (SoundManager.Ch.UI, "click");


		// Stops at the last index, e.g. with 3 cards index 2 goes to 3 and is set back to 2;
		// Math.Max keeps the index at 0 for an empty list.
		curCardIdx++;
		if (curCardIdx >= viewCardList.Count - 1) {
			curCardIdx = Math.Max (0, viewCardList.Count - 1);
		}

		// Each move rebuilds the page, then plays the card's dialog 0 line.
		Build ();
		DialogNormal ();
	}

	public void goLeft ()
	{
		SoundManager.playSound (SoundManager.Ch.UI, "click");
		// Stops at index 0, so pressing left on the first card only redraws it.
		curCardIdx--;
		if (curCardIdx <= 0) {
			curCardIdx = 0;
		}

		Build ();
		DialogNormal ();
	}

	public void onBack ()
	{
		SoundManager.playSound (SoundManager.Ch.UI, "click_back");
		GameView.loadPage ("main", true);


	}

	public void onFav ()
	{
		SoundManager.playSound (SoundManager.Ch.UI, "click");
		Card viewCard = null;
		int viewCount = viewCardList.Count;
		if (curCardIdx > viewCount - 1) {
			viewCard = null;
		} else {
			viewCard = viewCardList [curCardIdx];
		}

		// Sends the favourite change for the card in the list; this method does not rebuild the
		// view itself.
		if (viewCard != null) {
			CardLogic.doFav (viewCard.card_id);
		}
	}

	public void onUnFav ()
	{
		SoundManager.playSound (SoundManager.Ch.UI, "click");
		Card viewCard = null;
		int viewCount = viewCardList.Count;
		if (curCardIdx > viewCount - 1) {
			viewCard = null;
		} else {
			viewCard = viewCardList [curCardIdx];
		}

		if (viewCard != null) {
			CardLogic.doUnFav (viewCard.card_id);
		}
	}

	/// <summary>
	/// Switches between modes 1 and 2 and rebuilds at the first card of the new list; any other
	/// mode value does nothing.
	/// </summary>
	public void onToggle ()
	{
		SoundManager.playSound (SoundManager.Ch.UI, "click");
		if (this.curMode == 1) {
			this.setCardList (2);
			this.Build ();
		} else if (this.curMode == 2) {
			this.setCardList (1);
			this.Build ();
		}
	}

	/// <summary>
	/// chkComplete is set before the request so rebuilds during the gift keep the old level and
	/// gauge until endGiftEffect; DialogGift is passed as the completion callback.
	/// </summary>
	public void doGift ()
	{
		SoundManager.playSound (SoundManager.Ch.UI, "click");
		Card curCard = this.getCurCard ();

		if (curCard != null) {
			this.chkComplete = true;
			CardLogic.doGift (curCard.card_id, this.DialogGift);
		}
	}

	public void onClickSay ()
	{
		SoundManager.playSound (SoundManager.Ch.UI, "click");
		Card curCard = this.getCurCard ();
		// onClickSayNo has no body, so only the say request follows.
		this.onClickSayNo ();
		if (curCard != null) {
			CardLogic.doSay (curCard.card_id, this.DialogInspire);
		}
	}

	public void onClickSayNo ()
	{
	}

	/// <summary>
	/// Completion callback for the say request: refreshes the tutorial arrow and shows the card's
	/// inspire message for a timer count of 10.
	/// </summary>
	public void DialogInspire ()
	{
		this.BuildSay ();

		Card curCard = this.getCurCard ();

		if (curCard != null) {
			string text = CardData.getModel (curCard.card_id).scriptMan.getInspireMsg (1034).dialog;
			this.textDialog.text = text;
			this.dialogTimer.setCount (10);
		}
	}

	/// <summary>
	/// Completion callback for the gift request: starts the effect sequence, plays a gift line
	/// chosen by level band, then refreshes the gift slots while chkComplete is still true.
	/// </summary>
	public void DialogGift ()
	{
		Card curCard = this.getCurCard ();
		SoundManager.playSound (SoundManager.Ch.UI, "relationship");

		onGiftEffect ();

		if (curCard != null) {
			// rateRand is 0 to 99, so the "> 50" branch takes 49 of 100 values: at level 6, for
			// instance, dialog 1 plays for 51 to 99 and dialog 2 for 0 to 50; levels up to 4
			// always get dialog 1.
			int rateRand = UnityEngine.Random.Range(0, 100);
			ScriptModel giftModel = null;
			if (curCard.relation_level <= 4) {
				giftModel = CardData.getModel (curCard.card_id).scriptMan.getGiftDialog (1);
			} else if (curCard.relation_level <= 8) {
				if (rateRand > 50) {
					giftModel = CardData.getModel (curCard.card_id).scriptMan.getGiftDialog (1);
				} else {
					giftModel = CardData.getModel (curCard.card_id).scriptMan.getGiftDialog (2);
				}
			} else if (curCard.relation_level <= 12) {
				if (rateRand > 50) {
					giftModel = CardData.getModel (curCard.card_id).scriptMan.getGiftDialog (2);
				} else {
					giftModel = CardData.getModel (curCard.card_id).scriptMan.getGiftDialog (3);
				}
			} else {
				if (rateRand > 50) {
					giftModel = CardData.getModel (curCard.card_id).scriptMan.getGiftDialog (3);
				} else {
					giftModel = CardData.getModel (curCard.card_id).scriptMan.getGiftDialog (4);
				}
			}

			onPlayDialoge (curCard.model.name1, giftModel);
		}

		this.BuildGiftSlots ();
	}

	/// <summary>
	/// Plays dialog 0 of the current card, used after each left or right move.
	/// </summary>
	public void DialogNormal ()
	{
		Card curCard = this.getCurCard ();

		if (curCard != null) {
			ScriptModel model = CardData.getModel (curCard.card_id).scriptMan.getGiftDialog (0);
			this.onPlayDialoge (curCard.model.name1, model);
		}
	}

	void Update ()
	{
		// A press records where it started and adds to the tap count used by onDialogUpdate.
		if (Input.GetButtonDown ("Fire1")) {
			this.startPos = Input.mousePosition;
			this.clickCount++;
		}
		
		if (Input.GetButtonUp ("Fire1")) {
			// A release at least a tenth of the screen width away (108 pixels on a 1080-wide
			// screen) is a swipe: dragging right shows the previous card and dragging left the
			// next; a purely vertical swipe does neither. A shorter release counts as a tap and
			// plays a new line.
			if (Vector2.Distance (this.startPos, Input.mousePosition) >= Screen.width * 0.1f) {
				float dif = Input.mousePosition.x - this.startPos.x;
				// left
				if (dif > 0) {
					this.goLeft ();
				} else if (dif < 0) {
					this.goRight ();
				}
			} else {
				this.onNewDialogeMsg ();
			}
		}
	}

	/// <summary>
	/// Presses counted since BuildChar last reset it.
	/// </summary>
	int clickCount = 0;

	Vector3 startPos;
	
	/// <summary>
	/// Chooses a timed line: after 50 or more presses it plays gift dialog 6 and resets the count,
	/// otherwise the normal message for the card's level; when there is no card or no line it sets
	/// the timer to 10 again.
	/// </summary>
	void onDialogUpdate ()
	{
		Card curCard = this.getCurCard ();

		if (curCard != null) {
			ScriptModel model = null;
			if (clickCount >= 50) {
				model = CardData.getModel (curCard.card_id).scriptMan.getGiftDialog (6);
				clickCount = 0;
			} else {
				model = CardData.getModel (curCard.card_id).scriptMan.getNormalMsg (curCard.card_id, curCard.relation_level);
			}

			if (model != null) {
				onPlayDialoge (curCard.model.name1, model);
			} else {
				this.dialogTimer.setCount (10);
			}
		} else {
			this.dialogTimer.setCount (10);
		}
	}

	public void onClickLeftCharBtn ()
	{
		this.goLeft ();
	}

	public void onClickRightCharBtn ()
	{
		this.goRight ();
	}

	public void onClickMainCard ()
	{
		SoundManager.playSound (SoundManager.Ch.UI, "click");
		Card curCard = this.getCurCard ();

		if (curCard != null) {
			PlayerLogic.doChangeMain (curCard.card_id);
		}
	}

	public void onGiftEffect ()
	{
		StartCoroutine (giftEffect ());
	}

	/// <summary>
	/// Timeline: gift effect for 3 seconds, a 0.2 second gap, heart and its sound object together
	/// for 1 second, the sound object alone for 1 more second, then endGiftEffect, about 5.2
	/// seconds in all.
	/// </summary>
	IEnumerator giftEffect ()
	{
		this.objGiftEffect.SetActive (true);
		yield return new WaitForSeconds (3f);

		this.objGiftEffect.SetActive (false);
		yield return new WaitForSeconds (0.2f);

		this.objHeart.SetActive (true);
		this.objHeartSe.SetActive (true);
		yield return new WaitForSeconds (1f);

		this.objHeart.SetActive (false);
		yield return new WaitForSeconds (1f);

		this.objHeartSe.SetActive (false);

		endGiftEffect ();
	}

	/// <summary>
	/// Redraws the level digits and gauge from the updated card with the same rules as BuildChar,
	/// shows the close arrow when the quest has reached state 2, then clears chkComplete so later
	/// builds draw these parts again.
	/// </summary>
	void endGiftEffect ()
	{
		Card curCard = this.getCurCard ();

		if (curCard != null) {
			int targetCardId = curCard.card_id;
			
			curCard = CardData.get (targetCardId);

			int level = curCard.relation_level;
			
			int numTen = level / 10;
			int numIdx = level % 10;

			if (level >= 10) {
				this.imgNum1.enabled = true; 
				this.imgNum2.enabled = true;
				this.imgNum.enabled = false;
				
				TextureLoader.reqCount += 2;
				TextureLoader.request ("LevelNum", System.Convert.ToString (numTen), ImageLoader.procImgMain, this.imgNum1, "png");
				TextureLoader.request ("LevelNum", System.Convert.ToString (numIdx), ImageLoader.procImgMain, this.imgNum2, "png");
			} else {
				this.imgNum1.enabled = false; 
				this.imgNum2.enabled = false;
				this.imgNum.enabled = true;
				
				TextureLoader.reqCount++;
				TextureLoader.request ("LevelNum", System.Convert.ToString (numIdx), ImageLoader.procImgMain, this.imgNum, "png");
			}

			int curExp = curCard.relation_exp - curCard.relation_prev;
			int max = curCard.relation_next - curCard.relation_prev;
			float maxSize = 0f;
			if (curExp <= 0) {
				maxSize = 0;
			} else {
				maxSize = (curExp * 1f) / (max);
			}
			
			if (maxSize >= 1) {
				maxSize = 1;
			}
			
			int gaugeSize = (int)(173 * maxSize);
			
			if (curCard.relation_next == -1) {
				this.imgGauge.gameObject.GetComponent<RectTransform> ().sizeDelta = new Vector2 (173f, 24f);
			} else {
				this.imgGauge.gameObject.GetComponent<RectTransform> ().sizeDelta = new Vector2 (gaugeSize, 24f);
			}
		}

		if (PlayerData.player.tutorial <= 0) {
			Quest2 quest = null;
			if (Quest2Data.mainQuestQcode > 0) {
				quest = Quest2Data.getQuest2 (Quest2Data.mainQuestQcode);
			}

			if (quest != null && quest.cond == "reach_card_relation" && quest.state == 2) {
				this.arrowClose.SetActive (true);
				this.arrowGift.SetActive (false);
			}
		}

		this.chkComplete = false;
	}

	/// <summary>
	/// A null model is ignored; otherwise the animation named by model.state is set to play without
	/// looping, the skeleton is reinitialised so it starts at once, and the line's text is shown.
	/// </summary>
	public void onPlayDialoge (string heroName, ScriptModel model)
	{
		if (model == null) {
			return;
		}
		
		this.charView.startingLoop = false;
		this.charView.startingAnimation = model.state;
		this.charView.Initialize (true);
		this.textDialog.text = model.dialog;
	}
	
	bool isPlaySmile = false;

	/// <summary>
	/// Waits until no other run holds isPlaySmile, takes the flag, and after 1 second releases it
	/// and hides objSmile.
	/// </summary>
	IEnumerator smileStop ()
	{
		while (this.isPlaySmile) {
			yield return null;
		}
		this.isPlaySmile = true;

		yield return new WaitForSeconds (1f);
		this.isPlaySmile = false;
		this.objSmile.SetActive (false);

	}

	/// <summary>
	/// Only plays the click sound.
	/// </summary>
	public void onClickCollectionGift ()
	{
		SoundManager.playSound (SoundManager.Ch.UI, "click");
	}
}
