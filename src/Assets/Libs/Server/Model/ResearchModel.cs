/*
 * Describes one level of a research, links it to the next level, and classifies its buf_type.
 */
using System.Collections.Generic;

public class ResearchModel : Bean {
	public int level;
	public int type;
	public int research_id;
	public string name;
	public string effect_name;
	public string desc;
	public int next_cost;
	public float effect;
	public int req_level;
	public int buf_type;
  
  	public static void init() {
		setBeanFieldData("researchModel", typeof(ResearchModel), new List<string>() {
			"level",
			"type",
			"research_id",
			"name",
			"effect_name",
			"desc",
			"next_cost",
			"effect",
			"req_level",
			"buf_type"
		});
	}
  
  	/// <summary>
  	/// Returns null once level reaches ResearchData.getMaxLevel for this research; otherwise
  	/// returns the model for level + 1.
  	/// </summary>
  	public ResearchModel getNextModel() {
		if (level >= ResearchData.getMaxLevel(research_id)) {
			return null;
		}
		return ResearchData.getResearchModel(research_id, level + 1);
	}
	
	/// <summary>
	/// Returns false for buf_type 101, 103, 104, 110 and 118 through 132, and true for every other
	/// value.
	/// </summary>
	public bool chkPercentage() {
		switch (buf_type) {
		case 118:
		case 119:
		case 120:
		case 121:
		case 122:
		case 123:
		case 124:
		case 125:
		case 126:
		case 127:
		case 128:
		case 129:
		case 130:
		case 131:
		case 132:
		case 101:
		case 103:
		case 104:
		case 110:
			return false;
		}
		
		return true;
	}
}
