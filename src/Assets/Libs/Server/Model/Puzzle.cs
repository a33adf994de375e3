/*
 * Holds a player's progress on one puzzle. puzle_data is a string of digits, one per piece, and
 * reward_puzzle is a comma-separated list of amounts. getPuzzleInfo reads one digit, getTotal sums
 * them, and getRewardItemList turns each amount into a Puzzle reward for this puzzle_id.
 */
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;

public class Puzzle : Bean {
	public int puzzle_id;
	public string puzle_data;
	public string reward_puzzle;
	public int new_chk;

	public static void init() {
		setBeanFieldData("puzzle", typeof(Puzzle), new List<string>() {
			"puzzle_id",
			"puzle_data",
			"reward_puzzle",
			"new_chk"
		});
	}

	/// <summary>
	/// idx must lie within puzle_data's length, or the array index throws; a null or empty string
	/// gives 0 for any idx.
	/// </summary>
	public int getPuzzleInfo(int idx) {
		if (puzle_data == null || puzle_data.Length <= 0) {
			return 0;
		}
		
		char[] array = puzle_data.ToCharArray();
		
		char v = array[idx];
		
		// char.GetNumericValue returns -1 for a non-digit character, so such a character yields
		// -1.
		int n = (int)char.GetNumericValue(v);
		
		return n;
	}

	public int getTotal() {
		if (puzle_data == null || puzle_data.Length <= 0) {
			return 0;
		}
		
		int n = 0;
		
		// For example, "1011" totals 3.
		foreach (char c in puzle_data.ToCharArray()) {
			n += (int)char.GetNumericValue(c);
		}
		return n;
	}
	
	public List<RewardItem> getRewardItemList() {
		List<RewardItem> items = new List<RewardItem>();
		
		// Returns an empty list, not null, when there are no rewards.
		if (reward_puzzle == null || reward_puzzle.Length <= 0) {
			return items;
		}
		
		// "2,5" gives two rewards of amounts 2 and 5, both with id puzzle_id; an entry that is not
		// an integer makes int.Parse throw.
		string[] rewards = Regex.Split(reward_puzzle, ",");
		
		for (int i = 0, icount = rewards.Length; i < icount; i++) {
			int amount = int.Parse(rewards[i]);
			
			RewardItem item = new RewardItem();
			item.type = "Puzzle";
			item.id = puzzle_id;
			item.amount = amount;
			
			items.Add(item);
		}
		return items;
	}

	public PuzzleModel getModel() {
		return CollectionData.getPuzzle(puzzle_id);
	}
}
