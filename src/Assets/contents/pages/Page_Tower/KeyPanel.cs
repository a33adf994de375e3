using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 상단 시련의탑 열쇠 패널
/// </summary>
public class KeyPanel : MonoBehaviour
{
	public Text textKey;

	/// <summary>
	/// 값 표시 (카운트 연출 없이 바로 표시)
	/// </summary>
	public void Build(int key, bool isDirect)
	{
		textKey.text = Number.commaInt(key);
	}
}
