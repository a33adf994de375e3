/*
 * Drives one slot of a search party display. Clear hides every part and forgets the stored model,
 * index and card id. Build always calls Clear first, then either shows a card's Spine character,
 * loaded asynchronously through TextureLoader, or shows the empty-slot images, and finally picks
 * the description text by slot index.
 */
using UnityEngine;
using Spine.Unity;
using UnityEngine.UI;

class SearchCharSlot : MonoBehaviour {

    public RawImage imgEmpty;
    public RawImage imgRing;
    public GameObject objRing;
    public GameObject objSummon;
    public SkeletonGraphic charView;
	public SkeletonGraphic charViewCar;
    public Text textDesc;
    public RawImage imgBlank;
    public RawImage imgBg;


    private SearchModel model;
    private int idx;
    private int cardId;

    public void Clear()
    {
        imgEmpty.enabled = false;
        charView.gameObject.SetActive(false);
		charViewCar.gameObject.SetActive(false);
        textDesc.text = string.Empty;
        model = null;
        idx = 0;
        cardId = 0;
        imgBlank.enabled = false;
        imgBg.enabled = false;
        imgRing.enabled = false;
        objRing.SetActive(false);
        objSummon.SetActive(false);
    }

    /// <summary>
    /// isAni only adds the summon object; a cardId of zero or less takes the empty-slot branch.
    /// </summary>
    public void Build(SearchModel model, int idx, int cardId, bool isAni = false)
    {
        this.Clear();
        this.model = model;
        this.idx = idx;
        this.cardId = cardId;

        if (cardId > 0)
        {
            if (isAni)
            {
                objSummon.SetActive(true);
            }
            imgBg.enabled = true;
            Card card = CardData.get(cardId);
            ArmyModel armyModel = CardData.getArmyModel(card.card_id);
			// Army type "car" routes the load to charViewCar and any other type to charView. The
			// chosen view is deactivated and its skeleton data and material cleared, so no earlier
			// character shows while the new one loads.
			if (card.model.getArmyTypeStr ().Equals ("car")) {
				this.charViewCar.gameObject.SetActive(false);
				this.charViewCar.skeletonDataAsset = null;
				this.charViewCar.material = null;
				this.charViewCar.startingAnimation = "idle";
				// reqCount is raised before each request is queued, the same pattern the other
				// slots here follow.
				TextureLoader.reqCount++;
				TextureLoader.requestDSpineObject ("ArmyBase", card.model.image, ImageLoader.procArmySpineUI, charViewCar);

			} else {
				this.charView.gameObject.SetActive (false);
				this.charView.skeletonDataAsset = null;
				this.charView.material = null;
				this.charView.startingAnimation = "idle";
				TextureLoader.reqCount++;
				TextureLoader.requestDSpineObject ("ArmyBase", card.model.image, ImageLoader.procArmySpineUI, charView);

			}
            objRing.SetActive(true);
        }
        else
        {
            objRing.SetActive(true);
            imgBlank.enabled = true;
            imgEmpty.enabled = true;
        }
        // Only indexes 1 to 4 have a description; any other index leaves the text empty from
        // Clear.
        switch (idx)
        {
            case 1:
                textDesc.text = model.slot_desc1;
                break;
            case 2:
                textDesc.text = model.slot_desc2;
                break;
            case 3:
                textDesc.text = model.slot_desc3;
                break;
            case 4:
                textDesc.text = model.slot_desc4;
                break;
        }

    }

    public void End()
    {
    }
}
