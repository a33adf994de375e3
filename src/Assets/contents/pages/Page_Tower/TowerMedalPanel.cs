using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 상단 시련의탑 메달 패널
/// </summary>
public class TowerMedalPanel : MonoBehaviour
{
	public Text textTowerMedal;

	/// <summary>
	/// 값 표시 (카운트 연출 없이 바로 표시)
	/// </summary>
	public void Build(int towerMedal, bool isDirect)
	{
		textTowerMedal.text = Number.commaInt(towerMedal);
	}
}
