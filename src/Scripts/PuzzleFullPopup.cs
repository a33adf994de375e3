/*
 * Full-screen view of one puzzle that loads its background and the piece images the player owns,
 * and plays a completion effect. OnEnable takes the PuzzleModel from the popup data, looks up the
 * player's progress by model id, and requests textures for piece indices 0 to count2-1.
 * onCompleteProc is registered as GameView's last-popup-load callback and cleared on disable. When
 * that callback runs with new_chk equal to 1, it reports completion to CardLogic and starts the
 * timed effect coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Text;

// 전체 화면 팝업 
public class PuzzleFullPopup : MonoBehaviour
{
    public RawImage[] imgPuzzle;
    public RawImage imgBg;
    public RawImage imgOutLine;

    private Popup basePopup;

    private PuzzleModel model;
    private Puzzle playerPuzzle;

    private Action callback;

    public GameObject objEffectCommon;

    public GameObject objEffectKor;
    public GameObject objEffectJapan;

    public Text textBufKor;
    public Text textBufJap;


    private void onStart()
    {
        // Fetched again on every enable rather than checked for an existing value.
        basePopup = GetComponent<Popup>();
    }

    /// <summary>
    /// Resets every image, effect and text so a reused popup does not show the previous puzzle.
    /// </summary>
    public void Clear()
    {
        
        imgOutLine.enabled = false;
        foreach (RawImage img in imgPuzzle)
        {
            img.enabled = false;
        }
        imgBg.enabled = false;

        model = null;
        playerPuzzle = null;


        objEffectKor.SetActive(false);
        objEffectJapan.SetActive(false);

        textBufKor.text = string.Empty;
        textBufJap.text = string.Empty;

        objEffectCommon.SetActive(false);
    }
    private void Start()
    {
        
    }
    private void OnDisable()
    {
        GameView.popupLoadLastCallback = null;
    }

	private void OnEnable()
	{
		onStart ();
		Clear ();

        GameView.popupLoadLastCallback = new Action(onCompleteProc);

		// params
		object[] param = basePopup.getData().data;

        // param[0] must be a PuzzleModel; any other value leaves model null and the next line
        // throws.
        model = param[0] as PuzzleModel;

        playerPuzzle = CollectionData.getPlayerPuzzle(model.id);


        StringBuilder path = new StringBuilder();

        path.Append(model.image).Append("_").Append("bg");

        TextureLoader.request("Puzzle", path.ToString(), ImageLoader.procImgMain, imgBg, "jpg");

        int size = model.count2;
        int cnt = 0;

        // imgPuzzle needs at least count2 entries. Texture names are 1-based, so index 0 loads
        // image_1.
        for (int i = 0; i < size; i++)
        {
            RawImage img = imgPuzzle[i];

            // With no player record, every piece stays hidden as Clear left it.
            if (playerPuzzle != null)
            {
                int isHave = playerPuzzle.getPuzzleInfo(i);
                if (isHave > 0)
                {
                    cnt++;
                    path = new StringBuilder();
                    path.Append(model.image).Append("_").Append(i + 1);

                    TextureLoader.request("Puzzle", path.ToString(), ImageLoader.procImgMain, img, "jpg");
                    img.enabled = true;
                }
                else
                {
                    img.enabled = false;
                }
            }
        }

        // The outline shows unless the player record has a positive new_chk.
        if (playerPuzzle != null && playerPuzzle.new_chk > 0)
        {
            imgOutLine.enabled = false;
        }
        else {
            imgOutLine.enabled = true;
        }

        TextureLoader.loadComplete();
    }

    private void onCompleteProc()
    {
        if (playerPuzzle != null)
        {
            // Only new_chk equal to 1 triggers the report and effect; other positive values hide
            // the outline but play nothing.
            if (playerPuzzle.new_chk == 1)
            {
                // read api 
                CardLogic.doChkCompletePuzzle(model.id);


                // effect
                StartCoroutine(completeEffect());
            }
        }
    }

    IEnumerator completeEffect()
    {
        objEffectCommon.SetActive(true);
        yield return new WaitForSeconds(0.2f);
        // After 0.2 s the KO locale shows the Korean effect and any other locale the Japanese one.
        // After 0.6 s more the common effect hides and effect_desc2 goes into the matching text.
        if (Setting.locale == "KO")
        {
            objEffectKor.SetActive(true);
        }
        else
        {
            objEffectJapan.SetActive(true);
        }
        yield return new WaitForSeconds(0.6f);

        objEffectCommon.SetActive(false);

        if (Setting.locale == "KO")
        {
            textBufKor.text = model.effect_desc2;
            textBufJap.text = string.Empty;
        }
        else
        {
            textBufKor.text = string.Empty;
            textBufJap.text = model.effect_desc2;
        }

        yield return new WaitForSeconds(0.2f);

    }

    public void onClose()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click_back");
        basePopup.closePopup();
    }

} // END PuzzleFullPopup
