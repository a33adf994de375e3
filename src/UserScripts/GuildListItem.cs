/*
 * Renders one row of a guild list: emblem image, name, master, member count, level drawn as digit
 * images, rank, contribution and a lock icon. Build starts from Clear so a reused row never keeps
 * fields from a previous guild. It then stores the guild for onClickGuild, which opens the guild
 * info popup only once a guild has been set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

class GuildListItem : MonoBehaviour {
	public RawImage imgSd;
	public Text textName;
	public Text textMaster;
	public Text textCount;
	public RawImage imgNum1;
	public RawImage imgNum2;
	public RawImage imgNum;
	public Text textRank;

	public Text textPoint;
	public RawImage imgLock;



	Guild myGuild;

	public void onStart() {
		Clear ();
	}

	public void onEnd() {
	
	}

	public void Clear() {
		imgSd.enabled = false;
		textName.enabled = false;
		textMaster.enabled = false;
		textCount.enabled = false;
		imgNum1.enabled = false;
		imgNum2.enabled = false;
		imgNum.enabled = false;
		textRank.enabled = false; 

		textPoint.enabled = false;
		imgLock.enabled = false;
	}

	public void Build(Guild guild) {
		Clear ();

		if(guild == null) {
			return;
		}
		this.myGuild = guild;

		// reqCount is raised by exactly as many requests as are issued below it.
		TextureLoader.reqCount++;
		TextureLoader.request ("CharacterSD", myGuild.image + "_sd", ImageLoader.procImgMain, imgSd, "png");

		textName.text = guild.name;
		textName.enabled = true;
		textMaster.text = guild.master_name;
		textMaster.enabled = true;
		textCount.text = guild.cur_member + "/" + guild.max_member;
		textCount.enabled = true;

		// Level is split into tens and ones digits. Level 27 loads images 2 and 7 into imgNum1 and
		// imgNum2, while level 5 loads only 5 into the single imgNum.
		int num1 = guild.level / 10;
		int num2 = guild.level % 10;

		if (guild.level >= 10) {
			TextureLoader.reqCount += 2;
			TextureLoader.request ("Number", Convert.ToString (num1), ImageLoader.procImgMain, imgNum1, "png");
			TextureLoader.request ("Number", Convert.ToString (num2), ImageLoader.procImgMain, imgNum2, "png");
		} else {
			TextureLoader.reqCount++;
			TextureLoader.request ("Number", Convert.ToString (num2), ImageLoader.procImgMain, imgNum, "png");
		}

		if (guild.is_public > 0) {
			imgLock.enabled = true;
		} else {
			imgLock.enabled = false;
		}

		textRank.enabled = true;
		// Ranks of 999 and above get a trailing plus, so 999 shows as 999+.
		if (guild.rank >= 999) {
			textRank.text = guild.rank.ToString () + "+";
		} else {
			textRank.text = guild.rank.ToString ();
		}

		textPoint.enabled = true;
		textPoint.text = Number.viewMillion(guild.contribution);
	}

	public void onClickGuild() {
		if(myGuild == null) {
			return;
		}
		SoundManager.playSound (SoundManager.Ch.UI, "click");
		GameView.loadPopupSimple ("guild_info", myGuild);
	}

}
