/*
 * Yes/no confirmation popup: OnEnable reads a title, a detail, a yes action and an optional no
 * action from the popup data. Each button closes the popup before running its action, if there is
 * one.
 */
using UnityEngine;
using UnityEngine.UI;

public class DecisionPopup : MonoBehaviour
{

	public Text title;
	public Text detail;

	public Button btnOk;
	public Button btnNo;

	Popup basePopup;
	System.Action callback;
	System.Action callback2;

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

    // Use this for initialization
    void Start()
	{

	}

	void OnEnable()
	{
		object[] datas = basePopup.getData().data;

		string _ttl	= datas[0] as string;
		string _det	= datas[1] as string;

		title.text	= _ttl;
		detail.text = _det;

		// An as cast gives null for a wrong type, so that button then only closes the popup.
		callback 	= datas[2] as System.Action;
		// Reset on every opening so a no action from an earlier use does not carry over when only
		// three items are passed.
		callback2	= null;

		if(datas.Length  > 3)
		{
			callback2 = datas[3] as System.Action;
		}
		TextureLoader.loadComplete();
	}

	void onYes()
	{
		SoundManager.playSound(SoundManager.Ch.UI, "click");
		basePopup.closePopup();
		if(callback != null)
		{
			callback();
		}
	}

	void onNo()
	{
		SoundManager.playSound(SoundManager.Ch.UI, "click_back");
		basePopup.closePopup();
		if(callback2 != null)
		{
			callback2();
		}
	}
}
