using UnityEngine;
using UnityEngine.UI;

public class PostListItem : MonoBehaviour
{
	/// <summary>
	/// 우편 배경.
	/// </summary>
	public RawImage imgBgRead;
	public RawImage imgBgunRead;

	/// <summary>
	/// 우편 제목(타입 + 일반).
	/// </summary>
	public Text textTitle;

	/// <summary>
	/// 보상 있으면 보상명, 일반 우편이면 보낸이.
	/// </summary>
	public Text textDate;

	/// <summary>
	/// 우편 요약 설명.
	/// </summary>
	public Text textDetail;

	/// <summary>
	///  일반 우편 - 읽음 상태.
	/// </summary>
	public RawImage imgIconRead;

	/// <summary>
	///  일반 우편 - 안읽음 상태.
	/// </summary>
	public RawImage imgIconUnread;

	/// <summary>
	/// 일반 우편 상태에 따른 이미지.
	/// </summary>
	public RawImage imgPointLineNormal;

	/// <summary>
	/// 우편함 메세지 상태에 따른 이미지.
	/// </summary>
	public RawImage imgPointLineReward;

	/// <summary>
	///  읽음 / 안읽음 상태 텍스트.
	/// </summary>
	public Text textReadUnread;

	/// <summary>
	/// 보상 슬롯.
	/// </summary>
	public GameObject itemSlot;

	/// <summary>
	///  보상물 일괄 수령 버튼.
	/// </summary>
	public Button btnReward;

	/// <summary>
	/// 미확인 보기 버튼 > 보상 지급 내역 정보
	/// </summary>
	public Button btnViewUnRead;

	/// <summary>
	/// 확인 보기 버튼 > 보상 지급 내역 정보
	/// </summary>
	public Button btnViewRead;

	/// <summary>
	/// 보낸 사람 텍스트
	/// </summary>
	public Text textWriter;

	Mail curMail;

	/// <summary>
	/// Clear post list item 
	/// </summary>
	public void Clear()
	{
		textTitle.enabled = false;
		textDetail.enabled = false;
		textDate.enabled = false;
		imgIconRead.enabled = false;
		imgIconUnread.enabled = false;
		textReadUnread.enabled = false;
		imgBgRead.enabled = false;
		imgBgunRead.enabled = false;
		imgPointLineNormal.enabled = false;
		imgPointLineReward.enabled = false;
		itemSlot.GetComponent<ItemSlot>().Clear();
		curMail = null;
		btnViewUnRead.gameObject.SetActive (false);
		btnViewRead.gameObject.SetActive (false);
		textWriter.text = string.Empty;
	}

	/// <summary>
	/// Initialize an instance of the class.
	/// </summary>
	/// <param name="mail">Mail.</param>
	public void Build(Mail mail)
	{
		if (mail != null)
		{
			curMail = mail;

			textTitle.text = mail.title;
			textTitle.enabled = true;

			textDetail.text = mail.summary;

			textDetail.enabled = true;

			textDate.text = ClientTime.getTimeToStr(mail.mail_at);

			textDate.enabled = true;

			// The reward slot is filled only for unread mail with reward data. Read mail gets an
			// empty slot.
			if (mail.reward != null && mail.reward.Length > 0 && mail.read_chk <= 0)
			{
				RewardItem rewardItem = new RewardItem(mail.reward);

				itemSlot.GetComponent<ItemSlot>().onBuild(rewardItem, false);
			}
			else
			{
				itemSlot.GetComponent<ItemSlot>().onBuild(null, false);
			}

			if (mail.read_chk > 0)
			{
				imgIconRead.enabled = true;
				imgIconUnread.enabled = false;
			}
			else
			{
				imgIconRead.enabled = false;
				imgIconUnread.enabled = true;
			}
				
			// Type 1 always uses the read background, the reward line and the reward button, and
			// shows no sender or view buttons, whatever read_chk is.
			if (mail.type == 1)
			{
				imgPointLineNormal.enabled = false;
				imgPointLineReward.enabled = true;

				imgBgRead.enabled = true;
				imgBgunRead.enabled = false;
				btnReward.gameObject.SetActive(true);

				btnViewUnRead.gameObject.SetActive (false);
				btnViewRead.gameObject.SetActive (false);
				textWriter.text = string.Empty;
			}
			else 
			{
				// Only mail other than type 1 switches background and view button on read_chk.
				if(mail.read_chk > 0)
				{
					imgBgRead.enabled = true;
					imgBgunRead.enabled = false;
					btnViewUnRead.gameObject.SetActive (false);
					btnViewRead.gameObject.SetActive (true);
				}
				else 
				{
					imgBgRead.enabled = false;
					imgBgunRead.enabled = true;
					btnViewUnRead.gameObject.SetActive (true);
					btnViewRead.gameObject.SetActive (false);
				}
				btnReward.gameObject.SetActive(false);

				imgPointLineNormal.enabled = true;
				imgPointLineReward.enabled = false;

				textWriter.text = mail.sender;
			}

			// The reward button is usable only while a reward is flagged and the mail is unread.
			// Otherwise it is grayed.
			if(mail.is_reward > 0 && mail.read_chk <= 0 )
			{
				btnReward.interactable = true;
				btnReward.gameObject.GetComponent<Image>().material = null;
			}
			else 
			{
				btnReward.interactable = false;
				btnReward.gameObject.GetComponent<Image>().material = ImageLoader.grayMaterial;
			}
		}
		else
		{
			// A null mail blanks the item the same way Clear does.
			Clear();
		}
	}

	/// <summary>
	/// Raises the start event.
	/// </summary>
	public void onStart()
	{
		Clear();
		itemSlot.GetComponent<ItemSlot>().onStart();
	}

	/// <summary>
	/// Raises the end event.
	/// </summary>
	public void onEnd()
	{
		itemSlot.GetComponent<ItemSlot>().onEnd();
	}

	public void onClickReward()
	{
		if (this.curMail == null)
		{
			return;
		}
		// Mail without reward data sends no request and plays no sound.
		if (this.curMail.reward == null || this.curMail.reward.Length <= 0)
		{
			return;
		}
			
		SoundManager.playSound (SoundManager.Ch.UI, "click");
		MailLogic.doGetRewardOne (this.curMail);
	}

	/// <summary>
	/// 우편 클릭
	/// </summary>
	public void onClickPost()
	{
		if (this.curMail == null)
		{
			return;
		}

		// Type 1 mail ignores the row click and is handled only through the reward button.
		if (this.curMail.type == 1)
		{
			return;
		}

		SoundManager.playSound (SoundManager.Ch.UI, "click");
		MailLogic.doReadOne (this.curMail);
	}
}
