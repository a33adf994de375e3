/*
 * Builds and moves the layered, scrolling background of the defence stage. After init stores the
 * stage object, prepare finds the four layer transforms and the cover and makes the cover
 * transparent. It then tiles each layer from textures chosen by the map's image key, sets the
 * camera limits and calls the callback. Given the camera size and x, the adjust methods place each
 * layer at its own fraction of the camera position, with heights and foreground scale depending on
 * size. getBgColor maps the same key to a fill color, and coverShow and coverHide fade the cover
 * using a reference count.
 */
using UnityEngine;

public class DefenceBGControl {
    static MonoBehaviour mb;
    static GameObject stage;

    /// <summary>
    /// Fill colors returned by getBgColor, one for each map image key it recognizes.
    /// </summary>
    public static Color grassBgColor = new Color32(97, 213, 255, 255);
    public static Color nightGrassBgColor = new Color32(6, 45, 144, 255);
    public static Color riverBgColor = new Color32(22, 137, 228, 255);
    public static Color dayRiverBgColor = new Color32(77,225,255,5);
    public static Color canyonBgColor = new Color32(33,184,255,255);
    public static Color nightCanyonBgColor = new Color32(6,45,144,255);
    public static Color riverwarBgColor = new Color32(8,47,81,255);
    public static Color siegeBgColor = new Color32(47,47,72,255);
    public static Color daySiegeBgColor = new Color32(97,213,255,255);
    public static Color daySiegeFireBgColor = new Color32(97, 212, 253, 255);
    public static Color desertBgColor = new Color32(119, 218, 255, 255);

    /// <summary>
    /// Replaces the computed maxCameraSize whenever that value reaches 8 or more.
    /// </summary>
    const float MAX_CAMERA_SIZE = 7.0f;
    /// <summary>
    /// Parallax factors read by bgAdjust, backAdjust and ffrontAdjust; the upper-case constants
    /// instead scale the tiles built in setTileByKey.
    /// </summary>
    static float backRatio = 1.2f;
    static float middleRatio = 1.6f;
    static float ffrontRatio = 1.0f;
    const float FFRONT_RATIO = 1.2f;
    const float FRONT_RATIO = 1.0f;
    const float MIDDLE_RATIO = 1.0f;
    const float BACK_RATIO = 2.0f;

    public static float uiHeightRatio = 0.25f;

    /// <summary>
    /// Set in setTileByKey from the map length; the adjust methods use the two size bounds to turn
    /// a camera size into a 0 to 1 ratio.
    /// </summary>
    public static float maxCameraX;
    public static float maxCameraSize;
    public static float minCameraSize;

    static Transform ffrontTransform;
    static Transform frontTransform;
    static Transform middleTransform;
    static Transform backTransform;

    static Transform coverTransform;
    /// <summary>
    /// Number of coverShow calls not yet matched by a coverHide.
    /// </summary>
    public static int coverCount;

    public static void init( MonoBehaviour mb, GameObject stage ){
        DefenceBGControl.mb = mb;
        DefenceBGControl.stage = stage;
    }

	/// <summary>
	/// init must run first, since these lookups use the stored stage. FadeTo with zero time makes
	/// the cover transparent at once, and the callback runs after tiling within this same call.
	/// </summary>
	public static void prepare(System.Action callback){
        
		ffrontTransform = stage.transform.Find( "근근경" );
		frontTransform = stage.transform.Find( "근경" );
		middleTransform = stage.transform.Find( "중경" );
        backTransform = stage.transform.Find( "원경" );
        coverTransform = stage.transform.Find("배경암막");
        coverCount = 0;
        iTween.FadeTo(coverTransform.gameObject, 0.0f, 0.0f);


        setTileByKey();
		callback();
	}

	/// <summary>
	/// Object.Destroy is deferred to the end of the frame, so childCount stays fixed during each
	/// loop and every child is reached. The children still exist for the rest of this frame, so a
	/// setTileByKey in the same frame would find them and skip rebuilding.
	/// </summary>
	public static void clearBgLayer(){
		if( ffrontTransform.childCount > 0 ){
			for( int i = 0; i < ffrontTransform.childCount; i++ ){
				Object.Destroy( ffrontTransform.GetChild( i ).gameObject );
			}	
		}

		if( frontTransform.childCount > 0 ){
			for( int i = 0; i < frontTransform.childCount; i++ ){
				Object.Destroy( frontTransform.GetChild( i ).gameObject );
			}	
		}

		if( middleTransform.childCount > 0 ){
			for( int i = 0; i < middleTransform.childCount; i++ ){
				Object.Destroy( middleTransform.GetChild( i ).gameObject );
			}	
		}

        if (backTransform.childCount > 0)
        {
            for (int i = 0; i < backTransform.childCount; i++)
            {
                Object.Destroy(backTransform.GetChild(i).gameObject);
            }
        }
	}

