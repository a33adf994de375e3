/*
 * Bean holding a key, a state and four long time values; init registers all six names under "war".
 */
using System.Collections.Generic;


class War : Bean
{
	public string key;
	public int state;
	public long time1;
	public long time2;
	public long time3;
	public long time4;
	
	public War () { }

	// 기본 필드 정보 세팅
	public static void init()
	{
		Bean.setBeanFieldData("war", typeof(War), new System.Collections.Generic.List<string>() {
			"key", "state", "time1", "time2", "time3", "time4"
		});
	}
}
