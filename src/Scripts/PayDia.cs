/// <summary>
/// 결제 팝업 상단 보유 원보(다이아) 패널
/// </summary>
public class PayDia : NumberPanel
{
}
