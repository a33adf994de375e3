/*
 * Supplies shared UI resources, loaded from Resources on first access, and callbacks that put a
 * loaded texture or Spine skeleton data onto a target passed in as object. Every callback, and
 * each early exit of the two web loaders, calls endRequest, which lowers TextureLoader.reqCount by
 * one but not below zero, so each finished request is counted down once. Web images are looked up
 * first in a url-keyed memory cache. On a miss they are fetched through Comm.requestWeb, and
 * procWebTexture stores the result under the original url before filling the RawImage or running
 * the callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

/**
 * 공통 이미지 리소스와 TextureLoader 콜백 모음
 *
 * TextureLoader.request(key1, key2, ImageLoader.procImgMain, 대상, ext) 처럼
 * 불러온 텍스처/스파인을 대상(identifier) 에 넣어 준다.
 */
public class ImageLoader
{
	private const string GRAY_MATERIAL_PATH = "Material/UIGray";
	private const string STAR_PATH = "UI/star/star";
	private const string NUM_PATH = "UI/number/num_";

	private static Material _grayMaterial;
	private static Texture _star1;
	private static Texture _star2;
	private static Texture _star3;
	private static Texture _star4;
	private static Texture _star5;
	private static Sprite[] _numSprite;

	// 웹 이미지 캐시 (url -> texture)
	private static Dictionary<string, Texture2D> webCache = new Dictionary<string, Texture2D>();

	public ImageLoader() {}

	//======================================================
	// 공통 리소스
	//======================================================

	// 비활성(회색) 표시용 머티리얼
	public static Material grayMaterial {
		get {
			// If the load returns null, the field stays null and the next read tries
			// Resources.Load again.
			if (_grayMaterial == null) _grayMaterial = Resources.Load<Material>(GRAY_MATERIAL_PATH);
			return _grayMaterial;
		}
	}

	// 등급별 별 이미지
	public static Texture star1 { get { if (_star1 == null) _star1 = loadStar(1); return _star1; } }
	public static Texture star2 { get { if (_star2 == null) _star2 = loadStar(2); return _star2; } }
	public static Texture star3 { get { if (_star3 == null) _star3 = loadStar(3); return _star3; } }
	public static Texture star4 { get { if (_star4 == null) _star4 = loadStar(4); return _star4; } }
	public static Texture star5 { get { if (_star5 == null) _star5 = loadStar(5); return _star5; } }

	private static Texture loadStar(int grade)
	{
		// Example: grade 3 loads "UI/star/star3".
		return Resources.Load<Texture2D>(STAR_PATH + grade);
	}

	// 숫자 이미지 0~9, 10: +, 11: .
	public static Sprite[] numSprite {
		get {
			if (_numSprite == null) {
				// The null check is on the array, not its entries, so a sprite missing on the
				// first read stays null and is not retried.
				_numSprite = new Sprite[12];
				for (int i = 0; i < 10; i++) {
					_numSprite[i] = Resources.Load<Sprite>(NUM_PATH + i);
				}
				_numSprite[10] = Resources.Load<Sprite>(NUM_PATH + "plus");
				_numSprite[11] = Resources.Load<Sprite>(NUM_PATH + "dot");
			}
			return _numSprite;
		}
	}

	//======================================================
	// TextureLoader 콜백
	//======================================================

	private static void endRequest()
	{
		// The guard keeps the shared count from going negative when more callbacks run than
		// requests were counted.
		if (TextureLoader.reqCount > 0) {
			TextureLoader.reqCount--;
		}
	}

	private static Sprite makeSprite(Texture2D texture)
	{
		// Uses the whole texture with a centred pivot, and a new Sprite is made on each call, so
		// the same texture loaded twice gives two sprites.
		return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
	}

	/**
	 * 불러온 텍스처를 대상 이미지에 넣고 보이게 한다. (RawImage / Image / SpriteRenderer)
	 */
	public static void procImgMain(Texture2D texture, object obj)
	{
		// A null texture or target, or a target of any other type, changes nothing but still falls
		// through to endRequest.
		if (texture != null && obj != null) {
			if (obj is RawImage) {
				RawImage img = obj as RawImage;
				img.texture = texture;
				img.enabled = true;
			} else if (obj is Image) {
				Image img = obj as Image;
				img.sprite = makeSprite(texture);
				img.enabled = true;
			} else if (obj is SpriteRenderer) {
				SpriteRenderer sr = obj as SpriteRenderer;
				sr.sprite = makeSprite(texture);
				sr.enabled = true;
			}
		}

		endRequest();
	}

	/**
	 * 미리 읽기만 한다. (TextureLoader 캐시에 올라감)
	 */
	public static void procImgLoadOnly(Texture2D texture, object obj)
	{
		// The texture is not used here; this callback only releases the request count.
		endRequest();
	}

	/**
	 * Dictionary<string, Sprite> 에 텍스처 이름으로 스프라이트를 넣는다.
	 */
	public static void procSprDictTexture(Texture2D texture, object obj)
	{
		Dictionary<string, Sprite> dict = obj as Dictionary<string, Sprite>;

		// Sprites are keyed by texture.name, so nameless textures are skipped, and for a repeated
		// name the first sprite stays and later ones are dropped.
		if (texture != null && dict != null && texture.name != null && texture.name.Length > 0) {
			if (!dict.ContainsKey(texture.name)) {
				dict.Add(texture.name, makeSprite(texture));
			}
		}

		endRequest();
	}

