/*
 * Bean holding a key, a value and a type string, registered under "v" by init.
 */
using System.Collections.Generic;

public class V : Bean
{
	public string key;
	public string value;
	public string type;
	
	public V () {}
	
	public static void init()
	{
		setBeanFieldData("v", typeof(V), new List<string>() 
		                 { 
			"key", "value", "type"
		});
	}
}
