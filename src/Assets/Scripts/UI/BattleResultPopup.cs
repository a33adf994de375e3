/*
 * Shows a war result. On enable it reads two ints from the popup data and loads the player's war
 * image, using a fixed fallback name when none is set. It then fills the texts by
 * WarData.war.state. State 3 shows the grade1 result and a next-step note built from the medal
 * count; every other state shows grade2 and a medal reward slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleResultPopup : MonoBehaviour {

    public Text title;

    public RawImage imgCard;

    public BattleGradeIcon icon1;

    public Text textName;
    public Text textDesc;

    public GameObject objSlot;
    public ItemSlot itemSlot;
    public Text textNameSe;

    public GameObject objNext;
    public Text textNext;

    private Popup basePopup;    
    private System.Action callback;

    private void Awake() {
        basePopup = this.GetComponent<Popup>();
    }

	void Start () {
	
	}

    /// <summary>
    /// Resets every field before each enable so nothing from an earlier result shows through.
    /// </summary>
    private void Clear() {
        title.text = string.Empty;
        imgCard.enabled = false;
        textName.text = string.Empty;
        textDesc.text = string.Empty;
        objSlot.SetActive(false);
        textNameSe.text = string.Empty;
        objNext.SetActive(false);
    }

	private void OnEnable() {
        this.Clear();

        object[] data = basePopup.getData().data;
        
        // data[0] and data[1] must be boxed ints, or these casts throw.
        int gold = (int)data[0];
        int medal = (int)data[1];

        string img = WarData.player_war_stat.image;
        // A null or empty image name falls back to a fixed card image.
        if (WarData.player_war_stat.image == null || WarData.player_war_stat.image.Length <= 0) {
            img = "s4_jwajwa";
        }
        imgCard.enabled = true;
        TextureLoader.request("CardBase", img, ImageLoader.procImgMain, this.imgCard, "png");

        if (WarData.war.state == 3) {
            icon1.Build(WarData.player_war.grade1);
            title.text = L.get("ID_COMMON_CONST_MSG_PRE_RESULT");
            textName.text = L.get("ID_COMMON_CONST_MSG_CONG_NOTICE");
            textDesc.text = L.get("ID_COMMON_CONST_MSG_PRE_DETAIL", new string[] { WarData.player_war.grade1.ToString() });
            objSlot.SetActive(false);
            textNameSe.text = string.Empty;
            objNext.SetActive(true);
            textNext.text = L.get("ID_COMMON_CONST_MSG_PRE_RESULT_DETAIL", new string[] { medal.ToString()});
        }else {
            title.text = L.get("ID_COMMON_CONST_MSG_AFTER_RESULT");
            textName.text = L.get("ID_COMMON_CONST_MSG_CONG_NOTICE");
            textDesc.text = L.get("ID_COMMON_CONST_MSG_AFTER_DETAIL", new string[] { WarData.player_war.grade2.ToString() });
            icon1.Build(WarData.player_war.grade2);

            // The medal amount is shown through a RewardItem of type "Medal" with id 0.
            RewardItem item = new RewardItem();
            item.type = "Medal";
            item.id = 0;
            item.amount = medal;
            objSlot.SetActive(true);
            objNext.SetActive(false);
            itemSlot.onBuild(item, false);
            textNameSe.text = L.get("ID_COMMON_CONST_MSG_AFTER_RESULT_DETAIL");
        }
        TextureLoader.loadComplete();
	}

    public void onClose() {
        SoundManager.playSound(SoundManager.Ch.UI, "click_back");
        basePopup.closePopup();
    }
}
