/// <summary>
/// 사운드 채널 (SoundManager.playSound 의 type)
/// </summary>
public enum SOUND
{
	EFFECT = 2,
}
