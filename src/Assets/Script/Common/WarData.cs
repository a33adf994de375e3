/*
 * Holds static, client-side war state: the current war, the player's war record and stats, grade
 * definitions, target stats and the log list. setWar drives warInfoTimer and setPlayerWar drives
 * bpTimer. When either timer completes, it calls WarLogic.reqWarInfo to refresh the data.
 * setGradeModel must run before the grade and exp lookups work, and warMainUpdater lets listeners
 * react through updateWaeMain.
 */
using System;
using System.Collections;
using System.Collections.Generic;

class WarData
{
    private static Dictionary<int, WarGrade> warGradeDict = new Dictionary<int, WarGrade>();

	public static War war;
	public static PlayerWar player_war = null;
	public static PlayerWarStat player_war_stat;
	
	public static RemainTimer warInfoTimer = new RemainTimer();
	///// 전쟁 정보 Update
	public static void setWar(War war)
	{
		WarData.war = war;
		int diffTime = 0;
		// States 1, 2 and 3 count down to time2, time3 and time4. Any other state leaves
		// warInfoTimer as it was.
		if (war.state == 1)
		{
			diffTime = ClientTime.getRemainTime(war.time2);
			warInfoTimer.setCount(diffTime);
		}
		else if (war.state == 2)
		{
			diffTime = ClientTime.getRemainTime(war.time3);
			warInfoTimer.setCount(diffTime);	
		}
		else if (war.state == 3)
		{
			diffTime = ClientTime.getRemainTime(war.time4);
			warInfoTimer.setCount(diffTime);
		}
		
	}
	
	public static void clearPlayerWar()
	{
		player_war = null;
		// Removing the callback first means resetting the count cannot trigger a refresh request.
		bpTimer.setCompleteCallback(null);
		bpTimer.setCount(-1);
	}
	
	public static RemainTimer bpTimer = new RemainTimer();
	
	public static void setPlayerWar(PlayerWar playerWar)
	{
		
		// The refresh callback is attached only on the change from no record to a record, so later
		// updates do not attach it again.
		if (player_war == null)///< 아직 데이터가없다면 요청 
			bpTimer.setCompleteCallback(WarLogic.reqWarInfo);
		
		player_war = playerWar;
		if (player_war != null)
		{
			player_war.makeRemainTime();
		
			Log.i("player_war.grade1 = " + player_war.grade1 + ", player_war.grade2  = " + player_war.grade2 + ", player_war.point1 = " + player_war.point1 + ", player_war point2 = " + player_war.point2 + ", status = " + player_war.status);
			// A value of zero or less keeps the bpTimer count unchanged.
			if (player_war.bp_update_remain > 0)
			{
				bpTimer.setCount(player_war.bp_update_remain);
			}
		}
	}
	
	public static void setGradeModel(ArrayList data)
	{	
		WarData.warInfoTimer.setCompleteCallback(WarLogic.reqWarInfo);
		warGradeDict.Clear();
		foreach (object data_ in data)
        {
			WarGrade model = data_ as WarGrade;
			// Add throws on a repeated grade, so the list must hold unique grades.
			warGradeDict.Add(model.grade, model);
        }
	}
	
	public static void setPlayerWarStat(PlayerWarStat playerWarStat)
	{
		player_war_stat = playerWarStat;
	}
	
	
	public static List<WarGrade> getWarGradeList()
    {
        List<WarGrade> list = new List<WarGrade>(warGradeDict.Values);
        list.Sort(compareGrade);

        return list;
    }
	
	public static WarGrade getWarGradeModel(int grade)
    {
        if (warGradeDict.ContainsKey(grade))
        {
            return warGradeDict[grade];
        }

        return null;
    }
	
	public static event Action warMainUpdater;
	
	public static void updateWaeMain()
	{
		if (warMainUpdater != null)
		{
			warMainUpdater();
		}
	}


    private static int compareGrade(WarGrade one, WarGrade two)
    {
        // Negating the result gives descending order, so grades 1, 3, 2 sort to 3, 2, 1.
        return one.grade.CompareTo(two.grade) * -1;
    }
	
	public static void ClearWarStatList()
	{
		playerWarStatDict.Clear();
	}

    public static Dictionary<int, PlayerWarStat> playerWarStatDict = new Dictionary<int, PlayerWarStat>();
	
	public static void setPlayerWarStatList(ArrayList data)
	{
		playerWarStatDict.Clear();
		
		foreach (object data_ in data)
        {
			PlayerWarStat model = data_ as PlayerWarStat;
			setWarStatOne(model);
        }
	}
	
	public static void setWarStatOne(PlayerWarStat warStat)
	{
		// A repeated id keeps the last stat given.
		if (playerWarStatDict.ContainsKey(warStat.id))
		{
			playerWarStatDict[warStat.id] = warStat;
		}
		else
		{
			playerWarStatDict.Add(warStat.id, warStat);
		}
	}
	
	public static List<PlayerWarStat> getTargetList()
	{
		List<PlayerWarStat> list = new List<PlayerWarStat>(playerWarStatDict.Values);
		return list;
	}
	
	public static int getPrevExp(int grade)
	{
		// For grade 3 this returns grade 2's next_point, so grade 2 must be loaded. Grade 1 and
		// below start at 0.
		if (grade <= 1)
		{
			return 0;
			
		}
		else
		{
			return getWarGradeModel(grade - 1).next_point;
		}
	}
	
	public static int getNextExp(int grade)
	{
		return getWarGradeModel(grade).next_point;
	}
	
	public static List<WarRecord> logList;
	
	public static void setLogList(ArrayList data)
	{
		// A new list replaces the old one and keeps the input order.
		logList = new List<WarRecord>();
		foreach (object data_ in data)
		{
			WarRecord warRecord = data_ as WarRecord;
			logList.Add(warRecord);
		}
	}
}
