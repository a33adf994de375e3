using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 상단 메달 패널
/// </summary>
public class MedalPanel : MonoBehaviour
{
	public Text textMedal;

	/// <summary>
	/// 값 표시 (카운트 연출 없이 바로 표시)
	/// </summary>
	public void Build(int medal, bool isDirect)
	{
		textMedal.text = Number.commaInt(medal);
	}
}
