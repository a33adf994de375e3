/*
 * Name entry page: the background image is requested on the first enable only, and the input field
 * is emptied on each enable and disable. onClick rejects empty text with a notice, otherwise
 * passes the name to PlayerLogic.doMakeName with Clear as its callback.
 */
using UnityEngine;


using UnityEngine.UI;



public class Page_Name : MonoBehaviour
{
    public InputField InputName;
	public RawImage imgMainBg;

	/// <summary>
	/// Set after the first background request so later enables do not request it again.
	/// </summary>
	private bool chk = false;

    void Start()
    {
    }
    private void OnEnd()
    {
    }

    private void Clear()
    {
        InputName.text = string.Empty;
    }

    private void OnEnable()
    {
		if (!chk) 
		{
			TextureLoader.request("BG", "bg19", ImageLoader.procImgMain, imgMainBg, "jpg");
			imgMainBg.enabled = true;
			chk = true;
		}
		
        Clear();
        Build();
    }

    private void OnDisable()
    {
        Clear();
    }

    public void Build()
    {
    }


    public void onClick()
    {
		SoundManager.playSound(SoundManager.Ch.UI, "click");
		if(InputName.text==null || InputName.text.Length <=0)
		{
			GameView.loadNotice(L.get("ID_COMMON_CONST_MSG_GAME_ID_ERROR"));
			return;
		}
        Log.i("doMakeName chk = " + InputName.text);
		
		// Clear is passed so the field empties when the call completes.
		PlayerLogic.doMakeName(InputName.text, Clear);
    }
}
