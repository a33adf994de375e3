/*
 * Shows one card-related chat message in a text field.
 */
using UnityEngine;
using UnityEngine.UI;

class CardLogSlot : MonoBehaviour{
	public Text textMsg;	//메세지

	public void Build( Chat chat )
	{
		textMsg.text = chat.getCardMsg();
	}
}
