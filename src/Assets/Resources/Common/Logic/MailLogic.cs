/*
 * Sends mail requests to the server and applies each reply to the shared mail store and the view.
 * Every request method shows a loading indicator and names a static handler. Each handler removes
 * the indicator and returns early when GameData.chkErrorMsg reports an error. Delete and write
 * keep the request's mail id, type or callback in static fields until the reply arrives.
 */
using UnityEngine;
using System;
using System.Collections;

public class MailLogic
{
	/// <summary>
	/// Type and id of the mail in the latest doDelOne call. deleteMailLoaded uses them to remove
	/// that mail locally, and they are reset to 0 only on success.
	/// </summary>
	private static int deleteReqMailType = 0;
	private static int deleteReqMail = 0;
	/// <summary>
	/// Callback from doWriteMail, handed to the success popup and then cleared.
	/// </summary>
	private static Action writeSuccessCalback;
	
	/// <summary>
	/// Like reqMailListNormal, but opens post_main only after the list is stored.
	/// </summary>
	public static void reqMailPopup()
	{
		Comm.request("mail/MailList", "type=2", loadNormalMailPopup);
		GameView.addLoading();
	}
	static void loadNormalMailPopup(Response res)
	{
		GameView.removeLoading();
		if(GameData.chkErrorMsg(res)) return;
		
		//load mail list
		if (res.data.ContainsKey("mail_list")) MailData.setMailListNormal(res.data["mail_list"] as ArrayList);
		
		GameView.loadPopupSimple("post_main");
	}
	
	public static void reqMailListNormal()
	{
		Comm.request("mail/MailList", "type=2", loadNormalMail);
		GameView.addLoading();
	}
	static void loadNormalMail(Response res)
	{
		GameView.removeLoading();
		if(GameData.chkErrorMsg(res)) return;
		
		//load mail list
		if (res.data.ContainsKey("mail_list")) MailData.setMailListNormal(res.data["mail_list"] as ArrayList);
	}
		
	public static void reqMailListReward() 
	{
		Comm.request("mail/MailList", "type=1", loadRewardMail);
		GameView.addLoading();
	}
	static void loadRewardMail(Response res)
	{
		GameView.removeLoading();
		if(GameData.chkErrorMsg(res)) return;
		
		//load mail list
		if (res.data.ContainsKey("mail_list")) MailData.setMailListReward(res.data["mail_list"] as ArrayList);
	}
	
	public static void doDelOne(Mail mail)
	{
		deleteReqMail = mail.id;
		deleteReqMailType = mail.type;
		Comm.request ("mail/doDelOne", "mail_id=" + mail.id, deleteMailLoaded);
		GameView.addLoading();
	}
	static void deleteMailLoaded(Response res)
	{
		GameView.removeLoading();
		if(GameData.chkErrorMsg(res)) return;
		
		// Counts are recomputed only after the removal, and listeners are notified after that.
		MailData.deleteOneMail(deleteReqMailType, deleteReqMail);
		MailData.CalMailCount(deleteReqMailType);
		MailData.mailUpdate();
		deleteReqMail = 0;
		deleteReqMailType = 0;
	}
	
	public static void doWriteMail(string sender, string title, string detail, Action callback)
	{
		writeSuccessCalback = callback;
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		// URL-escaping keeps an & or = inside a value from splitting the form string into extra
		// fields.
		sb.Append("receiver=").Append(WWW.EscapeURL(sender)).Append("&")
		  .Append("title=").Append(WWW.EscapeURL(title)).Append("&")
		  .Append("msg=").Append(WWW.EscapeURL(detail));
		Comm.request ("mail/doSendMail", sb.ToString (), mailWriteLoaded);
		GameView.addLoading();
	}
	static void mailWriteLoaded(Response res)
	{
		GameView.removeLoading();
		if(GameData.chkErrorMsg(res)) return;
		
		PlayerData.set(res.data["player"] as Player);
		GameView.loadPopupSimple ("Base", L.get("ID_COMMON_CONST_MSG_POST_WRITE_SEND_SUCCESS_TITLE"), L.get("ID_COMMON_CONST_MSG_POST_WRITE_SEND_SUCCESS_DESC"), writeSuccessCalback);
		writeSuccessCalback = null;
	}
	
	public static void doReadOne(Mail mail)
	{
		Comm.request ("mail/doRead", "mail_id=" + mail.id, readLoaded);
		GameView.addLoading();
	}
	static void readLoaded(Response res)
	{
		GameView.removeLoading();
		if(GameData.chkErrorMsg(res)) return;
		
		// The returned mail replaces the local copy before its type is recounted and the view
		// callback opens it.
		Mail m = res.data["mail"] as Mail;
		MailData.setMailOneNormal(m);
		MailData.CalMailCount(m.type);
		MailData.mailUpdate();
		MailData.callbackViewMail(m);
	}
	
	public static void doGetRewardOne(Mail mail)
	{
		Comm.request ("mail/dpGetRewardOne", "mail_id=" + mail.id, rewardOneLoaded);
		GameView.addLoading();
	}
	static void rewardOneLoaded(Response res)
	{
		GameView.removeLoading();
		if(GameData.chkErrorMsg(res)) return;
		
		Mail m = res.data["mail"] as Mail;
		// The claimed mail is removed by the id and type in the reply before the rewards are
		// processed.
		MailData.deleteOneMail(m.type, m.id);
		MailData.CalMailCount(m.type);
		MailData.mailUpdate();
		RewardManager.procRewardManager (res.data, 1);
	}
	
	public static void doGetRewardAll()
	{
		Comm.request ("mail/doRewardAll", string.Empty, rewardAllLoaded);
		GameView.addLoading();
	}
	static void rewardAllLoaded(Response res)
	{
		GameView.removeLoading();
		if(GameData.chkErrorMsg(res)) return;
		
		if(res.data.ContainsKey("mail_list"))
		{
			// Only the type 1 count is recomputed here. Rewards are processed even when no
			// mail_list is returned.
			foreach(Mail m in res.data["mail_list"] as ArrayList)
			{
				MailData.deleteOneMail(m.type, m.id);
			}
			MailData.CalMailCount(1);
			MailData.mailUpdate();
		}
		RewardManager.procRewardManager (res.data, 10);
	}
}
