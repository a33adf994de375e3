using UnityEngine;
using UnityEngine.UI;
using System.Text;

/// <summary>
/// 시련의탑 층 슬롯
/// </summary>
class TowerSlot : MonoBehaviour
{
	public Text textSeq;		// 층
	public Text textName;
	public Text textMedal;		// 클리어 보상 메달
	public Image imgSelect;		// 선택한 층
	public Image imgClear;		// 클리어한 층
	public Image imgLock;		// 잠긴 층
	public RawImage imgDoor;	// 닫힌 문
	public Animator aniDoor;	// 문 열림 연출

	private TowerInfoModel model;

	public void Clear()
	{
		textSeq.text = string.Empty;
		textName.text = string.Empty;
		textMedal.text = string.Empty;
		imgSelect.enabled = false;
		imgClear.enabled = false;
		imgLock.enabled = false;
		imgDoor.enabled = false;
		aniDoor.enabled = false;

		model = null;
	}

	/// <summary>
	/// 층 정보. curSeq : 페이지에서 선택한 층
	/// </summary>
	public void Build(TowerInfoModel info, int curSeq)
	{
		model = info;
		if (model == null)
		{
			return;
		}

		textSeq.text = L.get("ID_PAGE_TOWER_TITLE_NOTICE_IN", new string[] { model.seq.ToString() });
		textName.text = model.name;

		StringBuilder sb = new StringBuilder();
		sb.Append("x").Append(model.medal);
		textMedal.text = sb.ToString();

		imgSelect.enabled = (model.seq == curSeq);
		imgClear.enabled = isClear();
		imgLock.enabled = !isOpen();
	}

	// 클리어한 층
	bool isClear()
	{
		// STATUS_NONE means no floor is cleared. Otherwise every floor up to cur_seq counts as
		// cleared.
		PlayerTower pTower = TowerLogic.playerTower;
		if (pTower.status == TowerLogic.STATUS_NONE)
		{
			return false;
		}
		return model.seq <= pTower.cur_seq;
	}

	// 입장 가능한 층 (클리어한 층과 다음 층)
	bool isOpen()
	{
		PlayerTower pTower = TowerLogic.playerTower;
		if (pTower.status == TowerLogic.STATUS_NONE)
		{
			return false;
		}
		// The next floor is also open, e.g. cur_seq 3 opens floors 1 to 4.
		return model.seq <= pTower.cur_seq + 1;
	}

	/// <summary>
	/// 문 열기 : 새로 열린 층이면 연출 (tower_new_층 에 기록)
	/// </summary>
	public void openDoor()
	{
		if (model == null)
		{
			return;
		}

		// A closed floor shows the door image and never plays the open animation.
		if (!isOpen())
		{
			imgDoor.enabled = true;
			return;
		}

		imgDoor.enabled = false;

		StringBuilder sb = new StringBuilder();
		sb.Append("tower_new_").Append(model.seq);
		// GetInt returns 0 for a missing key, so the open animation plays once per floor on each
		// device.
		if (PlayerPrefs.GetInt(sb.ToString()) <= 0)
		{
			// Any positive value marks the floor as seen.
			PlayerPrefs.SetInt(sb.ToString(), 10);
			aniDoor.enabled = true;
			aniDoor.Rebind();
		}
	}

	/// <summary>
	/// 층 선택
	/// </summary>
	public void onClick()
	{
		// Clicks on locked or empty slots are ignored silently.
		if (model == null || !isOpen())
		{
			return;
		}

		SoundManager.playSound(SoundManager.Ch.UI, "click");
		if (TowerLogic.onSlotCallBack != null)
		{
			TowerLogic.onSlotCallBack(model.seq);
		}
	}
}
