/*
 * Maps string keys to configured values loaded by setValueModel and reads them as text or as
 * integers.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class Value {
	
	static Dictionary<string, V> valueDict = new Dictionary<string, V>();
	
	public static void setValueModel(ArrayList data) {
		valueDict.Clear();
		
		foreach(object obj in data){
			V v = obj as V;
			valueDict.Add(v.key, v);
		}
	}

	/// <summary>
	/// A missing key gives 0; a stored value that is not an integer makes int.Parse throw
	/// FormatException.
	/// </summary>
	public static int getValueInt(string key){
		if(valueDict.ContainsKey(key)){
			return int.Parse(valueDict[key].value);
		}
		return 0;
	}

	/// <summary>
	/// A missing key gives an empty string.
	/// </summary>
	public static string getValueString(string key){
		if(valueDict.ContainsKey(key)){
			return valueDict[key].value;
		}
		return string.Empty;
	}
}
