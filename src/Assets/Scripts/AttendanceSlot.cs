/*
 * Renders one day of an attendance reward track and lets the player claim it. Build reads the
 * player's progress for track type 1 or 2, the attendance model and any recorded claim. From these
 * it sets the highlight, divider line, claimed state, reward button, reward icon and the cover
 * over passed days. It keeps the item and type for onClick. Clear resets them to null and 0, which
 * turns onClick into a no-op until Build runs again.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Hashtable = System.Collections.Hashtable;


class AttendanceSlot : MonoBehaviour
{
	public RawImage imgLine;
	public RawImage imgBg;
	public RawImage imgOver;
	public RawImage imgNestBg;
	public Text textName;
	public ShopListItem shopItem;
	public GameObject objEffectJap;
	public GameObject objEffectKor;
	public Text textDetail;
	public Text textDate;

	public Button btnReward;
	public GameObject objCover;

	private AttendanceModel curModel;
	private AttendanceItem curItem;
	/// <summary>
	/// Track type passed to Build: 1 reads the atype_* progress fields, 2 reads the btype_* fields,
	/// and 0 means the slot holds nothing.
	/// </summary>
	private int curType;

	public void Build( AttendanceItem itemOne, int type )
	{
		Clear();

		curItem = itemOne;

		PlayerAttendance attendance = AttendanceLogic.getPlayerAttendance();
		AttendanceModel model = AttendanceLogic.getModel(itemOne.aid);
		curModel = model;
		curType = type;

		// otherIdx is the last day reached and reqIdx is the day to highlight. For any type other
		// than 1 or 2, both stay 0 and reqAble stays false, so no day can be claimed.
		int otherIdx = 0;
		int reqIdx = 0;
		bool reqAble = false;

		if( type == 1 )
		{
			otherIdx = attendance.atype_idx;

			// Example: atype_idx 3 with atype_able 1 gives reqIdx 4 and reqAble true, so day 4 is
			// highlighted and claimable. With atype_able 0, reqIdx is 3, so day 3 is highlighted
			// but not claimable.
			if( attendance.atype_able > 0 )
			{
				reqIdx = otherIdx + 1;
				reqAble = true;
			}
			else
			{
				reqIdx = otherIdx;
			}
		}
		else if( type == 2 )
		{
			otherIdx = attendance.btype_idx;

			if( attendance.btype_able > 0 )
			{
				reqIdx = otherIdx + 1;
				reqAble = true;
			}
			else
			{
				reqIdx = otherIdx;
			}
		}

		// 가장 최근일자
		if( itemOne.idx == reqIdx )
		{
			imgBg.enabled = false;
			imgOver.enabled = true;
		}
		else
		{
			imgBg.enabled = true;
			imgOver.enabled = false;
		}

		// 일반,  ( 추가 )
		if( itemOne.idx != model.period )
		{
			imgLine.enabled = true;
		}
		else
		{
			imgLine.enabled = false;
		}

		// 보상완료.
		Attendance done = AttendanceLogic.getAttendance( itemOne.aid,itemOne.idx );

		// A recorded claim replaces the button with the claim time plus a completion message.
		if( done != null )
		{
			btnReward.gameObject.SetActive( false );
			imgNestBg.enabled = true;
			StringBuilder reward = new StringBuilder();
			reward.Append( ClientTime.getAttendanceLogTime(done.reward_at) ).Append( L.get( "ID_POPUP_ATTENDANCE_MSG_SLOT_REWARD_COMPLETE" ) );
			textDate.text = reward.ToString();
		}
		else
		{
			btnReward.gameObject.SetActive( true );
			imgNestBg.enabled = false;

			// 보상가능.
			if( (reqAble == true) && (reqIdx == itemOne.idx) )
			{
				btnReward.GetComponent<Image>().material = null;
				btnReward.interactable = true;
			}
			else    // 보상불가.
			{
				btnReward.GetComponent<Image>().material = ImageLoader.grayMaterial;
				btnReward.interactable = false;
			}
		}

		// 일자.
		StringBuilder sbTitle = new StringBuilder();
		sbTitle.Append( "DAY." ).Append( itemOne.idx );
		textName.text = sbTitle.ToString();

		// 보상.
		RewardItem rewardItem = new RewardItem( itemOne.reward );
		shopItem.BuildEffectSimple( rewardItem );
		shopItem.setClick( true );

		// 내용.
		textDetail.text = itemOne.title;

		// guide 커버 보이기.
		if( itemOne.idx <= otherIdx )
		{
			objCover.SetActive( true );

			if( Setting.locale.Equals("JP") )
			{
				objEffectJap.SetActive( true );
			}
			else
			{
				objEffectKor.SetActive( true );
			}
		}
		else
		{
			objCover.SetActive( false );

			objEffectJap.SetActive( false );
			objEffectKor.SetActive( false );
		}
	}

	public void Clear()
	{
		imgBg.enabled = false;
		imgOver.enabled = false;
		imgLine.enabled = false;
		
		textName.text = string.Empty;

		shopItem.Clear();
		objEffectJap.SetActive( false );
		objEffectKor.SetActive( false );

		textDetail.text = string.Empty;
		textDate.text = string.Empty;

		btnReward.gameObject.SetActive( false );
		objCover.SetActive( false );
		imgNestBg.enabled = false;

		curItem = null;
		curModel = null;
		curType = 0;
	}

	public void Destroy()
	{

	}

	public void onClick()
	{
		// Both guards catch a slot that was never built or was cleared.
		if( curItem == null )
		{
			return;
		}

		if( curType == 0 )
		{
			return;
		}

		SoundManager.playSound( SoundManager.Ch.UI,"click" );

		// Sends the type and the attendance id, not this slot's day index.
		AttendanceLogic.doAttendanceGetReward( curType,curItem.aid );
	}
}
