/*
 * Displays a PVP opponent and starts a PVP defence battle when the slot is clicked. Build resolves
 * the grade icon component on first use, clears the slot, then fills the card, grade, name, guild
 * and best grade. It keeps the stat for onClick.
 */
using UnityEngine;
using UnityEngine.UI;
using Hashtable = System.Collections.Hashtable;


class BattleTargetSlot : MonoBehaviour
{
	public RawImage imgCard;
	public GameObject objGradeIcon;
	private BattleGradeIcon iconGrade;
	public Text textName;
	public Text textGuildName;
	public Text textMaxGrade;
	public Button btnBattle;
	public Text textBtnTitle;				// 필요한 피로도 
	public Text textUseBp;					// 전투으로 소모되는 피로도.
	/// <summary>
	/// Set by Build and nulled by OnClear. onClick reads stat.id, so clicking after OnEnd, or
	/// before any Build, has no stat to use.
	/// </summary>
	PlayerWarStat stat = null;

	/*
	 * Clear GradeIcon, image, textName, textGuildName, textMaxGrade
	 */
	private void OnClear()
	{
		imgCard.enabled = false;
		objGradeIcon.SetActive( false );
		textName.text = string.Empty;
		textGuildName.text = string.Empty;
		textMaxGrade.text = string.Empty;

		stat = null;
	}

	private void OnStart()
	{
		if( iconGrade == null )
		{
			iconGrade = objGradeIcon.GetComponent<BattleGradeIcon>();
		}

		OnClear();
	}

	// 플레이어 정보를 셋트.
	public void Build( PlayerWarStat warStat, int curGrade )
	{
		// OnStart must run first, because iconGrade is only resolved there and is used below.
		OnStart();
		stat = warStat;

		string cardImage = stat.image;

		// A null or empty image falls back to a fixed card image.
		if( cardImage == null || cardImage.Length <= 0 )
		{
			cardImage = "dongback";
		}

		imgCard.enabled = true;
		TextureLoader.reqCount++;
		TextureLoader.request( "CardBase",cardImage,ImageLoader.procImgMain,imgCard,"png" );

		objGradeIcon.SetActive( true );
		iconGrade.Build( curGrade );

		textName.text = stat.name;
		textGuildName.text = stat.getGuildName();
		textMaxGrade.text = L.get( "ID_COMMON_CONST_MSG_BATTLE_MAX_GRADE" ) + stat.best_grade;
	}

	public void OnEnd()
	{
		OnClear();
	}

	public void onClick()
	{
		SoundManager.playSound( SoundManager.Ch.UI,"click" );

		// The deployment check returns before any shared state is changed.
		if( CardData.isAblePVP() == false )
		{
			GameView.loadNotice( L.get( "ID_COMMON_CONST_MSG_STORY_CHECK_FULL_DEPLOY" ) );
			return;
		}

		MapData.prev_page_key = "battle";

		// 대상 타겟 아이디 ( 플레이어 아이디 )
		InterDefence.targetId = stat.id;
		DefenceLogic.isRetry = false;

		// 타이머 초기화.
		WarData.warInfoTimer.setTickCallback( null );

		InterDefence.onDefence = true;
		DefenceLogic.defenceStart( InterDefence.DefenceType.PVP,0 );
	}
}
