/*
 * Collects every bonus active for the player into one list of Buf entries and sets the matching
 * indicator icons. Build hides the icons and then appends entries in order: the player's own
 * buffs, one entry for the given card, and one synthetic entry per event in the three EventMain
 * dungeon lists. Along the way it raises a flag per category, and those flags decide which of the
 * attack, experience, silver and play-point icons end up visible. onClickBuf passes the last built
 * list to the "buf_info" popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

class BufMain : MonoBehaviour {
	public GameObject objChar;
	public GameObject objAtk;
	public GameObject objExp;
	public GameObject objSilver;
    public GameObject objPlay;

	public Text textChar;
	public Text textAtk;
	public Text textExp;
	public Text textSilver;
    public Text textPlayPoint;

    Vector2 frPos = new Vector2(0f, 0f);
    Vector2 sePos = new Vector2(62.2f, 0f);


    /// <summary>
    /// Rebuilt from scratch by each Build call; stays null until the first one, so onClickBuf does
    /// nothing before then.
    /// </summary>
    List<Buf> bufList;


	public void Clear() {
		objChar.SetActive(false);
		objAtk.SetActive(false);
		objExp.SetActive(false);
		objSilver.SetActive(false);
        objPlay.SetActive(false);
    }

	public void Build(Card curCard) {
		Clear();

		bufList = new List<Buf>();

		textAtk.text = L.get("ID_PAGE_MAIN_MSG_BUF_NAME_ATK");
		textExp.text = L.get("ID_PAGE_MAIN_MSG_BUF_NAME_EXP");
		textSilver.text = Value.getValueString("ValueSilverName");
        textPlayPoint.text = "PP";


        List<Buf> playerBufList = PlayerData.getBufList();

		bool chkBufAtk = false;
		bool chkBufExp = false;
		bool chkBufSilver = false;
        bool chkBufPlayPoint = false;

        // Every player buff is added to the list whatever its model type; only types 1 and 2 raise
        // the attack and experience flags, so other types show in the popup without lighting an
        // icon.
        foreach (Buf buf in playerBufList) {
			int bufId = buf.buf_id;
			BufModel model = PlayerData.getBufModel(bufId);
			if(model.type == 1) {//공격력
				chkBufAtk = true;
			} else if (model.type == 2) {//경험치
				chkBufExp = true;
			}

			bufList.Add(buf);
		}

		// The card's bonus gets buf_id 0 and the card's own buf_type; it lights only the character
		// icon and raises no category flag.
		if (curCard != null) {
			objChar.SetActive(true);
			textChar.text = curCard.model.name2;

            Buf bufObj = new Buf();
            bufObj.buf_id = 0;
            bufObj.buf_name = curCard.model.name2;
            bufObj.buf_type = curCard.model.buf_type;

            bufList.Add(bufObj);
        }

		// Each event yields one entry with a fixed buf_type (2 here, 113 for silver and 201 for
		// play points below). value1 is parsed with the invariant culture, so "1.5" reads as 1.5
		// on any device locale. A null or empty value1 gives 0, and non-numeric text makes
		// float.Parse throw, which ends Build early.
		if(EventMain.dungeonExpList.Count > 0) {
			foreach(GameEvent obj in EventMain.dungeonExpList) {
				Buf bufObj = new Buf();
				bufObj.buf_id = 0;
				bufObj.buf_name = L.get("ID_COMMON_BUF_MSG_DUNGEON_EXP_NAME");
				bufObj.buf_type = 2;
				if(obj.value1 != null && obj.value1.Length > 0) {
					bufObj.value = float.Parse(obj.value1, System.Globalization.CultureInfo.InvariantCulture);
				} else {
					bufObj.value = 0;
				}
				bufList.Add(bufObj);
				chkBufExp = true;
			}
		}

		if(EventMain.dungeonSilverList.Count > 0) {
			foreach(GameEvent obj in EventMain.dungeonSilverList) {
				Buf bufObj = new Buf();
				bufObj.buf_id = 0;
				bufObj.buf_name = L.get("ID_COMMON_BUF_MSG_DUNGEON_SILVER_NAME");
				bufObj.buf_type = 113;
				if (obj.value1 != null && obj.value1.Length > 0) {
					bufObj.value = float.Parse(obj.value1, System.Globalization.CultureInfo.InvariantCulture);
				} else {
					bufObj.value = 0;
				}
				
				bufList.Add(bufObj);
				chkBufSilver = true;
			}
        }

        if (EventMain.dungeonPlayPointList.Count > 0) {
            foreach (GameEvent obj in EventMain.dungeonPlayPointList) {
                Buf bufObj = new Buf();
                bufObj.buf_id = 0;
                bufObj.buf_name = Value.getValueString("ValuePointName");
                bufObj.buf_type = 201;
                if (obj.value1 != null && obj.value1.Length > 0) {
                    bufObj.value = float.Parse(obj.value1, System.Globalization.CultureInfo.InvariantCulture);
                } else {
                    bufObj.value = 0;
                }

                bufList.Add(bufObj);
                chkBufPlayPoint = true;
            }
        }
        
        if (chkBufAtk) {
			objAtk.SetActive(true);
		} else {
			objAtk.SetActive(false);
		}

		if(chkBufExp) {
			objExp.SetActive(true);
		} else {
			objExp.SetActive(false);
		}

		if(chkBufSilver) {
			objSilver.SetActive(true);
        } else {
			objSilver.SetActive(false);
		}

        if (chkBufPlayPoint) {
            objPlay.SetActive(true);
        } else {
            objPlay.SetActive(false);
        }
    }

	public void onClickBuf() {
        SoundManager.playSound(SoundManager.Ch.UI, "click");
        if (bufList != null) {
			GameView.loadPopupSimple("buf_info", bufList);
		}
	}
}
