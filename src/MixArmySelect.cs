/*
 * Shows one candidate card for a mix selection and decides whether it may be picked. Build fills
 * the inner ArmyInfoSlot and sets a message, a gray material and the clickable flag. onClickSelect
 * forwards the stored card to the callback from setCallback only when Build allowed it.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

public class MixArmySelect : MonoBehaviour
{
	public ArmyInfoSlot armySlot;
	public Text textDetail;

	private Action<Card> selectCallback;
	private Card selectCard;
	/// <summary>
	/// False until Build marks the card selectable; Clear leaves it unchanged.
	/// </summary>
	private bool isClickable;
	


	public void Init()
	{
		this.armySlot.Init();
		this.textDetail.text = string.Empty;
	}

	public void Build(Card card, int selectCount)
	{
		this.selectCard = card;

		this.armySlot.Build(card.card_id, 0);

		this.armySlot.unCheck();

		// A card is selectable only with reinforce of at least 5 and a real count of at least
		// selectCount. Reinforce 5 with count 2 against selectCount 3 takes the grayed,
		// unclickable branch.
		if (card.reinforce >= 5) {

			if (card.getRealCount() >= selectCount) {
				this.textDetail.text = "<color=#9fff49>" + L.get("ID_POPUP_MIX_MSG_SELECT_ERROR_ENABLE") + " </color>";
				this.armySlot.setGrascale(null);
				this.isClickable = true;
			} else {
				this.textDetail.text = "<color=#a60606>" + L.get("ID_POPUP_MIX_MSG_SELECT_ERROR_NO_COUNT") + " </color>";
				this.armySlot.setGrascale(ImageLoader.grayMaterial);
				this.isClickable = false;
			}
		} else {
			this.textDetail.text = "<color=#a60606>" + L.get("ID_POPUP_MIX_MSG_SELECT_ERROR_NO_REIN") + " </color>";
			this.armySlot.setGrascale(ImageLoader.grayMaterial);
			this.isClickable = false;
		}
	}

	public void setCallback(Action<Card> selectCallbackParam)
	{
		this.selectCallback = selectCallbackParam;
	}

	private void OnDestroy()
	{
		// Drops the caller's delegate when the object is destroyed.
		this.selectCallback = null;
	}

	public void Clear()
	{
		this.armySlot.Clear();
		this.textDetail.text = string.Empty;
	}

	public void onClickSelect()
	{
		if (!this.isClickable) {
			return;
		}

		SoundManager.playSound(SoundManager.Ch.UI, "click");

		if (this.selectCallback != null) {
			this.selectCallback(this.selectCard);
		}
	}
}
