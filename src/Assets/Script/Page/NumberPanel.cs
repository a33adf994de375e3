using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// 상단 재화 패널 (은화, 보석, 메달 ...) : 값을 표시한다
/// </summary>
public class NumberPanel : MonoBehaviour
{
	public Text textValue;

	private int curValue = -1;		// 표시중인 값
	private int targetValue;		// 표시할 값
	private bool isCount = false;	// 카운트 연출중

	/// <summary>
	/// 값 표시. isDirect 가 false 이면 이전 값에서 카운트 연출.
	/// </summary>
	public void Build(int value, bool isDirect = false)
	{
		targetValue = value;

		if (isDirect || curValue < 0 || curValue == value || !gameObject.activeInHierarchy)
		{
			OnEnd();
			return;
		}

		if (!isCount)
		{
			isCount = true;
			StartCoroutine(countValue());
		}
	}

	IEnumerator countValue()
	{
		float startValue = curValue;
		float tmpNum = 0f;
		float factor = 2f;

		while (tmpNum < 1f)
		{
			tmpNum += Time.deltaTime * factor;
			if (tmpNum > 1f)
			{
				tmpNum = 1f;
			}
			curValue = (int)(startValue + (targetValue - startValue) * tmpNum);
			textValue.text = Number.commaInt(curValue);
			yield return null;
		}

		isCount = false;
		curValue = targetValue;
		textValue.text = Number.commaInt(curValue);
	}

	void OnDisable()
	{
		// 비활성화 되면 코루틴도 멈춘다.
		isCount = false;
	}

	/// <summary>
	/// 연출 종료. 최종 값으로 표시.
	/// </summary>
	public void OnEnd()
	{
		if (isCount)
		{
			StopAllCoroutines();
			isCount = false;
		}

		curValue = targetValue;
		textValue.text = Number.commaInt(curValue);
	}
}
