/*
 * Fills one guild buff row with its name, effect, point cost and required level, using localized
 * templates.
 */
using UnityEngine;
using UnityEngine.UI;

class GuildBufSlot : MonoBehaviour {

	public Text textName;
	public Text textEffect;
	public Text textUsePoint;
	public Text textReq;

	private BufModel model;

	public void Clear() {
		textName.text = string.Empty;
		textEffect.text = string.Empty;
		textUsePoint.text = string.Empty;
		textReq.text = string.Empty;
	}

	public void Build(BufModel modelOne) {
		model = modelOne;

		Clear ();
		textName.text = L.get("ID_PAGE_GUILD_MSG_BANQ_BUF_NAME", new string[]{model.count.ToString()});
		// $0 gets the value as a whole percent and $1 the time in whole hours, both truncated:
		// value 0.155 and time 7200 give 15 and 2.
		string effect = model.effect.Replace("$0", ((int)(model.value * 100)).ToString());
		effect = effect.Replace("$1", ((int)(model.time / (3600f))).ToString());
		textEffect.text = effect;
		textUsePoint.text = L.get("ID_PAGE_GUILD_MSG_BANQ_BUF_USE_POINT", new string[]{model.use_point.ToString()});
		textReq.text = L.get("ID_PAGE_GUILD_MSG_BANQ_BUF_REQ_LEVEL", new string[]{model.req_level.ToString()});

	}

}
