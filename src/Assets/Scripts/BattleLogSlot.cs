/*
 * Shows one battle log record: the opponent's card, grade icon, name, guild and best grade, plus
 * one of four result images chosen from the win and attack flags. Build does nothing for a null
 * record, so the slot keeps whatever it showed before.
 */
using UnityEngine;
using UnityEngine.UI;
using Hashtable = System.Collections.Hashtable;


class BattleLogSlot : MonoBehaviour
{
	public RawImage imgCard;
	public BattleGradeIcon icon1;
	public Text textName;
	public Text textGuild;
	public Text textMaxGrade;
	public RawImage imgAtkWin;
	public RawImage imgAtkLose;
	public RawImage imgDefWin;
	public RawImage imgDefLose;
	public Text textResult;

	public void Clear()
	{
		imgCard.enabled = false;
		imgAtkWin.enabled = false;
		imgAtkLose.enabled = false;
		imgDefWin.enabled = false;
		imgDefLose.enabled = false;

		// textResult is not emptied here, so a cleared slot still shows the previous result text.
		textName.text = string.Empty;
		textGuild.text = string.Empty;
		textMaxGrade.text = string.Empty;
	}

	public void Build( WarRecord record )
	{
		if( record != null )
		{
			string cardName = record.oppo_player_image;

			// A null or empty image name falls back to a fixed card image, so the request always
			// has a name.
			if( cardName == null || cardName.Length <= 0 )
			{
				cardName = "tian_feng";
			}

			imgCard.enabled = true;
			TextureLoader.request( "CardBase",cardName,ImageLoader.procImgMain,imgCard,"png" );

			icon1.Build( record.oppo_grade );

			textName.text = record.oppo_player_name;
			textGuild.text = record.getGuildName();
			textMaxGrade.text = L.get( "ID_COMMON_CONST_MSG_BATTLE_MAX_GRADE" ) + record.oppo_best_grade;

			// Only is_win == 1 counts as a win, and any other value is a loss. Likewise, only
			// is_attack == 1 counts as an attack. Example: is_win 0 with is_attack 1 enables
			// imgAtkLose alone and wraps the text in a rich-text color tag.
			if( record.is_win == 1 )
			{
				if( record.is_attack == 1 )
				{
					imgAtkWin.enabled = true;
					imgAtkLose.enabled = false;
					imgDefWin.enabled = false;
					imgDefLose.enabled = false;
					textResult.text = L.get( "ID_COMMON_CONST_MSG_BATTLE_LOG_ATK" ) + " " + L.get( "ID_COMMON_CONST_MSG_BATTLE_LOG_WIN" );
				}
				else
				{
					imgAtkWin.enabled = false;
					imgAtkLose.enabled = false;
					imgDefWin.enabled = true;
					imgDefLose.enabled = false;
					textResult.text = L.get( "ID_COMMON_CONST_MSG_BATTLE_LOG_DEF" ) + " " + L.get( "ID_COMMON_CONST_MSG_BATTLE_LOG_WIN" );
				}
			}
			else
			{
				if( record.is_attack == 1 )
				{
					imgAtkWin.enabled = false;
					imgAtkLose.enabled = true;
					imgDefWin.enabled = false;
					imgDefLose.enabled = false;
					textResult.text = "<color=#7c0a0a>" + L.get( "ID_COMMON_CONST_MSG_BATTLE_LOG_ATK" ) + " " + L.get( "ID_COMMON_CONST_MSG_BATTLE_LOG_LOSE" ) + " </color>";
				}
				else
				{
					imgAtkWin.enabled = false;
					imgAtkLose.enabled = false;
					imgDefWin.enabled = false;
					imgDefLose.enabled = true;
					textResult.text = "<color=#7c0a0a>" + L.get( "ID_COMMON_CONST_MSG_BATTLE_LOG_DEF" ) + " " + L.get( "ID_COMMON_CONST_MSG_BATTLE_LOG_LOSE" ) + " </color>";
				}
			}
		}
	}
}
