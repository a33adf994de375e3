/*
 * Shows one puzzle in the collection list, with a background image, one image per piece the player
 * holds, a held/total count and the effect text. Build looks up the player's progress for the
 * puzzle and requests each texture through TextureLoader. It raises the shared
 * TextureLoader.reqCount before each request, and procImgMain lowers it when the texture arrives.
 * Tapping the row opens the full puzzle popup for the stored model.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text;

public class PuzzleListItem : MonoBehaviour
{
	/// <summary>
	/// 동일 슬롯일 경우(3 * 3) or 2 * 2 
	/// </summary>
	public RawImage[] imgPuzzle;

	/// <summary>
	/// 뒷배경 
	/// </summary>
	public RawImage imgBg;

	/// <summary>
	///  조각 보유 갯수 현황. Max / Num 이 아님.
	/// </summary>
	public Text textHaveCount;

	/// <summary>
	/// 조각 최대 갯수. 
	/// </summary>
	public Text textHaveCountMax;

	/// <summary>
	/// 버프 설명 텍스트
	/// </summary>
	public Text textName;

	/// <summary>
	/// 조각 클릭
	/// </summary>
	public Button btnClick;

	/// <summary>
	/// 타이틀
	/// </summary>
	public Text textTitle;

	// 액자 프레임
	public RawImage imgFrame;

	// 액자 프레임 완료
	public RawImage imgFrameComplete;
	public RawImage imgSelect1;

	/// <summary>
	/// Static puzzle data, together with the player's progress for it; the progress is null when
	/// the player has no record.
	/// </summary>
	PuzzleModel model = null;
	Puzzle playerPuzzle = null;

	/// <summary>
	/// Clear puzzle list item
	/// </summary>
	public void Clear()
	{
		foreach(RawImage img in imgPuzzle) 
		{
			img.enabled = false;
		}

		imgBg.enabled = false;
		textHaveCount.text = "0";
		textHaveCountMax.text = "/0";
		textName.text = string.Empty;
		model = null;
		playerPuzzle = null;
		textTitle.text = string.Empty;
		imgFrame.enabled = false;
		imgFrameComplete.enabled = false;
		imgSelect1.enabled = false;
	}
		
	/// <summary>
	/// Initialize an instance of the class.
	/// </summary>
	/// <param name="puzzle">Puzzle.</param>
	public void Build(PuzzleModel puzzle)
	{
		if (puzzle == null)
		{
			Clear ();
			return;
		}

		imgSelect1.enabled = false;
		model = puzzle;
		// Each piece image stays hidden until its texture arrives in procImgMain, which enables
		// the RawImage it was given.
		playerPuzzle = CollectionData.getPlayerPuzzle (model.id);

		StringBuilder sbPuzzle = new StringBuilder ();
		imgBg.enabled = false;
		sbPuzzle.Append (model.image).Append ("_").Append ("bg");

		// Raised before each request and lowered in procImgMain, so it counts this item's loads
		// that are still pending.
		TextureLoader.reqCount++;
		TextureLoader.request("Puzzle", sbPuzzle.ToString(), procImgMain, imgBg, "jpg");

		int maxSize = model.count2;
		int haveSize = 0;

		// When playerPuzzle is null, the loop leaves the piece images unchanged and haveSize stays
		// 0.
		for(int i = 0; i < maxSize; i++)
		{
			RawImage img = imgPuzzle [i];

			if (playerPuzzle != null)
			{
				int status = playerPuzzle.getPuzzleInfo (i);

				if (status > 0)
				{
					haveSize++;
					StringBuilder puzzleFile = new StringBuilder ();
					// Piece files are numbered from 1; for example, piece index 0 loads
					// "<image>_1".
					puzzleFile.Append (model.image).Append ("_").Append (i + 1);
					TextureLoader.reqCount++;
					TextureLoader.request ("Puzzle", puzzleFile.ToString (), procImgMain, img, "jpg");
				}
				else 
				{
					img.enabled = false;
				}
			}
		}

		// The count turns blue and the effect text green once every piece is held; otherwise they
		// show red and gray.
		if (haveSize >= model.count2)
		{
			textHaveCount.text = "<color=#4fe8ff>" + haveSize.ToString () + "</color>";
			imgSelect1.enabled = true;

			textName.text = "<color=#009318>" + model.effect_desc + "</color>";
		}
		else 
		{
			textHaveCount.text = "<color=#ff908b>" + haveSize.ToString () + "</color>";
			textName.text = "<color=#696969>" + model.effect_desc + "</color>";
		}

		textTitle. text = model.title;
		textHaveCountMax.text = "/" + model.count2;

		// The completed frame is shown only when the stored puzzle data equals this exact string;
		// any other value shows the plain frame.
		if(playerPuzzle != null && playerPuzzle.puzle_data.Equals( "1111111111111110"))
		{
			imgFrameComplete.enabled = true;
			imgFrame.enabled = false;
		}
		else 
		{
			imgFrameComplete.enabled = false;
			imgFrame.enabled = true;
		}
	}

	void procImgMain(Texture2D texture, object imgCharMain)
	{
		// The state object is the RawImage passed to TextureLoader.request, so each texture lands
		// on the image that asked for it.
		RawImage img = imgCharMain as RawImage;
		img.texture = texture;
		img.enabled = true;
		TextureLoader.reqCount--;
	}

	/// <summary>
	/// Raises the complete event.
	/// </summary>
	public void clickPuzzle()
	{
		if (model != null)
		{
			SoundManager.playSound (SoundManager.Ch.UI, "click");
			GameView.loadPopupSimple("puzzle_full", new object[]{ model });
		}
	}
}
