/// <summary>
/// 공용 상수
/// </summary>
public static class Constants
{
	// SoundManager.playSound 의 type : 1 = bgm, 2 = effect
	public const int SOUND_CHANNEL_EFFECT = 2;
}
