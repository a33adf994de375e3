/// <summary>
/// 상단 메달 패널
/// </summary>
public class MedalPanel : NumberPanel
{
}
