/*
 * A floating popup that shows either a trait's name or image or a condition icon, then animates
 * and destroys itself. initTraitText or initCondText picks the background, sprite and text and
 * sets textType, and runTextAnimation uses textType to start an iTween chain. Each tween step
 * names the next public method in its oncomplete string, and the chain ends in endTextPlay.
 */
using UnityEngine;
using System.Collections;

public class DTextObject : MonoBehaviour {

	private enum CondID
	{
		STUN,
		FREEZE,
		IMMUNE,
		ELECTRIC
	}
	
	public enum TextType
	{
		TRAIT,
		MISS,
		CONDITION
	}

	private SpriteRenderer textImage;
	private TextMesh textMesh;
	private Color32 colorAttack = new Color32 (165, 5, 5, 255);
	private Color32 colorDefence = new Color32(30, 81, 175, 255);
	private Color32 colorSupport = new Color32 (5, 71, 8, 255);
	public Color32 colorNormal = new Color32(255, 255, 255, 255);
	private TextType textType;

	/// <summary>
	/// initCondText indexes this by condition: Stun 0, Freeze 1, Invincible 2, Electric 3, the same
	/// order as CondID, with Invincible in the IMMUNE slot.
	/// </summary>
	public Sprite[] TextArray; // Sprites of MISS, IMMUNNE..
	public GameObject traitBg;
	public GameObject attackBg;
	public GameObject defenceBg;
	public GameObject supportBg;
	private GameObject currentBg;

	public void Init (TextType type)
	{
		textImage = transform.Find ("image").GetComponent<SpriteRenderer> ();
		type = textType;

		if (type == TextType.TRAIT)
						textImage.sprite = TextArray [0];

		runTextAnimation ();
	}
	
	public void initTraitText(DTrait trait)
	{
		// The trait background is turned on before the NONE check, so a NONE trait leaves it shown
		// with no animation, and nothing here destroys the object.
		traitBg.SetActive(true);

		if (trait.traitType == DTrait.TraitType.NONE)
			return;

		textMesh = transform.Find("text").GetComponent<TextMesh>();
		textType = TextType.TRAIT;

		if (trait.traitType == DTrait.TraitType.ATTACK)
		{
			currentBg = attackBg;
			attackBg.SetActive(true);
			defenceBg.SetActive(false);
			supportBg.SetActive(false);
			textMesh.color = colorAttack;
		}
		else if (trait.traitType == DTrait.TraitType.DEFENCE)
		{
			currentBg = defenceBg;
			attackBg.SetActive(false);
			defenceBg.SetActive(true);
			supportBg.SetActive(false);
			textMesh.color = colorDefence;
		}
		else if (trait.traitType == DTrait.TraitType.SUPPORT)
		{
			currentBg = supportBg;
			attackBg.SetActive(false);
			defenceBg.SetActive(false);
			supportBg.SetActive(true);
			textMesh.color = colorSupport;
		}
		else
		{
			attackBg.SetActive(false);
			defenceBg.SetActive(false);
			supportBg.SetActive(false);
			textMesh.color = colorNormal;
		}

		// 특성 스파인 작업에 따른 분기처리
		textMesh.text = trait.getTrait().name + "!";
		// Only a trait whose image is in the sprite dictionary animates; otherwise the trait's id
		// has gone to DefenceMain.initTraitSpine and this popup is destroyed at once.
		bool ret = setTraitImage(trait);

		if (ret)
			runTextAnimation ();
		else
			Destroy(gameObject);

	}

	// 특성 이펙트 분기처리 (사용 이펙트나 이미지가 없는경우 FALSE 리턴)
	private bool setTraitImage(DTrait trait)
	{
		bool check = false;

		string traitImgName = trait.getTrait().image;


		textImage = transform.Find("image").GetComponent<SpriteRenderer>();

		// The key is the trait data's image name; a missing key hands the trait's id to
		// initTraitSpine instead.
		if (DefenceMain.TraitSpriteDict.ContainsKey(traitImgName))
		{
			textImage.sprite = DefenceMain.TraitSpriteDict[traitImgName];
			textImage.gameObject.SetActive(true);
			textMesh.gameObject.SetActive(false);
			check = true;
		}
		else
		{
			DefenceMain.initTraitSpine(trait.getTrait().id);

			textImage.gameObject.SetActive(false);
			textMesh.gameObject.SetActive(true);
			check = false;
		}

		return check;
	}
	