    /// <summary>
    /// Tile counts round up so that each layer spans the map: with map length 3000 and a 1024-pixel
    /// back texture scaled by 2, 3000 / 2048 is about 1.46, giving 2 tiles. The texture width is
    /// multiplied by a float ratio, so the division is done in floating point.
    /// </summary>
    public static void setTileByKey()
    {
        int mapLength = InterDefence.map.length;

        string mapImageKey = InterDefence.map.mapImageKey;

        Texture2D ffrontTexture = Resources.Load("Defence/BG/FFRONT_" + mapImageKey) as Texture2D;
        Texture2D frontTexture = Resources.Load("Defence/BG/FRONT_" + mapImageKey) as Texture2D;
        Texture2D middleTexture = Resources.Load("Defence/BG/MIDDLE_" + mapImageKey) as Texture2D;
        Texture2D backTexture = Resources.Load("Defence/BG/BACK_" + mapImageKey) as Texture2D;

        int ffrontTile = (int)System.Math.Ceiling(mapLength / (ffrontTexture.width * FFRONT_RATIO));
        int frontTile = (int)System.Math.Ceiling(mapLength / (frontTexture.width * FRONT_RATIO));
        int middleTile = (int)System.Math.Ceiling(mapLength / (middleTexture.width * MIDDLE_RATIO));
        int backTile = (int)System.Math.Ceiling(mapLength / (backTexture.width * BACK_RATIO));

        // 그림 숫자 조정.
        if (ffrontTransform.childCount == 0
            && frontTransform.childCount == 0
            && middleTransform.childCount == 0
            && backTransform.childCount == 0)
        {
            // 근근경 타일 배치.
            float ffrontY = -0.9f;
            // The pivot is the bottom-left corner, so each tile's x is its left edge. Rows are
            // centred on x 0 by starting at minus half the total width; for example, two tiles 10
            // units wide start at -10 and 0 and cover -10 to 10.
            Sprite ffrontSprite = Sprite.Create(ffrontTexture, new Rect(0f, 0f, ffrontTexture.width, ffrontTexture.height), new Vector2(0f, 0f));
            // World width of one tile: pixel width times the scale, divided by the sprite's pixels
            // per unit, which Sprite.Create sets to 100 when none is given.
            float ffrontWidth = ffrontTexture.width * FFRONT_RATIO / ffrontSprite.pixelsPerUnit;
            float firstX = ffrontWidth * ffrontTile / -2;
            for (int i = 0; i < ffrontTile; i++)
            {
                GameObject ffront = new GameObject("Ffront" + i);
                ffront.AddComponent<SpriteRenderer>().sprite = ffrontSprite;
                ffront.transform.localScale *= FFRONT_RATIO;
                ffront.transform.SetParent(ffrontTransform);
                ffront.transform.position = new Vector3(firstX + i * ffrontWidth, ffrontY);
            }

            // In PVP, one prefab instance sits over the centre of each near tile. It is raised by
            // half the scaled tile height and placed at z -0.01, so it is offset in depth from the
            // tiles.
            if( InterDefence.type == InterDefence.DefenceType.PVP )
            {
                // ffrontTransform 에다 캐슬 만들어놓자.
                for (int i = 0; i < ffrontTile; i++)
                {
                    GameObject obj = Object.Instantiate( Resources.Load<GameObject>( "Defence/BG/FFRONT_PVP" ) );
                    obj.transform.localScale *= FFRONT_RATIO;
                    obj.transform.SetParent(ffrontTransform);
                    obj.transform.position = new Vector3(firstX + i * ffrontWidth + ffrontWidth / 2, ffrontY + Mathf.Abs(ffrontTexture.height * FFRONT_RATIO / ffrontSprite.pixelsPerUnit / 2), -0.01f);
                }
            }

            // 근경 배치
            float frontY = 0.2f;
            Sprite frontSprite = Sprite.Create(frontTexture, new Rect(0f, 0f, frontTexture.width, frontTexture.height), new Vector2(0f, 0f));
            float frontWidth = frontTexture.width * FRONT_RATIO / frontSprite.pixelsPerUnit;
            firstX = frontWidth * frontTile / -2;
            for (int i = 0; i < frontTile; i++)
            {
                GameObject front = new GameObject("Front" + i);
                front.AddComponent<SpriteRenderer>().sprite = frontSprite;
                front.transform.localScale *= FRONT_RATIO;
                front.transform.SetParent(frontTransform);
                // Front tiles use localPosition, unlike the other layers, so their placement is
                // relative to the front layer transform.
                front.transform.localPosition = new Vector3(firstX + i * frontWidth, frontY, 0);
            }


            // 중경 배치
            float middleY = 0.5f;
            Sprite middleSprite = Sprite.Create(middleTexture, new Rect(0f, 0f, middleTexture.width, middleTexture.height), new Vector2(0f, 0f));
            float middleWidth = middleTexture.width * MIDDLE_RATIO / middleSprite.pixelsPerUnit;
            firstX = middleWidth * middleTile / -2;
            for (int i = 0; i < middleTile; i++)
            {
                GameObject middle = new GameObject("Middle" + i);
                middle.AddComponent<SpriteRenderer>().sprite = middleSprite;
                middle.transform.localScale *= MIDDLE_RATIO;
                middle.transform.SetParent(middleTransform);
                middle.transform.position = new Vector3(firstX + i * middleWidth, middleY);
            }

            // 원경 배치.
            float backY = 3.0f;
            Sprite backSprite = Sprite.Create(backTexture, new Rect(0f, 0f, backTexture.width, backTexture.height), new Vector2(0f, 0f));
            float backWidth = backTexture.width * BACK_RATIO / backSprite.pixelsPerUnit;
            firstX = backWidth * backTile / -2;
            for (int i = 0; i < backTile; i++)
            {
                GameObject back = new GameObject("Back" + i);
                back.AddComponent<SpriteRenderer>().sprite = backSprite;
                back.transform.SetParent(backTransform);
                back.transform.localScale *= BACK_RATIO;
                back.transform.position = new Vector3(firstX + i * backWidth, backY);
            }

            // Limits come from the map length in world units, using the front sprite's pixels per
            // unit, and are set only when the tiles are built. Example: length 3200 at 100 pixels
            // per unit gives 32 units, maxCameraX 16 and maxCameraSize 9, which is 8 or more and
            // becomes 7; length 2400 gives 6.75, which is kept.
            maxCameraX = (InterDefence.map.length / frontSprite.pixelsPerUnit) / 2;
            maxCameraSize = (InterDefence.map.length / frontSprite.pixelsPerUnit) * 0.28125f;

            maxCameraSize = maxCameraSize < 8.0f ? maxCameraSize : MAX_CAMERA_SIZE;
            minCameraSize = 5.0f;
        }
    }

