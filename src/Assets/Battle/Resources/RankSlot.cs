/*
 * Fills one row of a ranking list from a RankPlayer. Build clears every text and hides the
 * portrait, then picks a card image name and hands it with the RawImage to TextureLoader to load.
 * Rank, level, name and guild are always written. The detail line is filled only for type 1 or 2,
 * where the single ladder number is split into packed decimal fields.
 */
using UnityEngine;

internal class RankSlot : MonoBehaviour {
    public UnityEngine.UI.Text textName;
    public UnityEngine.UI.Text textRank;
    public UnityEngine.UI.Text textGuild;
    public UnityEngine.UI.Text textDetail;
    public UnityEngine.UI.RawImage imgChar;

    private RankPlayer rankPlayer;
    private int type;

    public void Clear() {
        textName.text = string.Empty;
        textRank.text = string.Empty;
        textGuild.text = string.Empty;
        textDetail.text = string.Empty;

        imgChar.enabled = false;
    }

    public void Build(RankPlayer rankPlayer, int type) {
        Clear();

        this.rankPlayer = rankPlayer;
        this.type = type;

        // The fallback image name is used both when img_main is zero or below and when CardData
        // has no model for that id, so an image request is made on every Build.
        string img = null;

        if (rankPlayer.img_main <= 0) {
            img = "s4_jwajwa";
        } else {
            var model = CardData.getModel(rankPlayer.img_main);

            if (model != null) {
                img = model.getImage(0);
            } else {
                img = "s4_jwajwa";
            }
        }

        TextureLoader.reqCount++;
        TextureLoader.request("CardBase", img, ImageLoader.procImgMain, imgChar, "png");

        textRank.text = rankPlayer.rank.ToString();
        textName.text = "LV " + rankPlayer.level + " " + rankPlayer.name;
        // A null or empty guild name shows the localized no-guild text instead of empty brackets.
        if (rankPlayer.guild_name != null && rankPlayer.guild_name.Length > 0) {
            textGuild.text = "[" + rankPlayer.guild_name + "]";
        } else {
            textGuild.text = L.get("ID_PAGE_COMMON_MSG_NOGUILD_NOTICE_DETAIL");
        }

        if (type == 1) {
            // Type 1 reads ladder as packed decimal fields: the part above 10^13 is current, the
            // next five digits are win and the two after that are lose. For example,
            // 30000100000000 gives current 3 and win 1, so percent is 3 / 4 * 100 = 75.
            if (rankPlayer.ladder > 0) {
                var current = rankPlayer.ladder / 10000000000000;
                var rest = rankPlayer.ladder % 10000000000000;

                var win = rest / 100000000;
                rest = rest % 100000000;

                var lose = rest / 1000000;
                int percent = 0;
                if (win + current == 0) {
                    percent = 0;
                } else {
                    // The float cast keeps the ratio from truncating to 0 before it is scaled, and
                    // the cast back to int drops the fraction.
                    percent = (int)(((float)current / (win + current)) * 100);
                }

                textDetail.text = L.get("ID_COMMON_RANK_MSG_WAR_RANK_DETAIL", new string[] { current.ToString(), win.ToString(), percent.ToString() + "%" });
            } else {
                textDetail.text = string.Empty;
            }
        } else if (type == 2) {
            if (rankPlayer.ladder > 0) {
                // Type 2 splits ladder the same way with other widths: the part above 10^15 is
                // stage, then five digits of rankRest, then three digits of receive.
                var stage = rankPlayer.ladder / 1000000000000000;
                var rest = rankPlayer.ladder % 1000000000000000;

                var rankRest = rest / 10000000000;
                rest = rest % 10000000000;

                var receive = rest / 10000000;

                // A rankRest of zero leaves its middle phrase out of the detail line.
                if (rankRest > 0) {
                    textDetail.text = L.get("ID_COMMON_RANK_MSG_TOWER_RANK_DETAIL1", new string[] { stage.ToString() }) + " " + L.get("ID_COMMON_RANK_MSG_TOWER_RANK_DETAIL3", new string[] { rankRest.ToString() }) + " " + L.get("ID_COMMON_RANK_MSG_TOWER_RANK_DETAIL2", new string[] { receive.ToString() });
                } else {
                    textDetail.text = L.get("ID_COMMON_RANK_MSG_TOWER_RANK_DETAIL1", new string[] { stage.ToString() }) + " " + L.get("ID_COMMON_RANK_MSG_TOWER_RANK_DETAIL2", new string[] { receive.ToString() });
                }
            } else {
                textDetail.text = string.Empty;
            }
        }
    }
}
