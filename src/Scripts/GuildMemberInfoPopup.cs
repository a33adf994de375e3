/*
 * Shows one guild member's profile in a popup and decides which guild-management buttons the
 * viewer may use. On enable it reads a player id from the popup data and asks GuildLogic for that
 * profile, passing Build as the callback. Build fills the name, guild, grade, rank, point, main
 * image and up to twelve deployed card slots. It then grays out and disables the four action
 * buttons according to the viewer's and the member's grades. The authority, promote and demote
 * handlers pass Build as the callback again, while exile passes onClose; until the first reply
 * arrives, paramPlayer is null and the handlers do nothing.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

public class GuildMemberInfoPopup : MonoBehaviour {
    private Popup basePopup;

    public RawImage imgChar;
    public Text textName;
    public Text textGuildName;
    public Text textGrade;
    public Text textRank;
    public Text textPoint;
    public GameObject[] charSlotList;
    /// <summary>
    /// DeploySlot components taken from charSlotList, created on the first enable and reused on
    /// later openings; its twelve entries also cap how many deployed cards are shown.
    /// </summary>
    private DeploySlot[] charMainList;
    public Button btnAuth;
    public Button btnUp;
    public Button btnDown;
    public Button btnSuc;

    /// <summary>
    /// Profile from the latest reply; it is null between an enable and that reply, and each click
    /// handler returns early while it is null.
    /// </summary>
    private Player paramPlayer;

    void Awake() {
        basePopup = GetComponent<Popup>();
    }

    void OnEnable() {
        // The slot array is built only once, so Init runs on the first enable and later openings
        // reuse the same slots.
        if (charMainList == null) {
            charMainList = new DeploySlot[12];
            int length = charSlotList.Length;
            for (int i = 0; i < length; ++i) {
                charMainList[i] = charSlotList[i].GetComponent<DeploySlot>();
                charMainList[i].Init();
                charMainList[i].Clear();
            }
        }
        // The opener must put the target player's id in the first data element as a boxed int, or
        // the unboxing cast throws.
        object[] data = basePopup.getData().data;
        int playerId = (int)data[0];
        // Reset before the request so the buttons ignore clicks until the new profile arrives.
        paramPlayer = null;
        GuildLogic.reqPlayerProfile(playerId, Build);
    }

    /// <summary>
    /// Callback for every profile reply, so it must fully overwrite what an earlier profile left on
    /// screen.
    /// </summary>
    private void Build(Player tPlayer) {
        string imageName = null;
        CardModel mainModel = CardData.getModel(tPlayer.main);
        // A main card id with no model falls back to a fixed image name.
        if (mainModel == null) {
            imageName = "dongback";
        } else {
            imageName = mainModel.image;
        }
        // The counter is raised before the request is queued, and loadComplete is called once at
        // the end of Build.
        ++TextureLoader.reqCount;
        TextureLoader.request("CardBase", imageName, ImageLoader.procImgMain, imgChar, "png");

        paramPlayer = tPlayer;
        textName.text = tPlayer.name;
        textGuildName.text = tPlayer.guild_name;
        // Grades 1, 2 and 3 map to the member, sub and master labels, and zero or less clears the
        // text; a grade above 3 leaves whatever label was there before.
        if (tPlayer.param_grade > 0) {
            if (tPlayer.param_grade == 1) {
                textGrade.text = L.get("ID_COMMON_CONST_MSG_GUILD_GRADE_MEMBER");
            } else if (tPlayer.param_grade == 2) {
                textGrade.text = L.get("ID_COMMON_CONST_MSG_GUILD_GRADE_SUB");
            } else if (tPlayer.param_grade == 3) {
                textGrade.text = L.get("ID_COMMON_CONST_MSG_GUILD_GRADE_MASTER");
            }
        } else {
            textGrade.text = string.Empty;
        }
        // Clearing before refilling keeps a reply with fewer cards from showing cards left by the
        // previous profile.
        foreach (DeploySlot item in charMainList) {
            item.Clear();
        }
        textRank.text = tPlayer.param_rank.ToString();
        textPoint.text = tPlayer.param_point.ToString();
        Dictionary<int, int> levelDic = new Dictionary<int, int>();
        // param_deploy_level is a ';'-separated list of 'cardId,level' pairs, e.g. "101,5;102,3"
        // gives {101:5, 102:3}; Add throws if a card id repeats.
        string[] levelArr = Regex.Split(tPlayer.param_deploy_level, ";");
        foreach (string charLevel in levelArr) {
            string[] charInfo = Regex.Split(charLevel, ",");
            int key = int.Parse(charInfo[0]);
            int value = int.Parse(charInfo[1]);
            levelDic.Add(key, value);
        }
        // param_deploy is a ','-separated list of card ids in slot order, where an empty entry
        // means an empty slot.
        string[] arrMain = Regex.Split(tPlayer.param_deploy, ",");

        int main_idx = 0;
        int input_main_len = 0;
        if(arrMain != null) input_main_len = arrMain.Length;
        int main_len = input_main_len;
        // Only the first twelve ids are used, matching the slot count; for "5,,7", slot 0 gets
        // card 5, slot 1 is built empty, slot 2 gets card 7, and the later slots stay cleared.
        if (main_len > 12) {
            main_len = 12;
        }
        Debug.Log("111 = charMainList = " + charMainList.Length);
        for (main_idx = 0; main_idx < main_len; ++main_idx) {
            int card_id = 0;
            if (main_idx < input_main_len) {
                if (arrMain[main_idx] == string.Empty || arrMain[main_idx].Length <= 0) {
                    card_id = 0;
                }
                else {
                    card_id = int.Parse(arrMain[main_idx]);
                }
            }
            DeploySlot tSlot = charMainList[main_idx];
            Card tCard = null;
            // A positive id is looked up in levelDic, so every deployed id must also appear in
            // param_deploy_level or the indexer throws.
            if (card_id > 0) {
                tCard = new Card();
                tCard.card_id = card_id;
                tCard.level = levelDic[card_id];
                tSlot.BuildGuildMember(tCard.card_id);
            } else {
                tSlot.Build(0);
            }
        }

        // A player who is not in a guild gets all four buttons grayed and disabled.
        if (tPlayer.guild_id <= 0) {
            btnAuth.GetComponent<Image>().material = ImageLoader.grayMaterial;
            btnUp.GetComponent<Image>().material = ImageLoader.grayMaterial;
            btnDown.GetComponent<Image>().material = ImageLoader.grayMaterial;
            btnSuc.GetComponent<Image>().material = ImageLoader.grayMaterial;

            btnAuth.interactable = false;
            btnUp.interactable = false;
            btnDown.interactable = false;
            btnSuc.interactable = false;
        } else {
            Player tMe = PlayerData.get();
            // When viewing one's own profile, every action is disabled.
            if (tPlayer.id == tMe.id) {
                btnAuth.GetComponent<Image>().material = ImageLoader.grayMaterial;
                btnUp.GetComponent<Image>().material = ImageLoader.grayMaterial;
                btnDown.GetComponent<Image>().material = ImageLoader.grayMaterial;
                btnSuc.GetComponent<Image>().material = ImageLoader.grayMaterial;

                btnAuth.interactable = false;
                btnUp.interactable = false;
                btnDown.interactable = false;
                btnSuc.interactable = false;
            } else {
                // Otherwise the viewer's own guild grade decides: grade 3 may always grant
                // authority and exile, may promote unless the member is already grade 2, and may
                // demote unless the member is grade 1.
                PlayerGuild tGuild = GuildData.player_guild;
                if (tGuild.grade == 3) {
                    btnAuth.GetComponent<Image>().material = null;
                    btnSuc.GetComponent<Image>().material = null;

                    btnAuth.interactable = true;
                    btnSuc.interactable = true;

                    if (tPlayer.param_grade == 2) {
                        btnUp.GetComponent<Image>().material = ImageLoader.grayMaterial;
                        btnUp.interactable = false;
                    } else {
                        btnUp.GetComponent<Image>().material = null;
                        btnUp.interactable = true;
                    }

                    if (tPlayer.param_grade == 1) {
                        btnDown.GetComponent<Image>().material = ImageLoader.grayMaterial;
                        btnDown.interactable = false;
                    } else {
                        btnDown.GetComponent<Image>().material = null;
                        btnDown.interactable = true;
                    }
                } else if (tGuild.grade == 2) {
                    if (tPlayer.param_grade < 2) {
                        btnAuth.GetComponent<Image>().material = ImageLoader.grayMaterial;
                        btnUp.GetComponent<Image>().material = ImageLoader.grayMaterial;
                        btnDown.GetComponent<Image>().material = ImageLoader.grayMaterial;
                        btnSuc.GetComponent<Image>().material = null;

                        btnAuth.interactable = false;
                        btnUp.interactable = false;
                        btnDown.interactable = false;
                        btnSuc.interactable = true;
                    } else {
                        btnAuth.GetComponent<Image>().material = ImageLoader.grayMaterial;
                        btnUp.GetComponent<Image>().material = ImageLoader.grayMaterial;
                        btnDown.GetComponent<Image>().material = ImageLoader.grayMaterial;
                        btnSuc.GetComponent<Image>().material = ImageLoader.grayMaterial;

                        btnAuth.interactable = false;
                        btnUp.interactable = false;
                        btnDown.interactable = false;
                        btnSuc.interactable = false;
                    }
                } else {
                    btnAuth.GetComponent<Image>().material = ImageLoader.grayMaterial;
                    btnUp.GetComponent<Image>().material = ImageLoader.grayMaterial;
                    btnDown.GetComponent<Image>().material = ImageLoader.grayMaterial;
                    btnSuc.GetComponent<Image>().material = ImageLoader.grayMaterial;

                    btnAuth.interactable = false;
                    btnUp.interactable = false;
                    btnDown.interactable = false;
                    btnSuc.interactable = false;
                }
            }
        }
        // Called once, after all texture requests in this build are queued.
        TextureLoader.loadComplete();
    }

    public void onClose() {
        SoundManager.playSound(SoundManager.Ch.UI, "click_back");
        onEnd();
        basePopup.closePopup();
    }

    /// <summary>
    /// Clears every slot on close, so the next opening starts empty until its own profile arrives.
    /// </summary>
    private void onEnd() {
        foreach (DeploySlot tSlot in charMainList) {
            tSlot.Clear();
        }
    }

    /// <summary>
    /// Authority, promote and demote all pass Build as the callback, so the reply redraws the popup
    /// with the updated member.
    /// </summary>
    public void onClickAuth() {
        if (paramPlayer == null) {
            return;
        }
        SoundManager.playSound(SoundManager.Ch.UI, "click");
        GuildLogic.reqPrivAuth(paramPlayer.id, Build);
    }

    public void onClickPrivUp() {
        if (paramPlayer == null) {
            return;
        }
        SoundManager.playSound(SoundManager.Ch.UI, "click");
        GuildLogic.reqPrivUp(paramPlayer.id, Build);
    }

    public void onClickPrivDown() {
        if (paramPlayer == null) {
            return;
        }
        SoundManager.playSound(SoundManager.Ch.UI, "click");
        GuildLogic.reqPrivDown(paramPlayer.id, Build);
    }

    public void onClickPrivSuc() {
        if (paramPlayer == null) {
            return;
        }
        SoundManager.playSound(SoundManager.Ch.UI, "click");
        // Exile passes onClose instead of Build, so on completion it plays the back sound, clears
        // the slots and closes the popup rather than redrawing.
        GuildLogic.doExile(paramPlayer.id, onClose);
    }
}
