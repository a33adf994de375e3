using UnityEngine;
using UnityEngine.UI;
using System.Text;

/// <summary>
/// 상단 AP(행동력) 패널 : 현재 AP / 최대 AP 와 다음 회복까지 남은 시간
/// </summary>
public class ApPanel : MonoBehaviour
{
	public Text textAp;
	public Text textTime;

	private Player player;

	/// <summary>
	/// AP 표시 (AP 는 카운트 연출 없이 바로 표시). 회복 타이머에 맞추어 남은 시간을 갱신한다.
	/// </summary>
	public void Build(Player player, bool isDirect = false)
	{
		this.player = player;

		if (player == null)
		{
			textAp.text = string.Empty;
			textTime.text = string.Empty;
			return;
		}

		StringBuilder sb = new StringBuilder();
		sb.Append(player.ap).Append("/").Append(player.max_ap);
		textAp.text = sb.ToString();

		PlayerData.apTimer.setTickCallback(updateTime);
		updateTime();
	}

	// AP 회복 남은 시간
	void updateTime()
	{
		if (player == null)
		{
			return;
		}

		int remain = PlayerData.apTimer.count;

		if (player.ap >= player.max_ap || remain <= 0)
		{
			textTime.text = string.Empty;
			return;
		}

		int min = remain / 60;
		int sec = remain % 60;
		textTime.text = Number.TwoDigitInt(min) + ":" + Number.TwoDigitInt(sec);
	}

	/// <summary>
	/// 타이머 해제
	/// </summary>
	public void OnEnd()
	{
		PlayerData.apTimer.setTickCallback(null);
		player = null;
	}
}
