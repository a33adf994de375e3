/// <summary>
/// 사운드 채널 (SoundManager.playSound 의 type : 2 = effect)
/// </summary>
public static class SOUND_TYPE
{
	// 버튼음
	public const int BUTTON = 2;
}