	/// <summary>
	/// Any key other than 1 to 11 returns opaque black, because the three-argument Color
	/// constructor sets alpha to 1.
	/// </summary>
	public static Color getBgColor(){
        if (InterDefence.map.mapImageKey == "1")
        {
            return grassBgColor;
        }
        else if (InterDefence.map.mapImageKey == "2")
        {
            return riverBgColor;
        }
        else if (InterDefence.map.mapImageKey == "3")
        {
            return canyonBgColor;
        }
        else if (InterDefence.map.mapImageKey == "4")
        {
            return riverwarBgColor;
        }
        else if (InterDefence.map.mapImageKey == "5")
        {
            return siegeBgColor;
        }
        else if (InterDefence.map.mapImageKey == "6")
        {
            return nightGrassBgColor;
        }
        else if (InterDefence.map.mapImageKey == "7")
        {
            return nightCanyonBgColor;
        }
        else if (InterDefence.map.mapImageKey == "8")
        {
            return daySiegeBgColor;
        }
        else if (InterDefence.map.mapImageKey == "9")
        {
            return daySiegeFireBgColor;
        }
        else if (InterDefence.map.mapImageKey == "10")
        {
            return dayRiverBgColor;
        }
        else if (InterDefence.map.mapImageKey == "11")
        {
            return desertBgColor;
        }
		return new Color (0, 0, 0);
	}

