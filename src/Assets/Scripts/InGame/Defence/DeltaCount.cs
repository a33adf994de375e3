/**
 * 경과 시간을 일정 간격(interval) 단위의 횟수로 바꿔준다.
 * 남은 시간은 다음 호출로 넘긴다.
 *   DeltaCount dc = new DeltaCount(0.1f);
 *   int n = dc.getCount(Time.deltaTime);	// 이번 프레임에 지난 0.1초의 개수
 */
public class DeltaCount
{
	private float interval;
	private float remain;

	public DeltaCount(float interval)
	{
		this.interval = interval;
		this.remain = 0f;
	}

	// 카운트 시작 (남은 시간 초기화)
	public void start()
	{
		remain = 0f;
	}

	public int getCount(float delta)
	{
		if (interval <= 0f) {
			return 0;
		}

		remain += delta;

		int count = (int)(remain / interval);
		if (count > 0) {
			remain -= count * interval;
		}

		return count;
	}
}
