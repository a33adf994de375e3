/*
 * Splits a quest's message on '|' and hands the parts out as a queue with the player's name filled
 * in. procMsg must run first; before it runs, getMsgQueue returns null.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;

internal class ScriptQuestModel : Bean {
	public int id;
	public string image;
	public string msg;
	
	private List<string> msgList;
	private Queue<string> msgQueue;

	public static void init() {
		setBeanFieldData("scriptQuestModel", typeof(ScriptQuestModel), new List<string>() {
			"id",
			"image",
			"msg"
		});
	}

	public void procMsg() {
		msgList = new List<string>();

		// "A|B|C" gives three messages; a null or empty msg leaves the list empty.
		if (msg != null && msg.Length > 0) {
			string[] msgs = Regex.Split(msg, "[|]");
			foreach (string item in msgs) {
				msgList.Add(item);
			}
		}
	}
	
	public Queue<string> getMsgQueue() {
		msgQueue = new Queue<string>();
		
		if (msgList == null || msgList.Count <= 0) {
			return null;
		}
		
		foreach (string item in msgList) {
			// Replaces every "$0" with PlayerData.player.name. A new queue is built on each call,
			// so dequeuing from one does not affect later calls.
			msgQueue.Enqueue(item.Replace("$0", PlayerData.player.name));
		}
		
		return msgQueue;
	}
}
