using System.Collections.Generic;
using System.Text;

/**
 * 고정 문구 (등급명, 병종명, 등급별 이름 색, 가격 표기)
 */
public class ConstMsg
{
	private const int GRADE_COUNT = 6;		// N, HN, R, SR, SSR, 각성
	private const int ARMY_COUNT = 7;		// sword, horse, spear, bow, magic, shield, car

	// 현재 언어의 문자열 테이블 (L 이 읽을 때 채운다)
	public static Dictionary<string, string> localeDict = new Dictionary<string, string>();

	private static string[] _txtGrade;
	private static string[] _txtArmyName;

	// 밝은 바탕 위 카드 이름 (가챠 결과 이름 색과 같음)
	private static readonly string[] colorCardName = { "#2c2c2c", "#2b5504", "#1c2980", "#4a1d81", "#861a1a", "#7a4a00" };
	// 등급/능력치 등급 표기
	private static readonly string[] colorGradeName = { "#5a5a5a", "#288300", "#0b25ac", "#7b1fa2", "#b20000", "#b07800" };
	// 어두운 이름판 위 (배치 슬롯 레벨, 깃발)
	private static readonly string[] colorOnDark = { "#ffffff", "#b4ff00", "#6ed4ff", "#ffb1fc", "#ff908b", "#fffc00" };

	private static bool isConnViewed = false;

	public ConstMsg() {}

	// 등급명 (0: 1등급 ...)
	public static string[] txtGrade {
		get {
			if (_txtGrade == null) setConstStrArray();
			return _txtGrade;
		}
	}

	// 병종명 (0: 병종 1 ...)
	public static string[] txtArmyName {
		get {
			if (_txtArmyName == null) setConstStrArray();
			return _txtArmyName;
		}
	}

	/**
	 * 현재 언어로 등급명, 병종명을 만든다. (로그인 후 호출)
	 */
	public static void setConstStrArray()
	{
		_txtGrade = new string[GRADE_COUNT];
		for (int i = 0; i < GRADE_COUNT; i++) {
			_txtGrade[i] = L.get("ID_COMMON_CONST_MSG_GRADE_NAME_" + (i + 1));
		}

		_txtArmyName = new string[ARMY_COUNT];
		for (int i = 0; i < ARMY_COUNT; i++) {
			_txtArmyName[i] = L.get("ID_COMMON_CONST_MSG_ARMY_NAME_" + (i + 1));
		}
	}

	private static int gradeIdx(int grade)
	{
		if (grade < 1) return 0;
		if (grade > GRADE_COUNT) return GRADE_COUNT - 1;
		return grade - 1;
	}

	private static string colorText(string text, string color)
	{
		return new StringBuilder().Append("<color=").Append(color).Append(">").Append(text).Append("</color>").ToString();
	}

	// 등급 표기 (등급명, 공격속도/이동속도 등급)
	public static string getCardGradeNameColor(string name, int grade)
	{
		return colorText(name, colorGradeName[gradeIdx(grade)]);
	}

	// 카드 이름
	public static string getCardNameByGrade(string name, int grade)
	{
		return colorText(name, colorCardName[gradeIdx(grade)]);
	}

	// 도감의 카드 이름
	public static string getCardNameByGradeForCollection(string name, int grade)
	{
		return colorText(name, colorCardName[gradeIdx(grade)]);
	}

	// 배치 슬롯의 "LV n"
	public static string getDeployCardLevelColorByGrade(string name, int grade)
	{
		return colorText(name, colorOnDark[gradeIdx(grade)]);
	}

	// 깃발 카드 이름
	public static string getFlagCardNameByGrade(string name, int grade)
	{
		return colorText(name, colorOnDark[gradeIdx(grade)]);
	}

	// 언어별 등급 이미지 이름 (Setting.locale_image 안)
	public static string getLocaleGradeImageName(int grade)
	{
		return "grade_" + grade;
	}

	/**
	 * 가격 표기 (통화 코드별)
	 */
	public static string getBuyMoney(int money, string ccode)
	{
		StringBuilder sb = new StringBuilder();

		if (ccode == "JPY") {
			sb.Append("¥ ").Append(Number.commaInt(money));
		} else if (ccode == "KRW") {
			sb.Append("₩ ").Append(Number.commaInt(money));
		} else if (ccode == "USD") {
			sb.Append("$ ").Append(Number.commaInt(money));
		} else if (ccode == "CASH") {
			sb.Append(Number.commaInt(money)).Append(" ").Append(L.get("ID_COMMON_CONST_MSG_CASH_UNIT"));
		} else {
			sb.Append(Number.commaInt(money));
			if (ccode != null && ccode.Length > 0) {
				sb.Append(" ").Append(ccode);
			}
		}

		return sb.ToString();
	}

	/**
	 * 결제한 뒤 계정 연동이 안 되어 있으면 연동 안내 팝업을 (한 번) 띄운다.
	 */
	public static void chkAndViewConn()
	{
		if (isConnViewed) {
			return;
		}

		if (IapLogic.lastPurchaseIap == null) {
			return;
		}

		if (Setting.userData != null && Setting.userData.Length > 0) {
			return;
		}

		isConnViewed = true;
		GameView.loadPopupSimple("connect", 1);
	}
}
