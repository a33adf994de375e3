/*
 * Shows an integer as a floating number made of sprites, drawn in one of four sprite fonts. The
 * number rises, gets a scale pop for critical hits, fades out, and then the object destroys
 * itself. Init picks the font, fills one digit group from lengthType by digit count, enables only
 * that group, and starts the chain showEffect, dmgEffect, dmgFadeOut. The length field that Init
 * sets is read again by the fade coroutine to know which group and how many digit renderers to
 * tint.
 */
using UnityEngine;
using System.Collections;

public class NumObject : MonoBehaviour {
    public Sprite[] dmgFont;
    public Sprite[] criFont;
    public Sprite[] skillFont;
    public Sprite[] healFont;
    int length;

    public enum NumType { Dmg, CriDmg,SkillDmg,Heal};
    NumType type;

    /// <summary>
    /// The index here is the digit count minus one, and each group has children num0 up to numN,
    /// with num0 holding the most significant digit.
    /// </summary>
    public GameObject[] lengthType;
    void Awake()
    {
    }

	void Start () {

    }

    public void Init(int dmg,NumType type)
    {
        // Hiding every group first leaves only the group enabled below visible.
        foreach (var temp in lengthType)
        {
            temp.SetActive(false);
        }
        this.type = type;
        Sprite[] font;
        switch (this.type)
        {
            case NumType.Dmg:
                font = dmgFont;
                break;
            case NumType.CriDmg:
                font = criFont;
                break;
            case NumType.SkillDmg:
                font = skillFont;
                break;
            case NumType.Heal:
                font = healFont;
                break;
            default:
                font = dmgFont;
                break;
        }

        // For 1234, the digits come out as 1234/1000=1, 234/100=2, 34/10=3 and 4. Integer division
        // already truncates, so FloorToInt only converts the value. Each font must have at least
        // ten sprites, indexed by digit.
        if (dmg >= 1000 && dmg < 10000)
        {
            length = 3;
            lengthType[length].transform.Find("num0").GetComponent<SpriteRenderer>().sprite = font[Mathf.FloorToInt(dmg / 1000)];
            lengthType[length].transform.Find("num1").GetComponent<SpriteRenderer>().sprite = font[Mathf.FloorToInt((dmg % 1000) / 100)];
            lengthType[length].transform.Find("num2").GetComponent<SpriteRenderer>().sprite = font[Mathf.FloorToInt((dmg % 100) / 10)];
            lengthType[length].transform.Find("num3").GetComponent<SpriteRenderer>().sprite = font[Mathf.FloorToInt((dmg % 10))];
        }
        else if (dmg >= 100 && dmg < 1000)
        {
            length = 2;
            lengthType[length].transform.Find("num0").GetComponent<SpriteRenderer>().sprite = font[Mathf.FloorToInt((dmg % 1000) / 100)];
            lengthType[length].transform.Find("num1").GetComponent<SpriteRenderer>().sprite = font[Mathf.FloorToInt((dmg % 100) / 10)];
            lengthType[length].transform.Find("num2").GetComponent<SpriteRenderer>().sprite = font[Mathf.FloorToInt((dmg % 10))];
        }
        else if (dmg >= 10 && dmg < 100)
        {
            length = 1;
            lengthType[length].transform.Find("num0").GetComponent<SpriteRenderer>().sprite = font[Mathf.FloorToInt((dmg % 100) / 10)];
            lengthType[length].transform.Find("num1").GetComponent<SpriteRenderer>().sprite = font[Mathf.FloorToInt((dmg % 10))];
        }
        else if (dmg >= 0 && dmg < 10)
        {
            length = 0;
            lengthType[length].transform.Find("num0").GetComponent<SpriteRenderer>().sprite = font[Mathf.FloorToInt((dmg % 10))];
        }
        else
        {
            // Negative values and values of 10000 or more show four copies of font[9].
            length = 3;
            lengthType[length].transform.Find("num0").GetComponent<SpriteRenderer>().sprite = font[9];
            lengthType[length].transform.Find("num1").GetComponent<SpriteRenderer>().sprite = font[9];
            lengthType[length].transform.Find("num2").GetComponent<SpriteRenderer>().sprite = font[9];
            lengthType[length].transform.Find("num3").GetComponent<SpriteRenderer>().sprite = font[9];
        }

        lengthType[length].SetActive(true);

        showEffect();
    }

    // Update is called once per frame
    void Update () {
	
	}

    void FixedUpdate()
    {

    }

    void showEffect()
    {
        // For a critical hit, the number grows to 1.5 over 0.1s while it rises. After that same
        // delay, dmgEffect shrinks it back to 1.
        if (type == NumType.CriDmg)
        {
            iTween.ScaleTo(gameObject, new Vector3(1.5f, 1.5f, 1.5f), 0.1f);
            iTween.MoveTo(gameObject, transform.position + new Vector3(0, 0.5f, 0), 0.5f);
            Invoke("dmgEffect", 0.1f);
        }
        else
        {
            dmgEffect();
        }
    }

    void dmgEffect()
    {
        if (type == NumType.CriDmg)
        {
            iTween.ScaleTo(gameObject, new Vector3(1f, 1f, 1f), 0.2f);
        }
        else
        {
            iTween.MoveTo(gameObject, transform.position + new Vector3(0, 0.5f, 0), 0.5f);
        }

        StartCoroutine(dmgFadeOut());
    }

    IEnumerator dmgFadeOut()
    {
        Color color = new Color(1, 1, 1, 1);
        // Alpha drops by 2 per second, so the fade lasts about half a second. The inner loop tints
        // num0 through num{length}, which are the children of the active group.
        while (color.a > 0)
        {
            for (int i = 0; i < length + 1; i++) {
                lengthType[length].transform.Find("num" + i).GetComponent<SpriteRenderer>().color = color;
            }
            color.a -= Time.deltaTime * 2;
            yield return null;
        }
        // The object removes itself once it is fully transparent.
        Destroy(transform.gameObject);
    }

}
