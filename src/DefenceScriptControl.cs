/*
 * Keeps the static list of spawn groups built from the map's generation script. Each check
 * switches groups on or off by castle hit points, elapsed time and group conditions, then gathers
 * the cards the active groups produce. prepare or init must run before check, because both replace
 * the shared static list and dictionary.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class DefenceScriptControl
{
	private static List<GenGroup> groupList = new List<GenGroup>();
	public static Dictionary<DUnit, GenGroup> unitGroup;

	public DefenceScriptControl()
	{
	}

	public void init()
	{
		groupList = new List<GenGroup>();
		groupList.Clear();
		unitGroup = new Dictionary<DUnit, GenGroup>();
		unitGroup.Clear();
	}
	
	public static List<GenGroup> getGroupList()
	{
		return groupList;
	}
	
	/// <summary>
	/// Returns the genCount of the last group whose groupId equals id, or -1 when no group matches
	/// or the list is empty.
	/// </summary>
	public static int getGroupGenCountById( int id )
	{
		int result = -1;
		if( groupList.Count > 0 ) {
			for ( int i = 0 ; i < groupList.Count ; i++ ) {
				if( groupList[i].groupId == id ) {
					result = groupList[i].genCount;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Returns null, not an empty list, when no active group yields a card in this call. A group
	/// switched on during this call is asked for a card in the same call.
	/// </summary>
	public static List<DefenceCard> check(float time)
	{
		List<DefenceCard> result = null;
		foreach (GenGroup gg in groupList) {
			if( gg.isActive ) {
				bool deactiveFlag = false;
				bool allTriggerFlag = false;

				bool tempHpFlag = false;
				bool tempTimeFlag = false;
				bool tempCondFlag = false;

				// A full group or an exhausted stock (entryStock 0) always deactivates. Otherwise
				// the group deactivates only when each trigger type is either missing from
				// firstValueDic or currently false.
				if( gg.curNum >= gg.maxNum ) 
				{	
					deactiveFlag = true;
				}

				// Castle hit points are passed as a whole percentage, so a ratio of 0.456 floors
				// to 45.
				if( gg.firstValueDic.ContainsKey(GenGroup.TriggerType.Hp) && 
				    !gg.checkActiveCond( GenGroup.TriggerType.Hp, (float)(int)Mathf.Floor(DefenceMain.base2.castle.hp / DefenceMain.base2.castle.maxHp * 100f) ) )
				{
					tempHpFlag = true;
				}

				if( !gg.checkActiveCond( GenGroup.TriggerType.Time, time ) ) 
				{
					tempTimeFlag = true;
				}

				if( !gg.checkActiveCond( GenGroup.TriggerType.GroupCond, time ) )
				{
					tempCondFlag = true;
				}

				if( !gg.firstValueDic.ContainsKey( GenGroup.TriggerType.Hp ) )
				{
					tempHpFlag = true;
				}
				
				if( !gg.firstValueDic.ContainsKey( GenGroup.TriggerType.Time ) )
				{
					tempTimeFlag = true;
				}
				
				if( !gg.firstValueDic.ContainsKey( GenGroup.TriggerType.GroupCond ) )
				{
					tempCondFlag = true;
				}

				if( gg.entryStock == 0 ) 
				{	
					deactiveFlag = true;
				}
				
				if( deactiveFlag ||
				    ( tempHpFlag && tempTimeFlag && tempCondFlag ) ) 
				{	
					gg.setDeactive(); 
				}
			}
			
			else if( !gg.isActive ) 
			{
				// An idle group activates when any one trigger holds, as long as its stock is
				// unlimited (-1) or positive and curNum is below maxNum. Only the Hp trigger is
				// checked for presence first.
				bool finallyFlag = false;
				if (gg.firstValueDic.ContainsKey (GenGroup.TriggerType.Hp)
				    && gg.checkActiveCond (GenGroup.TriggerType.Hp, (float)(int)Mathf.Floor (DefenceMain.base2.castle.hp / DefenceMain.base2.castle.maxHp * 100f))) {
						if (gg.entryStock == -1 || gg.entryStock > 0) {
								if (gg.curNum < gg.maxNum) {
										finallyFlag = true;
								}
						}
				}

				if( gg.checkActiveCond( GenGroup.TriggerType.Time, time ) ) 
				{
					if (gg.entryStock == -1 || gg.entryStock > 0) {
						if (gg.curNum < gg.maxNum) {
							finallyFlag = true;
						}
					}
				}

				if( gg.checkActiveCond( GenGroup.TriggerType.GroupCond, time ) )
				{
					if (gg.entryStock == -1 || gg.entryStock > 0) {
						if (gg.curNum < gg.maxNum) {
							finallyFlag = true;
						}
					}
				}
				
				if( finallyFlag ) 
				{	
					gg.setActive(time);	
				}
			}
			
			if( gg.isActive ) {
				DefenceCard dc = gg.getCard(time); 
				if( dc != null ) {
					if( result == null ) {
						result = new List<DefenceCard>();
					}
					result.Add(dc);
				}
			}
		}

		return result;
	}

	public static void prepare( System.Action callback )
	{
		groupList = new List<GenGroup>();
		groupList.Clear();
		unitGroup = new Dictionary<DUnit, GenGroup>();
		unitGroup.Clear();

		// Each newline-separated line becomes one GenGroup in script order, empty lines included.
		// The callback runs once the list is complete.
		string[] genScript = InterDefence.map.genScript.Split( '\n' );
		int c = 0;
		foreach( string s in genScript ) {
			c++;
			groupList.Add( new GenGroup(s) );
		}

		callback();
	}
}
