/// <summary>
/// 상단 시련의탑 메달 패널
/// </summary>
public class TowerMedalPanel : NumberPanel
{
}
