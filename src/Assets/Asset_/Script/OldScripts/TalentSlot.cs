/*
 * Draws one trait slot, which can be empty, locked with an unlock cost, or filled with a trait on
 * a category-coloured frame. When status is 0, Build plays an opening effect for half a second
 * before the detail appears. Once the detail is drawn, status becomes 10, so later builds skip the
 * effect. Clear does not reset status. Clicks forward the trait to CardData.viewTraitCallback, or
 * the lock index to CardData.onUnLockCallback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TalentSlot : MonoBehaviour
{
    public Image imgBg;
    public Image imgSlotGreen;
    public Image imgSlotRed;
    public Image imgSlotBlue;
    public Text textName;
    public Text textEmpty;
    public Button btnLock;
    public Text textCost;
    public GameObject objEffectOpen;
    public bool isCurView = false;

    public TraitModel traitModel;
    public int lockIdx = 0;

    /// <summary>
    /// Build plays the opening effect only while this is 0, and BuildDetail sets it to 10.
    /// </summary>
    public int status = -1;
    
	public void Clear()
    {
        imgBg.enabled = false;
        imgSlotGreen.enabled = false;
        imgSlotRed.enabled = false;
        imgSlotBlue.enabled = false;
        textName.enabled = false;
        textEmpty.enabled = false;
        btnLock.gameObject.SetActive(false);

        this.traitModel = null;
        this.isCurView = false;

        if (objEffectOpen.activeSelf)
        {
            objEffectOpen.SetActive(false);
        }
    }

    public void Build(TraitModel model)
    {
        // A null model shows the background and the empty label in its own colour, and leaves
        // traitModel unchanged.
        if (model == null)
        {
            imgBg.enabled = true;
            textEmpty.enabled = true;
            textEmpty.color = Number.hexToColor("433913ff");
            return;
        }
        this.traitModel = model;
        if(status == 0)
        {
            BuildEffect();
        } else
        {
            BuildDetail();
        }
    }

    public void BuildEffect()
    {
        objEffectOpen.SetActive(true);
        // Rebind resets the Animator so the effect plays from its start each time it is turned on.
        objEffectOpen.GetComponent<Animator>().Rebind();
        StartCoroutine(startEffect());
    }

    /// <summary>
    /// Shows only the background, waits 0.5 s, then draws the detail, which also hides the effect
    /// object.
    /// </summary>
    IEnumerator startEffect()
    {
        BuildBlank();
        yield return new WaitForSeconds(0.5f);

        BuildDetail();
    }

    void BuildDetail()
    {
        imgBg.enabled = true;

        if (objEffectOpen.activeSelf) {
            objEffectOpen.SetActive(false);
        }


        // Categories 1 and 2 get the red frame, 3 and 4 the blue one, and everything else the
        // green one, each with its own name colour.
        if (this.traitModel.category == 1 || this.traitModel.category == 2)
        {
            this.imgSlotRed.enabled = true;
            this.textName.color = Number.hexToColor("ffffffff");
        }
        else if (this.traitModel.category == 3 || this.traitModel.category == 4)
        {
            this.imgSlotBlue.enabled = true;
            this.textName.color = Number.hexToColor("c2ccfeff");
        } else
        {
            this.imgSlotGreen.enabled = true;
            this.textName.color = Number.hexToColor("31470bff");
        }
        this.lockIdx = 0;

        this.textName.enabled = true;
        this.textName.text = this.traitModel.name;

        status = 10;
    }

    /// <summary>
    /// Build(null) and BuildBlankEmpty each set their own empty-label colour, so this recolouring
    /// has to come after them.
    /// </summary>
    public void onEmptyColor()
    {
        this.textEmpty.color = Number.hexToColor("d6c996ff");
    }

    public void BuildBlank()
    {
        imgBg.enabled = true;
    }

    // 진짜 비어있음.
    public void BuildBlankEmpty()
    {
        imgBg.enabled = true;

        this.textEmpty.enabled = true;
        this.textEmpty.color = Number.hexToColor("ffffffff");
    }

    /// <summary>
    /// Shows the lock button greyed out and not clickable, with the cost for lockIdx 1–3 read from
    /// Value. A missing or non-positive cost, or any other index, shows 10.
    /// </summary>
    public void BuildLockDisable(int lockIdx) {
        imgBg.enabled = true;
        btnLock.gameObject.SetActive(true);
        btnLock.GetComponent<Image>().material = ImageLoader.grayMaterial;
        btnLock.interactable = false;

        int value= 0;

        if(lockIdx == 1)
        {
            value = Value.getValueInt("ValueTraitUnLock");
        } else if(lockIdx == 2)
        {
            value = Value.getValueInt("ValueTraitUnLock2");
        } else if(lockIdx == 3)
        {
            value = Value.getValueInt("ValueTraitUnLock3");
        }
        if(value <= 0)
        {
            value = 10;
        }
        
        textCost.text = value.ToString();
    }

    /// <summary>
    /// Clickable form of BuildLockDisable with the normal material. It has no fallback, so an
    /// unknown index or a missing value shows 0.
    /// </summary>
    public void BuildLock(int lockIdx)
    {
        imgBg.enabled = true;
        btnLock.gameObject.SetActive(true);
        btnLock.GetComponent<Image>().material = null;
        btnLock.interactable = true;

        int value = 0;

        if (lockIdx == 1)
        {
            value = Value.getValueInt("ValueTraitUnLock");
        }
        else if (lockIdx == 2)
        {
            value = Value.getValueInt("ValueTraitUnLock2");
        }
        else if (lockIdx == 3)
        {
            value = Value.getValueInt("ValueTraitUnLock3");
        }

        textCost.text = value.ToString();
    }
    
    public void onClickThis()
    {
        if (CardData.viewTraitCallback != null && this.traitModel != null)
        {
            CardData.viewTraitCallback(this.traitModel);
        }
    }

    public void onClickUnLock()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click");

        if (CardData.onUnLockCallback != null)
        {
            CardData.onUnLockCallback(this.lockIdx);
        }
    }
}
