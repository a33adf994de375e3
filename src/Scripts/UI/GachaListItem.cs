/*
 * Shows one gacha entry and an optional extra gacha tied to it, with each price, its cost icon and
 * a countdown to the next free draw. The owner calls Clear, then setData, Build and optionally
 * Build2. Build hooks updateTime as the tick callback of the shared free timer picked by the
 * model's free_type, and Clear unhooks it before dropping the models. The buttons pass the stored
 * model's id to GachaLogic.gacha.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 뽑기 리스트 아이템 (뽑기 하나 + 추가 뽑기 버튼)
/// </summary>
public class GachaListItem : MonoBehaviour
{
	public RawImage imgGacha;
	public Text textName;
	public Text textDesc;
	public Text textTime;

	// 뽑기 버튼
	public Button btnGacha;
	public Text textPrice;
	public Image imgCostCash;
	public Image imgCostPoint;

	// 추가 뽑기 버튼 (add_id 로 묶인 뽑기)
	public GameObject objAdd;
	public Text textPrice2;
	public Image imgCostCash2;
	public Image imgCostPoint2;

	private GachaModel model;
	private GachaModel addModel;

	/// <summary>
	/// Resets every field so a reused item shows nothing from its previous gacha.
	/// </summary>
	public void Clear()
	{
		imgGacha.enabled = false;
		textName.text = string.Empty;
		textDesc.text = string.Empty;
		textTime.text = string.Empty;
		textPrice.text = string.Empty;
		imgCostCash.enabled = false;
		imgCostPoint.enabled = false;

		textPrice2.text = string.Empty;
		imgCostCash2.enabled = false;
		imgCostPoint2.enabled = false;
		if (objAdd.activeSelf)
		{
			objAdd.SetActive(false);
		}

		// The timer is unhooked while model is still set, because getFreeTimer reads
		// model.free_type and would throw on a null model.
		if (model != null)
		{
			RemainTimer timer = getFreeTimer();
			if (timer != null)
			{
				timer.setTickCallback(null);
			}
		}

		model = null;
		addModel = null;
	}

	public void setData(GachaModel model)
	{
		this.model = model;
	}

	/// <summary>
	/// 뽑기 표시
	/// </summary>
	public void Build()
	{
		if (model == null)
		{
			return;
		}

		textName.text = model.name;
		textDesc.text = model.desc;

		TextureLoader.reqCount++;
		TextureLoader.request("COMMON", model.image, ImageLoader.procImgMain, imgGacha, "png");

		buildPrice(model, textPrice, imgCostCash, imgCostPoint);

		// 무료 뽑기
		if (isFree())
		{
			// The free label overwrites the price text that buildPrice just wrote; the cost icon
			// is left as buildPrice set it.
			textPrice.text = L.get("ID_PAGE_GACHA_MSG_FREE_BTN");
		}

		RemainTimer timer = getFreeTimer();
		if (timer != null)
		{
			timer.setTickCallback(updateTime);
		}
		// Called once directly so the time is filled in without waiting for the first tick.
		updateTime();
	}

	/// <summary>
	/// 추가 뽑기 (add_id 가 이 뽑기인 것)
	/// </summary>
	public void Build2(GachaModel addModel)
	{
		this.addModel = addModel;
		if (addModel == null)
		{
			return;
		}

		objAdd.SetActive(true);
		buildPrice(addModel, textPrice2, imgCostCash2, imgCostPoint2);
	}

	/// <summary>
	/// Any costType other than "point", including null, shows the cash icon.
	/// </summary>
	void buildPrice(GachaModel gacha, Text text, Image imgCash, Image imgPoint)
	{
		text.text = Number.commaInt(gacha.value);
		if (gacha.costType == "point")
		{
			imgPoint.enabled = true;
			imgCash.enabled = false;
		}
		else
		{
			imgPoint.enabled = false;
			imgCash.enabled = true;
		}
	}

	// 튜토리얼 뽑기 또는 무료 횟수가 남은 뽑기
	bool isFree()
	{
		// A tutorial value of zero or below makes every gacha free, whatever the free counts are.
		if (PlayerData.player.tutorial <= 0)
		{
			return true;
		}

		PlayerGacha pGacha = GachaData.getPlayerGacha();
		if (pGacha == null)
		{
			return false;
		}

		// A free_type other than 1 or 2 never counts as free outside the tutorial.
		if (model.free_type == 1)
		{
			return pGacha.free1 > 0;
		}
		else if (model.free_type == 2)
		{
			return pGacha.free2 > 0;
		}

		return false;
	}

	RemainTimer getFreeTimer()
	{
		if (model.free_type == 1)
		{
			return GachaData.gacha1FreeTimer;
		}
		else if (model.free_type == 2)
		{
			return GachaData.gacha2FreeTimer;
		}
		return null;
	}

	// 다음 무료 뽑기까지 남은 시간
	void updateTime()
	{
		if (model == null)
		{
			return;
		}

		RemainTimer timer = getFreeTimer();
		// The countdown is blanked when there is no timer, the timer has run out, or a draw is
		// already free.
		if (timer == null || timer.count <= 0 || isFree())
		{
			textTime.text = string.Empty;
			return;
		}

		int count = timer.count;
		// For count 3725: hour 1, remain 125, min 2, sec 5; hours are not wrapped at 24, so 90000
		// gives hour 25.
		int hour = count / 3600;
		int remain = count % 3600;
		int min = remain / 60;
		int sec = remain % 60;
		textTime.text = Number.TwoDigitInt(hour) + ":" + Number.TwoDigitInt(min) + ":" + Number.TwoDigitInt(sec);
	}

	/// <summary>
	/// 뽑기 버튼
	/// </summary>
	public void onClickGacha()
	{
		if (model == null)
		{
			return;
		}

		SoundManager.playSound(SoundManager.Ch.UI, "click");
		GachaLogic.gacha(model.id);
	}

	/// <summary>
	/// 추가 뽑기 버튼
	/// </summary>
	public void onClickGacha2()
	{
		if (addModel == null)
		{
			return;
		}

		SoundManager.playSound(SoundManager.Ch.UI, "click");
		GachaLogic.gacha(addModel.id);
	}

	/// <summary>
	/// 뽑기 상세 (확률 안내)
	/// </summary>
	public void onClickDetail()
	{
		// Does nothing unless detail_link is non-empty; the link goes through Value.getValueString
		// before the popup gets it.
		if (model == null || model.detail_link == null || model.detail_link.Length <= 0)
		{
			return;
		}

		SoundManager.playSound(SoundManager.Ch.UI, "click");
		GameView.loadPopupSimple("gacha_detail", new object[] { Value.getValueString(model.detail_link) });
	}
}
