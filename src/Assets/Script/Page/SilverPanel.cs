/// <summary>
/// 상단 은화 패널
/// </summary>
public class SilverPanel : NumberPanel
{
}