    /// <summary>
    /// Example with min 5, max 7 and size 6: ratio 0.5, middlePos 1.7, middleY 2.6 and middleX 0.15
    /// × cameraX. Across the size range middleX goes from 0.2 to 0.1 of cameraX, so the middle
    /// layer follows the camera by only a fraction of its movement.
    /// </summary>
    public static void bgAdjust( float size, float cameraX )
    {
        float targetMinSize = minCameraSize;
        float targetMaxSize = maxCameraSize;

        // 보정 비율 : 0 ~ 1
        float ratio = (size - targetMinSize) / (targetMaxSize - targetMinSize);
        float middlePos = ratio * (1 - middleRatio / 2) + middleRatio;
        float middleY = ratio * 1.2f + 2.0f;

        float middleX = cameraX - cameraX * (middlePos / 2);

        // The z values order the layers: back at 20, middle at 10, near at -2.
        middleTransform.position = new Vector3(middleX, middleY, 10);

        backAdjust(size, cameraX);
        ffrontAdjust(size, cameraX);
        coverAdjust(size, cameraX);
    }

    /// <summary>
    /// With backRatio 1.2, backPos runs from 1.2 to 1.6 as ratio goes from 0 to 1. backX then goes
    /// from 0.4 to 0.2 of cameraX, and backY rises from 2.0 to 3.8.
    /// </summary>
    public static void backAdjust(float size, float cameraX)
    {
        float targetMinSize = minCameraSize;
        float targetMaxSize = maxCameraSize;

        float ratio = (size - targetMinSize) / (targetMaxSize - targetMinSize);
        float backPos = ratio * (1 - backRatio / 2) + backRatio;
        float backY = ratio * 1.8f + 2.0f;
        float backX = cameraX - cameraX * (backPos / 2);

        backTransform.position = new Vector3(backX, backY, 20);
    }

    /// <summary>
    /// With ffrontRatio 1, ffrontPos runs from 1 to 1.5 and ffrontX from 0 to -0.5 of cameraX, so
    /// this layer moves against the camera. Its scale grows from 1.5 to 2, and it drops by ratio
    /// squared times 0.5, which is 0.125 at ratio 0.5.
    /// </summary>
    public static void ffrontAdjust(float size, float cameraX)
    {
        float targetMinSize = minCameraSize;
        float targetMaxSize = maxCameraSize;

        float ratio = (size - targetMinSize) / (targetMaxSize - targetMinSize);
        float ffrontPos = ratio * (1 - ffrontRatio / 2) + ffrontRatio;
        float ffrontY = ratio * ratio * 0.5f;
        float ffrontX = cameraX - cameraX * (ffrontPos);

        ffrontTransform.localScale = new Vector3(1.5f + 0.5f * ratio, 1.5f + 0.5f * ratio, 1);
        ffrontTransform.position = new Vector3(ffrontX, -1 * (ffrontY), -2);
    }

    /// <summary>
    /// Only x follows the camera; the cover keeps its y and z.
    /// </summary>
    public static void coverAdjust(float size, float cameraX)
    {
        float targetMinSize = minCameraSize;
        float targetMaxSize = maxCameraSize;

        float ratio = (size - targetMinSize) / (targetMaxSize - targetMinSize);
        float coverPos = ratio;
        Vector3 tmp = coverTransform.position;
        tmp.x = cameraX;

        coverTransform.position = tmp;
    }

    /// <summary>
    /// Only the first show starts a 0.2 s fade to opaque, and only the hide that brings the count
    /// back to zero fades it out. Example: show, show, hide leaves the count at 1 and the cover
    /// visible.
    /// </summary>
    public static void coverShow()
    {
        if (coverCount == 0)
        {
            iTween.FadeTo(coverTransform.gameObject, 1.0f, 0.2f);
        }
        coverCount++;
    }

    /// <summary>
    /// A hide with the count already at zero is ignored, so the count never goes negative.
    /// </summary>
    public static void coverHide()
    {
        if (coverCount > 0)
        {
            coverCount--;
            if (coverCount == 0)
            {
                iTween.FadeTo(coverTransform.gameObject, 0.0f, 0.2f);
            }
        }
    }
}
