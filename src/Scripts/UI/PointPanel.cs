/// <summary>
/// 상단 마일리지(뽑기 포인트) 패널
/// </summary>
public class PointPanel : NumberPanel
{
}
