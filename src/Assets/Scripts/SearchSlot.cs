/*
 * Fills a search entry from SearchData by id with difficulty as a row of stars, the time text, the
 * title and a background image requested through TextureLoader.
 */
using UnityEngine;
using System.Text;
using Spine.Unity;
using UnityEngine.UI;

class SearchSlot : MonoBehaviour 
{
    public Text textTitle;
    public RawImage imgMainBg;
    public Text textTime;
    public Text textDifficult;
	public SearchModel model;

	public void Clear()
	{
		textTitle.text = string.Empty;
		imgMainBg.enabled = false;
		textTime.text = string.Empty;
		textDifficult.text = string.Empty;
		model = null;
	}

	public void Build(int searchId)
	{
		Clear();
		model = SearchData.getSearchModel(searchId);
		// Clear has already run, so a zero id or an unknown model leaves the slot blank.
		if (searchId == 0 || model == null)
		{
			return;
		}

        int ss = 0;

        ss = 0;
        StringBuilder difficultName = new StringBuilder();
        while (ss < model.difficult)
        {
            difficultName.Append("★");
            ss++;
        }
        textDifficult.text = difficultName.ToString();

		// Below 60 the raw value goes to the minute message. From 60 up it is divided by 60 with
		// integer division, so 150 shows 2.
		if (model.use_time < 60) {
			textTime.text = L.get ("ID_PAGE_SEARCH_MSG_SLOT_USE_TIME_MINUTE", model.use_time.ToString());
		} else {
			textTime.text = L.get ("ID_PAGE_SEARCH_MSG_SLOT_USE_TIME", (model.use_time / 60).ToString());
		}
		textTitle.text = model.name;

		TextureLoader.reqCount++;
		TextureLoader.request("bg", model.image, ImageLoader.procImgMain, imgMainBg, "png");
	}

	/// <summary>
	/// Sets the texture directly and shows it, for callers that already hold the texture.
	/// </summary>
	public void BuildBgImage(Texture texture)
	{
		this.imgMainBg.texture = texture;
		this.imgMainBg.enabled = true;
	}

    public void End()
    {
    }
}
