using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 상단 마일리지(뽑기 포인트) 패널
/// </summary>
public class PointPanel : MonoBehaviour
{
	public Text textPoint;

	/// <summary>
	/// 값 표시 (카운트 연출 없이 바로 표시)
	/// </summary>
	public void Build(int point, bool isDirect)
	{
		textPoint.text = Number.commaInt(point);
	}
}
