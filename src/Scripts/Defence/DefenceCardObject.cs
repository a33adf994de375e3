/*
 * UI behaviour of one hand card: it caches its child parts, shows a radial cooldown fill based on
 * how much of its cost the player has, and animates itself out of the hand when played. isLock
 * gates play. A card starts locked, attachToQ locks it again, and unlock releases it. fadeChild
 * locks it before a scale-up tween that ends in setLock, which hides and detaches the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class DefenceCardObject : MonoBehaviour
{
    public GameObject ctObject;
    public Vector3 coolScale, enableScale;
    public GameObject[] part = new GameObject[5];
    public bool isLock = true;
    public GameObject disableCover;
    float cost;
    public Color waitColor, coolColor;

    void Start()
    {
        part[0] = transform.Find("뒷판").gameObject;
        part[1] = transform.Find("포트레이트").gameObject;
        part[2] = transform.Find("테두리").gameObject;
        part[3] = transform.Find("비용").gameObject;
        part[4] = transform.Find("병종").gameObject;

        coolScale = transform.localScale;
        enableScale = coolScale;

        ctObject = transform.Find("쿨타임").gameObject;
        // Locked, waiting cards use the same overlay colour at 65% of its alpha.
        coolColor = ctObject.GetComponent<Image>().color;
        waitColor = coolColor;
        waitColor.a = coolColor.a * 0.65f;

        // Both overlays are moved to the last sibling so they draw above the card parts.
        ctObject.transform.SetAsLastSibling();

        disableCover = transform.Find("사용불가").gameObject;
        disableCover.transform.SetAsLastSibling();

        // The cost is read from the cost label's text, so that label must hold a plain number when
        // Start runs.
        cost = float.Parse(transform.Find("비용").gameObject.GetComponent<Text>().text);

        disableCover.SetActive(false);
    }

    public void attachToSlot(Transform slot)
    {
        transform.SetParent(slot);
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
        slot.GetComponent<Button>().targetGraphic = transform.Find("포트레이트").GetComponent<RawImage>();
    }

    public void attachToQ(Transform qt)
    {
        isLock = true;
        gameObject.SetActive(true);
        transform.SetParent(qt);
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
    }

    public bool getLockState() { return isLock; }
    public void unlock() { isLock = false; }

    public void setLock()
    {
        gameObject.SetActive(false);
        gameObject.transform.SetParent(null);
    }

    void Update()
    {
        if (DefenceMain.state == DefenceMain.DefenceState.Play) checkCooltime();
    }

    public void checkCooltime()
    {
        // The cover is hidden when the cost is affordable now or reachable at max money; otherwise
        // the card shows a full fill plus the cover.
        if (DefenceMain.base1.getMaxMoney() >= cost || DefenceMain.base1.money >= cost)
        {
            disableCover.SetActive(false);
            float timer;
            if (isLock)
            {
                ctObject.GetComponent<Image>().color = waitColor;
                timer = 1;
            }
            else
            {
                ctObject.GetComponent<Image>().color = coolColor;
                // The fill shows the missing share of the cost: cost 10 with 4 money gives 0.6,
                // and at 10 or more the value is at most 0 and the card takes its enabled scale.
                timer = 1.0f - (DefenceMain.base1.money / cost);
                if (timer <= 0)
                {
                    gameObject.transform.localScale = enableScale;
                }
                else
                {
                    gameObject.transform.localScale = coolScale;
                }
            }
            ctObject.GetComponent<Image>().fillAmount = timer;
        }
        else
        {
            ctObject.GetComponent<Image>().fillAmount = 1;
            disableCover.SetActive(true);
        }
    }

    public void fadeChild(float a, float time)
    {
        GetComponent<Button>().enabled = false;

        // Locking here keeps playHand from accepting this card again while it fades.
        GetComponent<DefenceCardObject>().isLock = true;

        // iTween sends setLock to this object when the 0.2s scale-up finishes.
        iTween.ScaleTo(gameObject, iTween.Hash("scale", transform.localScale * 1.1f, "time", 0.2, "oncomplete", "setLock"));

        foreach (GameObject go in part)
        {
            if (go.GetComponent<RawImage>() != null)
            {
                go.GetComponent<RawImage>().CrossFadeAlpha(a, time, false);
            }
            else if (go.GetComponent<Text>() != null)
            {
                go.GetComponent<Text>().CrossFadeAlpha(a, time, false);
            }
        }
    }
}
