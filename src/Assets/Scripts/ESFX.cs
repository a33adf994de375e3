/// <summary>
/// 효과음 채널 (SoundManager.playSound 의 type : 2 = effect)
/// </summary>
public static class ESFX
{
	public const int Click = 2;
}
