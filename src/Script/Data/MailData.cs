/*
 * Keeps the player's mail in two dictionaries keyed by mail id, one for normal mail and one for
 * reward mail, along with total and unread counters for each. The list setters merge a batch,
 * recount from that batch and raise onMailUpdater. CalMailCount recounts from the stored
 * dictionary instead. callViewMail forwards a mail to the viewer callback, if one is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class MailData {
	private static Dictionary<int, Mail> mailNormalDict = new Dictionary<int, Mail>();
	private static Dictionary<int, Mail> mailRewardDict = new Dictionary<int, Mail>();
	public static Action callback = null;
	public static Action<Mail> callbackViewMail = null;
	/// <summary>
	/// Unread counts count mails with read_chk of zero or below; the totals count all mails.
	/// </summary>
	public static int remainNormal = 0;
	public static int remainReward = 0;
	public static int totalNormal = 0;
	public static int totalReward = 0;

	public static event Action onMailUpdater = null;
	public static void mailUpdate(){
		if(onMailUpdater != null){
			onMailUpdater();
		}
	}

	public static void setMailListNormal(ArrayList data, bool isFirst = false)
	{
		if(isFirst){
			mailNormalDict.Clear();
		}
		if(data == null)
			return;

		// The counters are reset only for non-null data and then count this batch alone, not mails
		// kept from earlier loads.
		remainNormal = 0;
		totalNormal = 0;

		foreach(var item in data)
		{
			Mail tModel = item as Mail;
			if( tModel.read_chk <= 0 )
				remainNormal++;
			
			totalNormal++;
			setMailOneNormal(tModel);
		}

		mailUpdate();
	}

	/// <summary>
	/// Inserts or replaces by id without touching the counters; CalMailCount brings them back in
	/// line.
	/// </summary>
	public static void setMailOneNormal(Mail mail, bool update = false){
		if(mailNormalDict.ContainsKey(mail.id))
			mailNormalDict[mail.id] = mail;
		else
			mailNormalDict.Add(mail.id, mail);

		if(update)
			mailUpdate();
	}

	public static void setMailListReward(ArrayList data, bool isFirst = false)
	{
		if(isFirst){
			mailRewardDict.Clear();
		}
		if(data == null)
			return;

		totalReward = 0;
		remainReward = 0;

		foreach(var item in data)
		{
			Mail tModel = item as Mail;
			if( tModel.read_chk <= 0 )
				remainReward++;
			
			totalReward++;
			setMailOneReward(tModel);
			
		}

		mailUpdate();
	}

	public static void setMailOneReward(Mail mail, bool update = false){
		if(mailRewardDict.ContainsKey(mail.id))
			mailRewardDict[mail.id] = mail;
		else
			mailRewardDict.Add(mail.id, mail);

		if(update)
			mailUpdate();
	}

	/// <summary>
	/// Type 1 is reward mail and type 2 is normal mail; any other value leaves tDict null, and the
	/// foreach throws.
	/// </summary>
	public static void CalMailCount(int type){
		Dictionary<int, Mail> tDict = null;
		if(type == 1){
			tDict = mailRewardDict;
		}else if(type == 2){
			tDict = mailNormalDict;
		}
		int tTotal=0;
		int tRemain = 0;
		foreach(Mail tModel in tDict.Values){
			if( tModel.read_chk <= 0 )
				tRemain++;
			tTotal++;
		}

		if(type == 1){
			totalReward = tTotal;
			remainReward = tRemain;
		}else if(type == 2){
			totalNormal = tTotal;
			remainNormal = tRemain;
		}
	}

	public static List<Mail> getNormalMailList(){
		List<Mail> retVo = new List<Mail>(mailNormalDict.Values);
		return retVo;
	}

	public static List<Mail> getRewardMailList(){
		List<Mail> retVo = new List<Mail>(mailRewardDict.Values);
		return retVo;
	}
	

	/// <summary>
	/// Mail types match CalMailCount; removal leaves the counters unchanged and raises no update.
	/// </summary>
	public static void deleteOneMail(int mailType, int mailId){
		if(mailType == 1){
			if(mailRewardDict.ContainsKey(mailId))
				mailRewardDict.Remove(mailId);
		}else if(mailType == 2){
			if(mailNormalDict.ContainsKey(mailId))
				mailNormalDict.Remove(mailId);
		}
	}

	public static void callViewMail(Mail mail){
		if(callbackViewMail != null)
			callbackViewMail(mail);
	}
}
