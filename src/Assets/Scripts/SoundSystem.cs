/// <summary>
/// 사운드 채널 (SoundManager.playSound 의 type : 1 = bgm, 2 = effect)
/// </summary>
public static class SoundSystem
{
	public static class KIND
	{
		// 효과음
		public const int SE = 2;
	}
}
