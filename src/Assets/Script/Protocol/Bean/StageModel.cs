using System.Collections.Generic;
using System.Text.RegularExpressions;
using System;

/// <summary>
/// 스테이지 관련 테이블
/// </summary>
class StageModel : Bean
{
	public int section_id;
	public int type;				// 스테이지 타입 (10101 : 스토리 전투, 10203 : 친구 지원 전투
	public int defence_type;		// 스테이지 종류 방어/공성
	public int idx;
	public string name;
	public string desc;
	public int use_ap;				// 필요 AP
	public int use_instant;			// 즉시 전투 사용 루비
	public string image;
	public string puzzle;			// 보드 가중치 (2001,1001,800,801,1101,0010)
	public string reward;			// 보상 (12001,200)
	public string story;			// 스토리 대사 (1,2,...)
	public string story2;			// 스토리 대사 (빌드업)
	public string first_reward;		// 최초 클리어 시 보상
	public int npc_main;			// 거점 NPC
	public int map_tile;			// 타일 이미지 (1001,1002)
	public int map_length;			// 맵 이미지 길이 (3000)
	public int map_time;			// 맵 이동 시간 (10)
	public string clear_cond;		// 클리어 조건 (debug,3000)
	public string enemy_castle;		// 타워 체력 (654664,9000)
	public string gen_script;		// 몬스터 스폰 정보(1111*2*0*0 50,2222*1*0*0 100)
	public int next_stage;
	public int earn_silver;			// 획득 기여도 (14600)

	public string display_reward;	// 지도에 표시되는 보상 아이템(Value, Gold, Ruby, 신비각인, AP, Gear, IncubateKey, Recipe, ExchangeTicket)


	public string story_end;		// script_idx
	public int castle_id;			// castle_id
	public string img_map;
	public string monster;
	public int req_level;			// req_level;
	public int earn_exp;			// 기사 경험치
	public int win_cond;		// 승리 조건 (0 몬스터 궤멸, 1 성문 파괴, 2 제한시간 타이머?)
	public int enemy_limit;		// 버틸 수 있는 Enemy 수

	public List<TowerInfoModel.MonsterInfo> monsterList;

	public StageModel () { }

	// 기본 필드 정보 세팅
	public static void init()
	{
		// win_cond and enemy_limit are declared but not listed here.
		setBeanFieldData("stageModel", typeof(StageModel), new List<string>() {
			"section_id", "type", "defence_type", "idx", "name", "desc", "use_ap", "image", "puzzle", "reward", "first_reward", 
			"story", "npc_main", "map_tile", "map_length", "map_time", "clear_cond", "enemy_castle", "gen_script", 
			"earn_silver", "display_reward" ,"next_stage", "story_end", "castle_id", "img_map", "monster", "req_level", "earn_exp", "use_instant", "story2"
		});
	}

	/// <summary>
	/// Stays empty until procReward is called.
	/// </summary>
	public List<RewardItem> displayRewardList = new List<RewardItem>();

	public void procReward()
	{
		// The return comes before Clear, so an empty display_reward keeps any earlier entries.
		if (display_reward == null ||
			display_reward.Length <= 0) return;

		displayRewardList.Clear();
		// Entries are split on single spaces. Two spaces in a row produce an empty entry that is
		// still passed to RewardItem.
		string[] split = Regex.Split(display_reward, "[ ]");
		
		foreach(string one in split)
		{
			RewardItem item = new RewardItem(one);
			displayRewardList.Add (item);
		}
	}

	public void procMonster()
	{
		// A new list is made before the empty check, so monsterList is never null after this call.
		monsterList = new List<TowerInfoModel.MonsterInfo>();
		if (monster == null ||
			monster.Length <= 0) return;
		
		// Each entry is cardId*level*count; for example, "1111*2*3" is card 1111 at level 2, three
		// times. Parts after the third are ignored.
		string[] split = Regex.Split(monster, "[ ]");
		
		foreach(string one in split)
		{
			string[] split2 = Regex.Split(one, "[*]");
			if (split2.Length < 3) continue;
			
			// Int32.Parse throws on a non-numeric part, which stops the whole loop.
			int cardId = Int32.Parse (split2[0]);
			int level = Int32.Parse (split2[1]);
			int count = Int32.Parse (split2[2]);
			
			// A card id of 0 is skipped, so entries with no card add nothing.
			if (cardId == 0) continue;
			
			TowerInfoModel.MonsterInfo info = new TowerInfoModel.MonsterInfo(cardId, level, count);
			monsterList.Add(info);
		}
	}
}
