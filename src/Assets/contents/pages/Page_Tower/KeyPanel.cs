/// <summary>
/// 상단 시련의탑 열쇠 패널
/// </summary>
public class KeyPanel : NumberPanel
{
}
