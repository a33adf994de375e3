/*
 * Displays one received mail in a popup and offers delete and reply. On enable it looks up the
 * Popup and the scroll content once. It then takes a Mail from the first data element and writes
 * its title, sender, formatted date and body into the texts. Reply opens the mail_write popup with
 * the sender as its data, which that popup uses to prefill its sender field.
 */
using UnityEngine;
using UnityEngine.UI;

public class MailReadPopup : MonoBehaviour {
	private Popup basePopup;
	
	private System.Action callback;
	private Transform scrollContent;
    private RectTransform scrollRect;
	private Vector3 posPuzzle;
	
	public Text textTitle;
	public Text textSender;
	public Text textDate;
	public Text textDetail;
	
	private Mail mail;
	
	void onStart() {
		if (basePopup == null) {
			basePopup = GetComponent<Popup>();
		}
		if (scrollContent == null) {
			// The path is resolved once and cached; its RectTransform is what scrollUpdate
			// resizes.
			scrollContent = transform.Find("스크롤/마스크/내용");
			scrollRect = scrollContent.GetComponent<RectTransform>();
			posPuzzle = new Vector3(scrollContent.transform.position.x, scrollContent.transform.position.y, scrollContent.transform.position.z);
		}
	}
	
	void OnEnable() {
		onStart();
		object[] data = basePopup.getData().data;
		mail = data[0] as Mail;
		Build(mail);
    }
	
    void Build(Mail mail) {
        if (mail == null) {
            return;
        }
        BuildMail(mail);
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
	
	private void BuildMail(Mail mail) {		
		if (mail == null) {
			return;
		}
		textTitle.text = mail.title;
		textSender.text = mail.sender;
        textDetail.text = mail.detail;
        textDate.text = ClientTime.getTimeToStr(mail.mail_at);
		scrollUpdate();
    }

	private void scrollUpdate() {
        float h = 0.0f;
        // Sets the content height to a fixed 500 units and keeps the current width.
        scrollRect.sizeDelta = new Vector2(scrollRect.sizeDelta.x, h + 500.0f);
    }
	
	
	public void deleteOne() {
		if (mail == null) {
			return;
		}
		SoundManager.playSound(SoundManager.Ch.UI, "click");
		// The popup closes right after the delete request, without waiting for a reply.
		MailLogic.doDelOne(mail);
		onClose();
	}
	
    public void writeMail() {
		if (mail == null) {
			return;
		}
		SoundManager.playSound(SoundManager.Ch.UI, "click");
		GameView.loadPopupSimple("mail_write", mail.sender);
    }
}
