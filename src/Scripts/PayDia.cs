using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 결제 팝업 상단 보유 원보(다이아) 패널
/// </summary>
public class PayDia : MonoBehaviour
{
	public Text textDia;

	/// <summary>
	/// 값 표시 (카운트 연출 없이 바로 표시)
	/// </summary>
	public void Build(int cash, bool isDirect)
	{
		textDia.text = Number.commaInt(cash);
	}
}