	/**
	 * List<Sprite> 에 스프라이트를 추가한다. (요청한 순서대로)
	 */
	public static void procSprTexture(Texture2D texture, object obj)
	{
		List<Sprite> list = obj as List<Sprite>;

		if (texture != null && list != null) {
			// Sprites are appended in the order the callbacks run.
			list.Add(makeSprite(texture));
		}

		endRequest();
	}

	/**
	 * SD 스파인 (ArmyBase) 을 UI 에 띄운다. 애니메이션은 호출한 쪽이 정한 startingAnimation.
	 */
	public static void procArmySpineUI(SkeletonDataAsset skelData, object obj)
	{
		SkeletonGraphic target = obj as SkeletonGraphic;

		if (target != null && skelData != null) {
			target.skeletonDataAsset = skelData;

			// An animation the caller already set is kept; only a null or empty one falls back to
			// "idle".
			if (target.startingAnimation == null || target.startingAnimation.Length <= 0) {
				target.startingAnimation = "idle";
			}
			target.startingLoop = true;
			// Initialize(true) rebuilds the skeleton from the newly assigned asset.
			target.Initialize(true);

			// The object is activated only once its skeleton data has been set.
			target.gameObject.SetActive(true);
		}

		endRequest();
	}

	/**
	 * 캐릭터 스파인 (CharMain) : basic 반복
	 */
	public static void procCharSpine(object objSpine, object objMaterial, object objTarget)
	{
		setCharSpine(objSpine, objMaterial, objTarget, "basic");
	}

	/**
	 * 리더 캐릭터 스파인 (CharLeader 등) : idle 반복
	 */
	public static void procCharSpineLeader(object objSpine, object objMaterial, object objTarget)
	{
		setCharSpine(objSpine, objMaterial, objTarget, "idle");
	}

	private static void setCharSpine(object objSpine, object objMaterial, object objTarget, string animation)
	{
		SkeletonGraphic target = objTarget as SkeletonGraphic;

		if (target != null) {
			target.skeletonDataAsset = objSpine as SkeletonDataAsset;

			// A null material leaves the target's current material in place.
			if (objMaterial != null) {
				target.material = objMaterial as Material;
			}

			target.startingLoop = true;
			target.startingAnimation = animation;
			target.Initialize(true);

			target.gameObject.SetActive(true);
		}

		endRequest();
	}

	//======================================================
	// 웹 이미지 (배너, 결제 상품 이미지)
	// 게임 서버의 이미지 경로 (Comm.imageUrl) 기준의 경로를 받는다.
	//======================================================

	public static void LoadTextureWeb(string url, RawImage img)
	{
		// A null target still releases the request count.
		if (img == null) {
			endRequest();
			return;
		}

		// On a memory hit the image is shown and the count released here. On a miss the release is
		// left to requestWeb or procWebTexture.
		Texture2D tex = loadWebFromMemory(url);
		if (tex != null) {
			img.texture = tex;
			img.enabled = true;
			endRequest();
			return;
		}

		requestWeb(url, img);
	}

	public static void LoadTextureWebSet(string url, Action<Texture2D> callback)
	{
		// A null callback still releases the request count.
		if (callback == null) {
			endRequest();
			return;
		}

		Texture2D tex = loadWebFromMemory(url);
		if (tex != null) {
			callback(tex);
			endRequest();
			return;
		}

		requestWeb(url, callback);
	}

	private static Texture2D loadWebFromMemory(string url)
	{
		// A null url cannot be a dictionary key, so it is treated as a miss, and requestWeb then
		// rejects it.
		if (url == null) {
			return null;
		}

		Texture2D tex;
		// A cached texture that Unity has destroyed compares equal to null, so it counts as a miss
		// and is downloaded again.
		if (webCache.TryGetValue(url, out tex) && tex != null) {
			return tex;
		}
		return null;
	}

	private static void requestWeb(string url, object target)
	{
		if (url == null || url.Length <= 0) {
			endRequest();
			return;
		}

		// 게임 서버 접속 전에는 받을 곳이 없다.
		if (!Comm.isAlive() || Comm.imageUrl == null || Comm.imageUrl.Length <= 0) {
			// Without a live connection and an image base url, the request ends here and the
			// target is left unchanged.
			endRequest();
			return;
		}

		string path = url;
		// Keeps the joined path from having a double slash, e.g. "/banner/a.png" becomes
		// "banner/a.png" when imageUrl ends with "/".
		if (Comm.imageUrl.EndsWith("/") && path.StartsWith("/")) {
			path = path.Substring(1);
		}

		// The untrimmed url is passed as the key, so the cache entry matches what
		// loadWebFromMemory looks up.
		Comm.requestWeb(path, procWebTexture, target, url);
	}

	private static void procWebTexture(Response res, object target, string key)
	{
		// The count is released first, so each early return below still marks the request as done.
		endRequest();

		// Only an Ok response carrying an "image" entry goes on.
		if (res.status != Response.Status.Ok || res.data == null || !res.data.ContainsKey("image")) {
			return;
		}

		Texture2D tex = res.data["image"] as Texture2D;
		if (tex == null) {
			return;
		}

		if (key != null) {
			// A later download for the same url replaces the cached texture.
			webCache[key] = tex;
		}

		// The two target kinds match the two public entry points: a RawImage from LoadTextureWeb
		// and a callback from LoadTextureWebSet.
		if (target is RawImage) {
			RawImage img = target as RawImage;
			if (img != null) {
				img.texture = tex;
				img.enabled = true;
			}
		} else if (target is Action<Texture2D>) {
			(target as Action<Texture2D>)(tex);
		}
	}
}
