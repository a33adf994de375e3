using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/**
 * 다국어 문자열 테이블
 *
 * Resources/Text/string_{locale} (TextAsset) 를 읽어 ID -> 문자열로 보관한다.
 *  - 한 줄에 한 건 : "ID<TAB>문자열"
 *  - # 으로 시작하는 줄, 빈 줄은 건너뛴다.
 *  - 문자열 안의 \n 은 줄바꿈, $0 $1 $2 ... 는 get() 에 넘긴 인자로 바뀐다.
 * 해당 언어의 테이블이 없으면 JP 테이블을 쓴다.
 */
public class L
{
	private const string TEXT_PATH = "Text/string_";
	private const string FONT_PATH = "Font/font_";
	private const string DEFAULT_LOCALE = "JP";

	// 현재 언어의 폰트 (디펜스 UI 등에서 사용)
	public static Font currentFont;

	private static string curLocale;
	private static Dictionary<string, string> dict;

	public L() {}

	/**
	 * 언어 설정 후 문자열 테이블을 읽고, 끝나면 callback 을 호출한다.
	 */
	public static void init(string locale, MonoBehaviour mb, Action callback)
	{
		if (locale == null || locale.Length <= 0) {
			locale = DEFAULT_LOCALE;
		}

		curLocale = locale;

		// 언어별 이미지 (에셋번들 키는 소문자)
		Setting.locale_image = "locale_" + locale.ToLower();

		if (mb == null) {
			load(locale);
			if (callback != null) callback();
			return;
		}

		mb.StartCoroutine(loadProcess(locale, callback));
	}

	private static IEnumerator loadProcess(string locale, Action callback)
	{
		// 씬의 Start 가 모두 끝난 다음 프레임에 읽는다.
		yield return null;

		load(locale);

		if (callback != null) {
			callback();
		}
	}

	/**
	 * ID 에 해당하는 문자열. 인자가 있으면 $0, $1 ... 을 차례로 바꾼다.
	 * 테이블에 없는 ID 는 ID 를 그대로 돌려준다.
	 */
	public static string get(string id, params string[] args)
	{
		if (id == null) {
			return string.Empty;
		}

		// init 전에 불린 경우 현재 언어로 바로 읽는다.
		if (dict == null) {
			load(curLocale != null ? curLocale : Setting.locale);
		}

		string text;
		if (!dict.TryGetValue(id, out text)) {
			return id;
		}

		if (args == null || args.Length <= 0) {
			return text;
		}

		// $10 이 $1 로 바뀌지 않도록 큰 번호부터
		StringBuilder sb = new StringBuilder(text);
		for (int i = args.Length - 1; i >= 0; i--) {
			sb.Replace("$" + i, args[i] == null ? string.Empty : args[i]);
		}

		return sb.ToString();
	}

	private static void load(string locale)
	{
		if (locale == null || locale.Length <= 0) {
			locale = DEFAULT_LOCALE;
		}

		TextAsset asset = Resources.Load<TextAsset>(TEXT_PATH + locale);
		if ((asset == null || asset.text.Length <= 0) && !locale.Equals(DEFAULT_LOCALE)) {
			asset = Resources.Load<TextAsset>(TEXT_PATH + DEFAULT_LOCALE);
		}

		Dictionary<string, string> table = new Dictionary<string, string>();
		if (asset != null) {
			parse(asset.text, table);
		}

		dict = table;
		ConstMsg.localeDict = table;

		currentFont = Resources.Load<Font>(FONT_PATH + locale);
	}

	private static void parse(string text, Dictionary<string, string> table)
	{
		string[] lines = text.Split('\n');

		foreach (string one in lines) {
			string line = one.TrimEnd('\r');

			if (line.Length <= 0 || line[0] == '#') {
				continue;
			}

			int idx = line.IndexOf('\t');
			if (idx <= 0) {
				continue;
			}

			string id = line.Substring(0, idx).Trim();
			string msg = line.Substring(idx + 1).Replace("\\n", "\n");

			table[id] = msg;
		}
	}
}
