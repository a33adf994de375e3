using System.Collections.Generic;

/**
 * 에셋번들 정보 (타이틀에서 미리 받아 TextureLoader 에 넣는다)
 *
 * 번들을 둘 리소스 서버 (Setting.baseResUrl) 가 정해지지 않았으므로 받을 번들이 없고,
 * 이미지는 TextureLoader 가 Resources 에서 읽는다.
 */
public class Game
{
	public static string AssetBundlePath = string.Empty;
	public static string[] AssetBundleKeys = new string[0];
	public static Dictionary<string, int> AssetBundleVer = new Dictionary<string, int>();
}
