/*
 * Runs the mix popup. When it is enabled, it fills the stat panel for an owned card and shows the
 * mix price. Clicking mix sends the request to CardLogic.doMix, which calls back into startEffect
 * with the resulting Card. That starts a timed reveal: the background door zooms in and lights up,
 * a flash plays, then the card's character art, grade-coloured backdrop and stars appear one after
 * another. The reveal steps share only targetCard and the effect objects, and clearEffect puts
 * those back to hidden both on enable and on close.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using Spine;
using Spine.Unity;

class MixPopup : MonoBehaviour
{
	private Popup                     basePopup;
	public SkeletonGraphic            charView;
	public CardSlot                   mainSlot;
	public Text                       atkPoint;
	public Text                       hpPoint;
	public Text                       defPoint;
	public Text                       spdPoint;
	public Text                       movePoint;
	public Text                       rangePoint;
	public Text                       textTalent1;
	public Text                       textTalent2;
	public GradePanel                 gradePanel;
	public ArmyIcon                   armyIcon;
	public Text                       textName;
	public Text                       textDesc;

	public Text                       textBtnPrice;
	public Text                       btnMix;
	public Text                       txtArmyName;
	public Image                	  imgArmyBg;

	public GameObject				objEffect;
	public GameObject				objBg;
	public GameObject				objChar;
	public GameObject				objLight;

	public RawImage 	             imgGrade;
	public Text                      textCardName;
	public RawImage                  imgCoverRare;

	public GameObject			     aniLight;
	public SkeletonGraphic			 aniBg;
	public GameObject				 objLightNormal;
	public GameObject				 objLightRare;
	public GameObject				 objLightSpecial;

	public GachaCardSlot			gachaCardSlot;
	public GameObject[]				cardSlots;
	public RawImage[]				imgStars;

	public GameObject				objPurpleBehind1, objPurpleBehind2;
	public GameObject				objStarLightPurple;
	public GameObject				objRedBehind1, objRedBehind2;
	public GameObject				objStarLightRed;
	public GameObject				objGrayBehind1, objGrayBehind2;
	public GameObject				objGreenBehind1, objGreenBehind2;
	public GameObject				objBlueBehind1, objBlueBehind2, objBlueBehind3;
	public GameObject				objDoorLight;

	/// <summary>
	/// Set to true while FadeOut is between its flash and its final wait, and set back to false at
	/// the end of it and in startChar.
	/// </summary>
	private bool                      isPlay           = false;

	/// <summary>
	/// Set by startEffect and read by viewCard about four seconds later, after the coroutine waits.
	/// While it is null, viewCard only activates the character view and returns.
	/// </summary>
	private GachaCard				targetCard;
	private int						ownId;
	private int						cost;
	private int 					modelId;

	/// <summary>
	/// Hides every reveal element: grade image, name, rare cover, all coloured backdrops, star
	/// images and the door light. OnEnable and onEnd both call it, so each opening starts from a
	/// blank scene.
	/// </summary>
	public void clearEffect()
	{
		imgGrade.enabled                         = false;
		textCardName.text                        = string.Empty;
		imgCoverRare.enabled                     = false;

		objBg.SetActive(false);
		objChar.SetActive(false);
		objLight.SetActive(false);

		aniLight.SetActive(false);
		objLightNormal.SetActive(false);
		objLightRare.SetActive(false);
		objLightSpecial.SetActive(false);

		objPurpleBehind1.SetActive(false);
		objPurpleBehind2.SetActive(false);
		objStarLightPurple.SetActive(false);
		objRedBehind1.SetActive(false);
		objRedBehind2.SetActive(false);
		objStarLightRed.SetActive(false);
		objGrayBehind1.SetActive(false);
		objGrayBehind2.SetActive(false);
		objGreenBehind1.SetActive(false);
		objGreenBehind2.SetActive(false);
		objBlueBehind1.SetActive(false);
		objBlueBehind2.SetActive(false);
		objBlueBehind3.SetActive(false);

		foreach(RawImage stars in imgStars) {
			stars.enabled = false;
		}
		objDoorLight.SetActive(false);
	}

	void onStart()
	{
		// The Popup is looked up lazily here because OnEnable needs its data before anything else
		// runs.
		if(basePopup == null)
		{
			basePopup	                             = GetComponent<Popup>();
		}
	}
		
	void OnEnable()
	{
		onStart();
		clearEffect();

		// The popup data must hold three ints in this order: owned card id, mix price and the
		// model id sent with the mix request. Any other layout fails on the casts.
		object[] param = basePopup.getData().data;

		ownId	= (int)param[0];
		cost	= (int)param[1];
		modelId	= (int)param[2];

		Build();
	}

	private void Build()
	{
		// An id of 0 leaves the stat panel as it was; only the effects cleared in OnEnable change.
		if(ownId == 0) {
			return;
		}

		Card card = CardData.get(ownId);
		// When CardData has no card for this id, a bare Card carrying only the id is built. The
		// slot and the stats can then still be drawn from its army model.
		if(card == null) {
			card = new Card();
			card.card_id = ownId;
		}
		mainSlot.Build(card);

		ArmyModel armyModel = CardData.getArmyModel(card.card_id);
		// Attack, defence and HP come from the army model at the card's level and reinforcement
		// and are truncated to int. Attack speed, move and range are shown as stored on the model.
		int atk		        = (int)armyModel.getAttack	(card.level, card.reinforce);
		int def	            = (int)armyModel.getDefence	(card.level, card.reinforce);
		int hp		        = (int)armyModel.getHp		(card.level, card.reinforce);

		atkPoint.text 		= atk.ToString();
		hpPoint.text 		= hp.ToString();
		defPoint.text 		= def.ToString();
		spdPoint.text 		= armyModel.attack_speed.ToString();
		movePoint.text 		= armyModel.speed.ToString();
		rangePoint.text 	= armyModel.range.ToString();

		textTalent1.text			= string.Empty;
		textTalent2.text			= string.Empty;

		gradePanel.setData			(card.getGrade());

		// Army types count from 1. A type of 0 or below hides the icon, the name and its backdrop.
		// Type n reads its display name from txtArmyName at index n - 1, so type 1 uses entry 0.
		if(card.model.getArmyType() <= 0) {
			armyIcon.clear			();
			txtArmyName.text 		= string.Empty;
			imgArmyBg.enabled 		= false;
		} else {
			armyIcon.setData		(card.model.getArmyTypeStr());
			txtArmyName.text 		= ConstMsg.txtArmyName[card.model.getArmyType() - 1];
			imgArmyBg.enabled 		= true;
		}
		textName.text 				= card.model.name1;
		textBtnPrice.text 			= Number.commaInt(cost);

		TextureLoader.loadComplete();
	}

	public void onClose()
	{
		SoundManager.playSound(SoundManager.Ch.UI, "click_back");

		onEnd();
		basePopup.closePopup();
	}

	void onEnd()
	{
		clearEffect();
	}

	public void onClickMix()
	{
		SoundManager.playSound(SoundManager.Ch.UI, "click");
		// startEffect is passed to CardLogic.doMix as the callback that receives the resulting
		// Card. From there the chain is startEffect, startAni, startChar, show, FadeOut, viewCard
		// and viewStars.
		CardLogic.doMix(modelId, startEffect, string.Empty);
	}

	public void startEffect(Card card)
	{
		targetCard = new GachaCard(card, 0);

		objBg.SetActive(true);
		// The background is reset to a scale of 0.72 by 0.65 before every reveal, and startAni
		// grows it back to 1 by 1. Without the reset, a second mix would start already at full
		// size and show no zoom.
		aniBg.gameObject.GetComponent<RectTransform>().localScale = new Vector2(0.72f, 0.65f);
		SoundManager.playSound(SoundManager.Ch.UI, "door");

		// Re-initialises the Spine background with overwrite, so its animation plays again from
		// the start.
		aniBg.Initialize(true);

		StartCoroutine(startAni());
	}

	IEnumerator startAni()
	{
		// The zoom takes 3.3 s. The coroutine waits 2 s, turns on the door light and restarts its
		// Animator, then waits 2 s more. The card therefore appears at 4 s, after the zoom has
		// ended.
		iTween.ScaleTo(aniBg.gameObject, iTween.Hash("x", 1d, "y", 1d, "time", 3.3f));
		yield return new WaitForSeconds(2.0f);
		objDoorLight.SetActive(true);

		objDoorLight.GetComponent<Animator>().Rebind();

		yield return new WaitForSeconds(2.0f);

		startChar();
	}

	public void startChar()
	{
		isPlay = false;

		objLight.SetActive(true);
		show();
	}

	public void show()
	{
		charView.gameObject.SetActive(false);
		imgGrade.enabled = false;
		objChar.SetActive(false);

		StartCoroutine(FadeOut());
	}

	/// <summary>
	/// Restarts the flash animation, shows the card 0.5 s into it, and clears isPlay 0.5 s after
	/// that.
	/// </summary>
	private IEnumerator FadeOut() {
		isPlay = true;

		aniLight.SetActive(true);
		aniLight.GetComponent<Animator>().enabled = true;
		aniLight.GetComponent<Animator>().Rebind();

		yield return new WaitForSeconds(0.5f);

		viewCard();

		yield return new WaitForSeconds(0.5f);

		isPlay = false;
	}

	public void viewCard()
	{
		if(objDoorLight.activeSelf) {
			objDoorLight.SetActive(false);
		}

		// All star objects are turned off here, and viewStars turns back on only the first
		// cardGrade of them.
		foreach(RawImage stars in imgStars) {
			stars.gameObject.SetActive(false);
		}

		charView.gameObject.SetActive(true);

		imgGrade.enabled = false;

		objChar.SetActive(true);
		GachaCard card = targetCard;
		if(card == null) {
			return;
		}
		TextureLoader.reqCount ++;
		TextureLoader.requestObjectDialoge("CharMain", card.getImage(), ImageLoader.procCharSpine, charView);

		// The grade picks the backdrop set: 1 gray, 2 green, 3 blue, 4 purple, and any grade above
		// 4 red. Purple and red also show their star light and the rare cover. Each branch turns
		// the other sets off so a previous reveal leaves nothing behind. A grade of 0 or below
		// only turns off the purple and red sets.
		int cardGrade = card.card.getGrade();
		if(cardGrade <= 3) {
			objLightNormal.SetActive(false);
			objLightRare.SetActive(false);
			objLightSpecial.SetActive(false);
			imgCoverRare.enabled = false;
			objPurpleBehind1.SetActive(false);
			objPurpleBehind2.SetActive(false);
			objStarLightPurple.SetActive(false);
			objRedBehind1.SetActive(false);
			objRedBehind2.SetActive(false);
			objStarLightRed.SetActive(false);

			if(cardGrade == 1) {
				objGrayBehind1.SetActive(true);
				objGrayBehind1.GetComponent<Animator>().Rebind();
				objGrayBehind2.SetActive(true);
				objGrayBehind2.GetComponent<Animator>().Rebind();

				objGreenBehind1.SetActive(false);
				objGreenBehind2.SetActive(false);
				objBlueBehind1.SetActive(false);
				objBlueBehind2.SetActive(false);
				objBlueBehind3.SetActive(false);

			} else if(cardGrade == 2) {
				objGrayBehind1.SetActive(false);
				objGrayBehind2.SetActive(false);
				objGreenBehind1.SetActive(true);
				objGreenBehind2.SetActive(true);
				objGreenBehind2.GetComponent<Animator>().Rebind();

				objBlueBehind1.SetActive(false);
				objBlueBehind2.SetActive(false);
				objBlueBehind3.SetActive(false);

			} else if(cardGrade == 3) {
				objGrayBehind1.SetActive(false);
				objGrayBehind2.SetActive(false);
				objGreenBehind1.SetActive(false);
				objGreenBehind2.SetActive(false);
				objBlueBehind1.SetActive(true);
				objBlueBehind1.GetComponent<Animator>().Rebind();
				objBlueBehind2.SetActive(true);
				objBlueBehind3.SetActive(true);
				objBlueBehind3.GetComponent<Animator>().Rebind();
			}

		} else if(cardGrade == 4) {
			objLightNormal.SetActive(false);
			objLightRare.SetActive(false);
			objPurpleBehind1.SetActive(true);
			objPurpleBehind1.GetComponent<Animator>().Rebind();
			objPurpleBehind2.SetActive(true);
			objPurpleBehind2.GetComponent<Animator>().Rebind();
			objStarLightPurple.SetActive(true);
			objStarLightPurple.GetComponent<Animator>().Rebind();
			objRedBehind1.SetActive(false);
			objRedBehind2.SetActive(false);
			objStarLightRed.SetActive(false);
			objLightSpecial.SetActive(false);
			imgCoverRare.enabled = true;

			objGrayBehind1.SetActive(false);
			objGrayBehind2.SetActive(false);
			objGreenBehind1.SetActive(false);
			objGreenBehind2.SetActive(false);
			objBlueBehind1.SetActive(false);
			objBlueBehind2.SetActive(false);
			objBlueBehind3.SetActive(false);

		} else {
			objLightNormal.SetActive(false);
			objLightRare.SetActive(false);
			objLightSpecial.SetActive(false);
			objRedBehind1.SetActive(true);
			objRedBehind1.GetComponent<Animator>().Rebind();
			objRedBehind2.SetActive(true);
			objRedBehind2.GetComponent<Animator>().Rebind();
			objStarLightRed.SetActive(true);
			objStarLightRed.GetComponent<Animator>().Rebind();
			imgCoverRare.enabled = true;
			objPurpleBehind1.SetActive(false);
			objPurpleBehind2.SetActive(false);
			objStarLightPurple.SetActive(false);

			objGrayBehind1.SetActive(false);
			objGrayBehind2.SetActive(false);
			objGreenBehind1.SetActive(false);
			objGreenBehind2.SetActive(false);
			objBlueBehind1.SetActive(false);
			objBlueBehind2.SetActive(false);
			objBlueBehind3.SetActive(false);
		}

		// The stars run as a separate coroutine, so the slot, grade image and name below are all
		// set before the first star appears.
		StartCoroutine(viewStars(cardGrade));

		gachaCardSlot.Build(card.card, card.count, false);

		TextureLoader.request(Setting.locale_image, ConstMsg.getLocaleGradeImageName(cardGrade), ImageLoader.procImgMain, imgGrade, "png");

		textCardName.text = card.card.model.name1;

	}

	/// <summary>
	/// Shows cardGrade stars one every 0.3 s, each with a sound and the texture for that grade. For
	/// grade 3, stars 0, 1 and 2 appear at 0, 0.3 and 0.6 s. imgStars must have at least cardGrade
	/// entries. A grade above 5 sets no texture, so those stars keep whatever they last showed.
	/// </summary>
	IEnumerator viewStars(int cardGrade)
	{
		int i = 0;

		while(i < cardGrade) {
			SoundManager.playSound(SoundManager.Ch.UI, "star");
			if(cardGrade == 1) {
				imgStars[i].texture = ImageLoader.star1;
			} else if(cardGrade == 2) {
				imgStars[i].texture = ImageLoader.star2;
			} else if(cardGrade == 3) {
				imgStars[i].texture = ImageLoader.star3;
			} else if(cardGrade == 4) {
				imgStars[i].texture = ImageLoader.star4;
			} else if(cardGrade == 5) {
				imgStars[i].texture = ImageLoader.star5;
			}

			imgStars[i].gameObject.SetActive(true);
			imgStars[i].enabled = true;
			yield return new WaitForSeconds(0.3f);

			i ++;
		}
	}
}
