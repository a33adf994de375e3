/*
 * Groups mix recipes by their tab value in setModel and keeps the raw list so that
 * procMakeMixModel can call procReqMix on each recipe; setModel must therefore run first.
 * getMixList returns null for an unknown key, and otherwise only the recipes whose result_card
 * CardData.get resolves.
 */
using System.Collections;
using System.Collections.Generic;
class MixData
{
	static Dictionary<int,List<MixModel>> modelDict = new Dictionary<int, List<MixModel>>();
	static ArrayList modelList;
	public static void setModel(ArrayList data)
	{
		modelList = data;
		modelDict.Clear();
		foreach (var obj in data) {
			MixModel model = (MixModel)obj;
			int index = model.tab;
			List<MixModel> ml = null;
			
			if(modelDict.ContainsKey(index))
			{
				ml = modelDict[index];				
			}
			else
			{
				ml = new List<MixModel>();
				modelDict.Add(index,ml);
			}
			
			ml.Add(model);
		}
	}

	public static void procMakeMixModel()
	{
		foreach (var obj in modelList) {
			MixModel model = (MixModel)obj;
			model.procReqMix();
		}
	}

	public static List<MixModel> getMixList(int grade)
	{
		List<MixModel> list = new List<MixModel>();
		
		if(!modelDict.ContainsKey(grade) || modelDict[grade] == null)
			return null;
		
		foreach (MixModel model in modelDict[grade])
		{
			Card mc = CardData.get(model.result_card);
			if(mc != null)
			{
				list.Add(model);
			}
		}
		
		return list;
	}
	
}
