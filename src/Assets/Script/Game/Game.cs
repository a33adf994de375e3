using System.Collections.Generic;

/**
 * 에셋번들 정보 (타이틀에서 미리 받아 TextureLoader 에 넣는다)
 *
 * 번들은 리소스 서버 (Setting.baseResUrl) 의 assetbundle/ 아래에 있다.
 * 리소스 서버가 정해지지 않았으면 받을 번들이 없고,
 * 이미지는 TextureLoader 가 Resources 에서 읽는다.
 */
public class Game
{
	private const string BUNDLE_DIR = "assetbundle";

	// TextureLoader 가 찾는 키 (소문자)
	private static readonly string[] bundleKeys = {
		"common", "cardbase", "cardgradebg", "armybase", "bg", "puzzle", "levelnum", "gift",
		"charmain", "charleader", "charactersd", "charactermain", "character", "charactercg",
		"battlegrade", "number", "bossetc", "bossbase", "towerskill", "stage", "research",
		"charslot", "cardflag"
	};

	public Game() {}

	public static string AssetBundlePath
	{
		get {
			if (Setting.baseResUrl == null || Setting.baseResUrl.Length <= 0) {
				return string.Empty;
			}
			return Setting.baseResUrl.TrimEnd('/') + "/" + BUNDLE_DIR;
		}
	}

	public static string[] AssetBundleKeys
	{
		get {
			if (AssetBundlePath.Length <= 0) {
				return new string[0];
			}

			List<string> keys = new List<string>(bundleKeys);
			if (Setting.locale_image != null && Setting.locale_image.Length > 0) {
				keys.Add(Setting.locale_image.ToLower());
			}
			return keys.ToArray();
		}
	}

	// 번들별 버전 (캐시 갱신 기준)
	public static Dictionary<string, int> AssetBundleVer
	{
		get {
			Dictionary<string, int> ver = new Dictionary<string, int>();
			foreach (string key in AssetBundleKeys) {
				ver[key] = Setting.streamAssetVersion;
			}
			return ver;
		}
	}
}