	public void initCondText(DUnit.UnitCond cond)
	{
		traitBg.SetActive(false);
		textImage = transform.Find("image").GetComponent<SpriteRenderer>();
		textImage.gameObject.SetActive(true);

		textMesh = transform.Find("text").GetComponent<TextMesh>();
		textMesh.gameObject.SetActive(false);

		textType = TextType.CONDITION;

		// Any other condition returns before runTextAnimation, so the popup stays shown with no
		// tween to destroy it.
		if (cond == DUnit.UnitCond.Freeze)
			textImage.sprite = TextArray [1];
		else if (cond == DUnit.UnitCond.Electric)
			textImage.sprite = TextArray [3];
		else if (cond == DUnit.UnitCond.Stun)
			textImage.sprite = TextArray [0];
		else if (cond == DUnit.UnitCond.Invincible)
			textImage.sprite = TextArray [2];
		else
			return;
		runTextAnimation ();
	}


	public void runTextAnimation()
	{
		// MISS plays nothing; textType defaults to TRAIT until an init method sets it.
		switch (textType)
		{
		case TextType.TRAIT:
			playTraitText_1 ();
			break;
		case TextType.CONDITION:
			playCondText_1 ();
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Fades in over 0.1s while growing to 1.5 scale; the three trait steps take about 1.2s in all:
	/// 0.1 + 0.1 + 0.5 delay + 0.5.
	/// </summary>
	public void playTraitText_1()
	{
		iTween.FadeFrom(gameObject, iTween.Hash("a",0, "time",0.1f,"easeType",iTween.EaseType.easeOutExpo,
		                                        "oncomplete", "playTraitText_2"));
		
		iTween.ScaleTo(gameObject, iTween.Hash("x",1.5f , "y",1.5f , "time",0.1f ,"easeType",iTween.EaseType.linear));
	}

	public void playTraitText_2()
	{
		iTween.ScaleTo(gameObject, iTween.Hash("x",1f , "y",1f , "time",0.1f ,"easeType",iTween.EaseType.linear,
		                                       "oncomplete", "playTraitText_3"));

	}
	
	public void playTraitText_3()
	{
		iTween.FadeTo(gameObject, iTween.Hash("a",0, "time",0.5f , "delay", 0.5f , "easeType",iTween.EaseType.linear ,
		                                      "oncomplete", "endTextPlay"));	
	}

	// 조건부 텍스트 연출
	public void playCondText_1()
	{
		// Fades in over 0.5s while shrinking from scale 2 over 0.3s; with the 1s fade-out, a
		// condition popup lasts about 1.5s.
		iTween.FadeFrom(gameObject, iTween.Hash("a",0, "time",0.5f,"easeType",iTween.EaseType.easeOutExpo,
		                                        "oncomplete", "playCondText_2"));
		
		iTween.ScaleFrom(gameObject, iTween.Hash("x",2f , "y",2f , "time",0.3f ,"easeType",iTween.EaseType.easeOutExpo));
	}

	public void playCondText_2()
	{
		iTween.FadeTo(gameObject, iTween.Hash("a",0, "time",1f ,"easeType",iTween.EaseType.linear ,
		                                      "oncomplete", "endTextPlay"));	
	}
	
	/// <summary>
	/// The oncomplete strings call this method and the step methods by name, so renaming any of
	/// them breaks the chains.
	/// </summary>
	public void endTextPlay()
	{
		Destroy (gameObject);
	}
	
	// User defined Functions
	IEnumerator textFadeOut ()
	{
		// Alpha falls by 6 per second, so the sprite fades in about 1/6 s, roughly 10 frames at 60
		// fps, before the object is destroyed; other types end after one frame.
		if (textType == TextType.TRAIT)
		{
			Color c = new Color (1f, 1f, 1f, 1f);
			while (c.a > 0f)
			{
				textImage.color = c;
				c.a -= Time.deltaTime * 6.0f;
				yield return null;
			}
			
			Destroy (this.gameObject);
		}
		else
		{
			yield return null;
		}
	}
}
