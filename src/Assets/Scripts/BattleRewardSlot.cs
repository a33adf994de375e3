/*
 * Shows one war grade's reward row. Both grade icons get the same grade, and the texts join
 * localized fragments with reward_grade and medal. Build activates the icons even for a null
 * warGrade, and in that case leaves the texts empty.
 */
using UnityEngine;
using UnityEngine.UI;
using Hashtable = System.Collections.Hashtable;


class BattleRewardSlot : MonoBehaviour
{
	public BattleGradeIcon icon1;
	public BattleGradeIcon icon2;
	public Text textPreReward;
	public Text textAfterReward;

	public void OnClear()
	{
		textPreReward.text = string.Empty;
		textAfterReward.text = string.Empty;
	}

	public void OnStart()
	{

	}

	public void Build( WarGrade warGrade )
	{
		OnClear();
		icon1.gameObject.SetActive( true );
		icon2.gameObject.SetActive( true );

		if( warGrade != null )
		{
			icon1.Build( warGrade.grade );
			icon2.Build( warGrade.grade );

			textPreReward.text = L.get( "ID_COMMON_CONST_MSG_BATTLE_REWARD_PRE1" ) + warGrade.reward_grade + L.get( "ID_COMMON_CONST_MSG_BATTLE_REWARD_PRE2" );
			textAfterReward.text = L.get( "ID_COMMON_CONST_MSG_BATTLE_REWARD_AFTER1" ) + warGrade.medal;
		}
	}

	public void OnEnd()
	{

	}
}
