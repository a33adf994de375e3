using System.Collections.Generic;

public class WeightModel : Bean
{	
	// 스킬 가중치 테이블 (lv1~lv50)
	public int id;      // weight ID
	public int level;   // level
	/// <summary>
	/// For example, a value of 0.25 stands for 25 percent.
	/// </summary>
	public float value; // 가중치 (1%=0.01)
	
	public WeightModel () {}
	
	// 기본 필드 정보 세팅
	public static void init()
	{
		setBeanFieldData("weightModel", typeof(WeightModel), new List<string>() {
			"id", "level", "value"
		});
	}
}
