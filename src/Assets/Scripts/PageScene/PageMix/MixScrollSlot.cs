/*
 * Shows one scroll reward on the mix page. Init caches child components by path and must come
 * before Clear and Build. Build maps types 2, 3 and 4 to the attack, defence and support scrolls.
 * It takes the owned amount from PlayerData.player and shows the gained amount with a leading plus
 * sign.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;

public class MixScrollSlot : MonoBehaviour {
    public Sprite[] spriteScrollFrame;
    public Sprite[] spriteScrollImg;

    private Image imgframe;
    private Image imgMain;

    private Text textOwnCount;
    private Text textCount;
    private Text textName;

    private int curScrollType;
    private int getCount;

    //초기화
    public void Init() {
        imgframe = transform.Find("img_frame").gameObject.GetComponent<Image>();
        imgMain = transform.Find("img_main").gameObject.GetComponent<Image>();

        textOwnCount = transform.Find("text_own_count").gameObject.GetComponent<Text>();
        textCount = transform.Find("text_count").gameObject.GetComponent<Text>();
        textName = transform.Find("text_name").gameObject.GetComponent<Text>();
    }

    //클리어
    public void Clear() {
        imgframe.sprite = spriteScrollFrame[0];
        imgMain.enabled = false;

        textOwnCount.text = string.Empty;
        textCount.text = string.Empty;
        textName.text = string.Empty;
    }

    //빌드
    public void Build(int type, int count) {
        // A type of zero or below keeps the cleared look. Any other type outside 2 to 4 still
        // enables the image and shows an owned count of 0 with the previous sprite.
        if (type <= 0) {
            return;
        }

        var player = PlayerData.player;
        int ownItem = 0;

        getCount = count;

        curScrollType = type;

        // Each type uses sprite index type minus 2 in both arrays. Build(3, 5) shows the second
        // frame and image, the owned def_scroll and +5.
        if (type == 2) {
            ownItem = player.atk_scroll;

            imgMain.sprite = spriteScrollImg[0];
            imgframe.sprite = spriteScrollFrame[0];
            textName.text = L.get("ID_PAGE_MIX_MSG_SCROLL_NAME_ATK_SCROLL");
        } else if (type == 3) {
            ownItem = player.def_scroll;

            imgMain.sprite = spriteScrollImg[1];
            imgframe.sprite = spriteScrollFrame[1];
            textName.text = L.get("ID_PAGE_MIX_MSG_SCROLL_NAME_DEF_SCROLL");
        } else if (type == 4) {
            ownItem = player.support_scroll;

            imgMain.sprite = spriteScrollImg[2];
            imgframe.sprite = spriteScrollFrame[2];
            textName.text = L.get("ID_PAGE_MIX_MSG_SCROLL_NAME_SUPPORT_SCROLL");
        }

        imgMain.enabled = true;
        textOwnCount.text = L.get("ID_PAGE_MIX_MSG_SLOT_NAME_SCROLL_COUNT", new string[] { ownItem.ToString() });
        textCount.text = new StringBuilder().Append("+").Append(getCount).ToString();
    }

    public void onClick() {
    }

    public void End() {
    }
}
