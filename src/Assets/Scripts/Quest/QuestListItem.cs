using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text;

class QuestListItem : MonoBehaviour
{
	/// <summary>
	/// 제목.
	/// </summary>
	public Text textTitle;

	/// <summary>
	/// 설명.
	/// </summary>
	public Text textDetail;

	/// <summary>
	/// 게이지 ( 12/19 )
	/// </summary>
	public Text textGauge;

	/// <summary>
	/// 게이지 크기 조절 이미지.
	/// </summary>
	public Image imgGauge;

	/// <summary>
	/// 게이지 전체 크기.
	/// </summary>
	RectTransform rectGauge;

	/// <summary>
	/// 은실적 개수
	/// </summary>
	public Text textSilver;

	/// <summary>
	/// 경험치 개수
	/// </summary>
	public Text textExp;

	/// <summary>
	/// 보상에 대한 출력 슬롯
	/// </summary>
	public GameObject itemSlot;

	/// <summary>
	/// 보상 수령 버튼.
	/// </summary>
	public Button btnReward;

	/// <summary>
	/// 퀘스트 데이터 아이템.
	/// </summary>
	Quest2 curQuest;

	/// <summary>
	/// Clear list item 
	/// </summary>
	public void Clear()
	{
		textTitle.enabled = false;
		textDetail.enabled = false;
		textGauge.enabled = false;
		imgGauge.enabled = false;
		textSilver.enabled = false;
		textExp.enabled = false;
		itemSlot.GetComponent<ItemSlot>().Clear();

		curQuest = null;
	}

	/// <summary>
	/// Initialize an instance of the class.
	/// </summary>
	/// <param name="quest">Quest.</param>
	public void Build(Quest2 quest)
	{
		if (quest != null)
		{
			this.curQuest = quest;

			textTitle.text = quest.name;
			textTitle.enabled = true;

			// The detail holds literal backslash-n pairs, which are turned into real line breaks
			// here.
			textDetail.text = curQuest.detail.Replace("\\n", "\n");
			textDetail.enabled = true;

			if (quest.reward != null && quest.reward.Length > 0)
			{
				RewardItem rewardItem = new RewardItem(quest.reward);

				itemSlot.GetComponent<ItemSlot>().onBuild(rewardItem, false);
			}
			else 
			{
				itemSlot.GetComponent<ItemSlot>().onNone();
			}

			procGauge(quest.getCurValue(), quest.getMaxValue());

			textSilver.text = Number.viewMillion(quest.silver);
			textExp.text = Number.commaInt(quest.exp);

			textSilver.enabled = true;
			textExp.enabled = true;

			// Only state 2 enables reward collection. Any other state grays the button.
			if (quest.state == 2)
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
			Clear();
		}
	}

	/// <summary>
	/// 프로그레스바 출력.
	/// </summary>
	void procGauge(int curValue, int maxValue)
	{
		// Fetched once and cached for later builds.
		if (rectGauge == null)
		{
			rectGauge = imgGauge.gameObject.GetComponent<RectTransform>();
		}

		float curRate = 0f;

		// A positive curValue with a maxValue of 0 divides to positive infinity, and the clamp
		// below turns that into a full bar.
		if (curValue <= 0)
		{
			curRate = 0f;
		}
		else
		{
			curRate = curValue * 1f / maxValue;
		}

		if (curRate >= 1) curRate = 1;

		// 312 is the full bar width, e.g. 12/19 gives a rate of about 0.63 and a width of 197.
		int width = (int)( 312f * curRate);

		rectGauge.sizeDelta = new Vector2(width, rectGauge.sizeDelta.y);

		imgGauge.enabled = true;

		StringBuilder progText = new StringBuilder();
		progText.Append(Number.commaInt(curValue)).Append("/").Append(Number.commaInt(maxValue));
		textGauge.text = progText.ToString();
		textGauge.enabled = true;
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
		Debug.Log("OnClickReward");

		if(curQuest == null)
		{
			return;
		}

		SoundManager.playSound(SoundManager.Ch.UI, "click");

		// The click does not check state itself. The button's interactable flag set in Build is
		// what gates it.
		QuestLogic2.doCompleteQuest2(curQuest, null);
	}
}
