/*
 * Shows a synthesis target card with a progress gauge; grades 3, 4 and 5 each pick a name color,
 * an artwork name of card_type plus a grade suffix, and a matching frame sprite.
 */
using UnityEngine;
using UnityEngine.UI;

class SynthesisBaseEffect : MonoBehaviour {

	public RawImage imgResultIcon;
	public Image imgResultFrame;
	public Text textResultName;

	public RectTransform rectGauge1;
	public Text textGauge;

	public void Build(SynthesisModel model) {
		string artwork = null;
		string frame = null;
		if (model.card_grade == 3) {
			textResultName.color = Number.hexToColor("#09213bff");
			artwork = model.card_type + "_3";
			frame = "syn_frame_3";
		} else if (model.card_grade == 4) {
			textResultName.color = Number.hexToColor("#1d093bff");
			artwork = model.card_type + "_4";
			frame = "syn_frame_4";
		} else if (model.card_grade == 5) {
			textResultName.color = Number.hexToColor("#250000ff");
			artwork = model.card_type + "_5";
			frame = "syn_frame_5";
		}


		imgResultFrame.enabled = true;

		TextureLoader.reqCount++;

		TextureLoader.request ("COMMON", artwork, ImageLoader.procImgMain, imgResultIcon, "jpg");
		imgResultFrame.sprite = AtlasMgr.getAtlasSprite ("card_main", frame);

		textResultName.text = model.name;

        // Progress is the record's point over need_point: need 200 and point 50 give 25% and a
        // 177-unit gauge (710 × 0.25, truncated); with no record both stay 0.
        int needPointValue = model.need_point;
        int curPointValue = 0;
        int percentValue = 0;

        Synthesis synthesis = SynthesisData.getSynthesis(model.id);
        if (synthesis == null) {
			curPointValue = 0;
			percentValue = 0;
		} else {
            curPointValue = synthesis.point;
            percentValue = (int)(curPointValue * 1f / needPointValue * 100);
        }

        textGauge.text = percentValue + "%";

		float ratio = 0f;
		if (curPointValue <= 0) {
			ratio = 0f;
		} else {
			ratio = curPointValue * 1f / needPointValue;
		}

       
        // The gauge is capped at full width but the percent text is not, so point 300 of 200 reads
        // 150% with width 710.
        if(ratio >= 1) {
            ratio = 1f;
        }

		int calc = (int) (710f * ratio);
		rectGauge1.sizeDelta = new Vector2 (calc, rectGauge1.sizeDelta.y);

	}


}
