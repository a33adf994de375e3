/*
 * Registers a popup object with GameView and plays its scale-in animation. The normal path is
 * onPopupLoadStart, which hides the popup and subscribes to GameView.loadingCallBack. When that
 * callback fires, onPopupLoadEnd shows the cover and runs the tween in mode 1, ending in
 * completeMove, which unsubscribes, calls popupLoadLastCallback and re-enables opening.
 * onPopupLoadOnly runs the tween in mode 0, which only re-enables opening.
 */
using UnityEngine;
using System.Collections;

public class Popup : MonoBehaviour {
    public string key;
    public int type;

    GameView.ViewData data;
    CanvasGroup group;

    void Awake()
    {
        // Type 1 registers as a base popup and any other value as a main popup, and the same type
        // is later passed to unloadPopup.
        if (type == 1)
        {
            data = GameView.registerBasePopup(this.gameObject, key);
        }
        else
        {
            data = GameView.registerMainPopup(this.gameObject, key);
        }

        // Keys "#cover" and "#pool" get no CanvasGroup, so group stays null and both alpha changes
        // are skipped for them.
        if (!(key.Equals("#cover") || key.Equals("#pool")))
        {
            group = base.gameObject.AddComponent<CanvasGroup>();
        }
    }

    public void closePopup()
    {
        GameView.unloadPopup(type);
    }

    public GameView.ViewData getData()
    {
        return data;
    }

    public void onPopupLoadStart()
    {
        if (null != group)
        {
            group.alpha = 0.0f;    
        }

        // This subscription is removed only in completeMove, at the end of the mode 1 tween.
        GameView.loadingCallBack += onPopupLoadEnd;
    }
    
    public void onPopupLoadOnly()
    {
        StartCoroutine(onStartPopupTween(0));
    }

	/// <summary>
	/// The scale grows from 0.5 toward 1.2 over about 0.2 s (factor 5, adding 0.7 in total), then
	/// shrinks to 1.0 over about 0.14 s (factor 7, removing 0.2). Both phases use deltaTime, so
	/// their length does not depend on frame rate.
	/// </summary>
	IEnumerator onStartPopupTween(int mode)
	{
		RectTransform trans = gameObject.GetComponent<RectTransform>();

		float incValue = 0.7f;
		float tmpNum = 0;
		float factor = 5f;

		Vector3 curVector = new Vector3(0.5f, 0.5f, 0.5f);
		trans.localScale = curVector;

		float curValue = 0.5f;
		while (tmpNum < 1f)
		{
			tmpNum += Time.deltaTime * factor;
			curValue += Time.deltaTime * incValue * factor;

			if (curValue >= 1.2f)
			{
				curValue = 1.2f;
			}

			curVector.x = curValue;
			curVector.y = curValue;
			curVector.z = curValue;

			trans.localScale = curVector;

			yield return null;
		}

		// The last frame can stop short of the target, so the scale is snapped to exactly 1.2
		// before the shrink phase.
		curVector.x = 1.2f;
		curVector.y = 1.2f;
		curVector.z = 1.2f;
		
		trans.localScale = curVector;
		
		tmpNum = 0;
		incValue = 0.2f;

		curValue = 1.2f;
		factor = 7f;

		while (tmpNum < 1f)
		{
			tmpNum += Time.deltaTime * factor;
			curValue -= Time.deltaTime * incValue * factor;

			if (curValue <= 1f)
			{
				curValue = 1f;
			}
			
			curVector.x = curValue;
			curVector.y = curValue;
			curVector.z = curValue;

			trans.localScale = curVector;

			yield return null;
		}

		curVector.x = 1.0f;
		curVector.y = 1.0f;
		curVector.z = 1.0f;
		
		trans.localScale = curVector;

		// Mode 1 ends with completeMove and mode 0 ends with completeMoveSimple.
		if (mode == 1)
		{
			completeMove();
		}
		else
		{
			completeMoveSimple();
		}
        
        yield return null;
	}

    public void onPopupLoadEnd()
    {
        GameView.showPopupMainCover();
        if (null != group)
        {
            group.alpha = 1.0f;
        }

		StartCoroutine(onStartPopupTween(1));
    }

	void completeMoveSimple()
	{
		GameView.enableOpenPopup();
	}

    void completeMove()
    {
        GameView.loadingCallBack -= onPopupLoadEnd;
        if (null != GameView.popupLoadLastCallback)
        {
            GameView.popupLoadLastCallback();
        }
        GameView.enableOpenPopup();
    }
}
