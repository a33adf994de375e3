/*
 * Collects a sender, a title and a body for a new mail and submits them. On enable it clears the
 * three input fields. If the popup data holds a string, it prefills the sender field with it, as
 * the read popup does when replying. onOK checks the fields in the order sender, title, body and
 * shows an error popup for the first empty one. Only when all three are filled does it send the
 * mail, with onClose as the completion callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class MailWritePopup : MonoBehaviour {
	private Popup basePopup;
	
	private System.Action callback;
	private Transform scrollContent;
    private RectTransform scrollRect;
	private Vector3 posPuzzle;
	
	public InputField inputTitle;
	public InputField inputSender;
	public InputField inputDetail;
	
    /// <summary>
    /// Prefill value from the popup data; it is null when there is no data or the first element is
    /// not a string.
    /// </summary>
    private string sender;

	private void onClear() {
        inputTitle.text = string.Empty;
        inputSender.text = string.Empty;
        inputDetail.text = string.Empty;
    }

	void onStart() {
		if (basePopup == null) {
			basePopup = GetComponent<Popup>();
		}
		if (scrollContent == null) {
			scrollContent = transform.Find("스크롤/마스크/내용");
			scrollRect = scrollContent.GetComponent<RectTransform>();
			posPuzzle = new Vector3(scrollContent.transform.position.x, scrollContent.transform.position.y, scrollContent.transform.position.z);
		}
	}
	
	void OnEnable() {
		onStart();
		object[] data = basePopup.getData().data;
        onClear();
        // Empty or missing data leaves sender null, and 'as' also turns a non-string first element
        // into null, so the field stays empty.
        if (data != null && data.Length > 0) {
		    sender = data[0] as string;
        } else {
            sender = null;
        }
		Build();
    }
	
    void Build() {
        if(sender != null) {
            inputSender.text = sender;
        }
		
		TextureLoader.loadComplete();
    }
	
    
    public void onOK() {
        // Only the first empty field is reported; with both sender and title empty, only the
        // sender error shows.
        if (inputSender.text == null || inputSender.text.Length <= 0) {
            GameView.loadPopupSimple("Base", L.get("ID_COMMON_CONST_MSG_POPUP_TITLE_ERROR_NAME"), L.get("ID_COMMON_CONST_MSG_POST_WRITE_ERROR_SENDER"), null);
            return;
        }
        if (inputTitle.text == null || inputTitle.text.Length <= 0) {
            GameView.loadPopupSimple("Base", L.get("ID_COMMON_CONST_MSG_POPUP_TITLE_ERROR_NAME"), L.get("ID_COMMON_CONST_MSG_POST_WRITE_ERROR_TITLE"), null);
            return;
        }
        if (inputDetail.text == null || inputDetail.text.Length <= 0) {
            GameView.loadPopupSimple("Base", L.get("ID_COMMON_CONST_MSG_POPUP_TITLE_ERROR_NAME"), L.get("ID_COMMON_CONST_MSG_POST_WRITE_ERROR_DETAIL"), null);
            return;
        }
        // onClose is the completion callback, so the popup stays open until the send request
        // finishes.
        MailLogic.doWriteMail(inputSender.text, inputTitle.text, inputDetail.text, onClose);
    }
    
    public void onClose() {
		SoundManager.playSound(SoundManager.Ch.UI, "click_back");
        onEnd();
		if (callback != null) {
			callback();
		}
        basePopup.closePopup();
    }
    
	private void onEnd() {
	}
	
	private void BuildMail() {		
    }

	private void scrollUpdate() {
        float h = 0.0f;
        // Sets the content height to a fixed 500 units and keeps the current width.
        scrollRect.sizeDelta = new Vector2(scrollRect.sizeDelta.x, h + 500.0f);
    }
	
	
}
