/*
 * Awake wires the two buttons, and OnEnable fills the localized title and detail each time the
 * popup shows. Both buttons play a sound and close the sibling Popup component; only Yes then
 * sends PlayerLogic.reqGameExit.
 */
using UnityEngine;
using UnityEngine.UI;

// 게임 종료 팝업 : 확인하면 서버에 종료를 알리고 (PlayerLogic.reqGameExit) 게임을 끝낸다
public class ExitPopup : MonoBehaviour
{
	public Text title;
	public Text detail;

	public Button btnOk;
	public Button btnNo;

	Popup basePopup;

	void Awake()
	{
		basePopup = GetComponent<Popup>();

		btnOk.onClick.AddListener(()=>{
			onYes();
		});
		btnNo.onClick.AddListener(()=>{
			onNo();
		});
	}

	void OnEnable()
	{
		title.text	= L.get("ID_POPUP_EXIT_MSG_TITLE_NOTICE");
		detail.text = L.get("ID_POPUP_EXIT_MSG_DETAIL_NOTICE");

		TextureLoader.loadComplete();
	}

	void onYes()
	{
		SoundManager.playSound(SoundManager.Ch.UI, "click");
		basePopup.closePopup();
		PlayerLogic.reqGameExit();
	}

	void onNo()
	{
		SoundManager.playSound(SoundManager.Ch.UI, "click_back");
		basePopup.closePopup();
	}
}
