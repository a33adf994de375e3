/// <summary>
/// 상단 보석 패널
/// </summary>
public class CashPanel : NumberPanel
{
}
