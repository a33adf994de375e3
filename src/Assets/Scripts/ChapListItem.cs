/*
 * Renders one chapter tile in a chapter list and reports clicks to its owner through a callback.
 * Build takes a SectionModel and a mode. A type-3 model only gets the weekly frame, title and
 * background. Other models get a clear percentage from MapData, a gauge, and a lock decision based
 * on the player's last reached section. They also get mode-specific frame and lock widgets, a
 * tutorial guide arrow and a CG count. A one-time open effect is queued on
 * GameView.loadingCallBack and guarded by a PlayerPrefs key.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Hashtable = System.Collections.Hashtable;


public class ChapListItem : MonoBehaviour
{
	public RawImage imgBg;
	public Text textChapDesc;
	public Text textProgress;
	public Button btnChap;
	public RawImage imgComplete;
	public GameObject arrowSection;

	public SectionModel model = null;
	public Section section = null;
	public Image imgNew;
	public Image imgLock;

	public RectTransform maskRect;		// 500
	public RectTransform bountRect;		// -8

	/// <summary>
	/// Set through setCallback, called with model.id on a click, and cleared in OnEnd.
	/// </summary>
	private Action<int> callback;

	/// <summary>
	/// Build sets this in both branches. Clear leaves it as it was.
	/// </summary>
	public bool chkEnable;				// 잠긴 스테이지인지 체크.
	public bool isComplete;				// 완료 됐는지 체크.

	public GameObject objEffectOpen;		// 일반 챕터 오픈 이펙트
	public GameObject objEffectOpenHard;	// 하드 챕터 오픈 이펙트

	public GameObject objGauge;			// 일반 테두리랑 게이지있는 테두리
	public Image imgFrame;				// 일반 테두리
	public Image imgFrameHard;			// 하드 테두리
	public Image imgFrameWeek;			// 주간미션 테두리

	public Image imgLockHard;			// 하드 잠김 아이콘

	public Text textWeek;				// 주간 타이틀
	public Text textCgCount;			// 보유 CG 카운트
	/// <summary>
	/// Stores the mode from Build so showEffect, which runs later, can pick the hard or normal
	/// effect.
	/// </summary>
	private int effectType;

	public void Clear()
	{
		model = null;
		section = null;
		textProgress.text = string.Empty;
		textChapDesc.text = string.Empty;
		imgBg.enabled = false;
		arrowSection.SetActive( false );
		imgComplete.enabled = false;
		imgNew.enabled = false;
		imgLock.enabled = false;
		isComplete = false;
		objEffectOpen.SetActive( false );
		objEffectOpenHard.SetActive( false );
		objGauge.SetActive( false );
		imgFrame.enabled = false;
		imgFrameHard.enabled = false;
		imgFrameWeek.enabled = false;
		imgLockHard.enabled = false;
		textWeek.text = string.Empty;
		textCgCount.text = string.Empty;
	}

	private void Awake()
	{
		Clear();

		// The listener is added once in Awake, so rebuilding the tile does not stack handlers.
		btnChap.onClick.AddListener( () =>
		{
			onClickInfo();
		} );
	}

	public void setCallback( Action<int> callback )
	{
		this.callback = callback;
	}

	public void Build( SectionModel sectionModel, int mode2 )
	{
		Clear();
		model = sectionModel;

		effectType = mode2;

		// The weekly path skips the section lookup, gauge, locks and arrow, so section stays null
		// and the tile stays clickable.
		if( model.type == 3 )
		{
			imgFrameWeek.enabled = true;
			textWeek.text = model.name;

			TextureLoader.reqCount++;
			TextureLoader.request( Setting.locale_image,sectionModel.image,ImageLoader.procImgMain,imgBg,"jpg" );
			chkEnable = true;
		}
		else
		{
			objGauge.SetActive( true );
			imgComplete.enabled = false;
			arrowSection.SetActive( false );
			chkEnable = true;
			isComplete = false;

			// 기본 세팅.
			TextureLoader.reqCount++;
			TextureLoader.request( Setting.locale_image,sectionModel.image,ImageLoader.procImgMain,imgBg,"jpg" );

			textChapDesc.text = model.name;

			section = MapData.getSection( model.id );

			if( section != null )
			{
				int total = MapData.getStageCount( model.id );
				int cnt = section.getClearTotal();
				// Example: 7 of 20 stages cleared gives percent 35. scale is then 110 * 35 / 100 =
				// 38.5, so the mask height becomes 38.5 and the bound y becomes -8 + 38.5 = 30.5.
				int percent = (int)( ( cnt * 1f ) / total * 100 );

				float scale = ( 110 * ( percent * 1f ) ) / 100;

				// 챕터진행도의 게이지 바 fcm.
				maskRect.sizeDelta = new Vector2( maskRect.sizeDelta.x,scale );
				// 챕터진행도의 바운드
				bountRect.anchoredPosition = new Vector2( bountRect.anchoredPosition.x,-8 + scale );

				// 챕터 클리어인지.
				if( cnt >= total )
				{
					imgComplete.enabled = true;
					textProgress.text = string.Empty;
					isComplete = true;
				}
				else
				{
					textProgress.text = percent + "%";
				}

				if( section.is_new == 1 )
				{
					imgNew.enabled = true;
				}
				else
				{
					imgNew.enabled = false;
				}

			}
			else
			{
				textProgress.text = "0%";
				imgNew.enabled = false;
			}

			// 현재 진행중인 채프터인지 체크.
			int last_section = 0;
			int last_stage = 0;

			// Mode 2 reads the hard progress fields, and mode 1 reads the normal ones. A stored
			// section of zero or less falls back to a fixed id for that mode. With any other mode,
			// last_section stays 0, so every chapter with a positive id is locked below.
			if( mode2 == 2 )
			{
				last_section = PlayerData.player.last_hard_section;
				last_stage = PlayerData.player.last_hard_stage;

				if( last_section <= 0 )
				{
					last_section = 1001;
				}
			}
			else if( mode2 == 1 )
			{
				last_section = PlayerData.player.last_section;
				last_stage = PlayerData.player.last_stage;

				if( last_section <= 0 )
				{
					last_section = 1;
				}
			}

			// 공지 체크.
			if( last_section == model.id && last_stage == 1 )
			{
				StringBuilder key = new StringBuilder();
				key.Append( "chap_open_" ).Append( model.id );

				int hasChapOpen = PlayerPrefs.GetInt( key.ToString() );

				if( hasChapOpen <= 0 )
				{
					GameView.loadingCallBack += showEffect;
					PlayerPrefs.SetInt( key.ToString(),10 );
				}
			}

			// Example: with last_section 3, chapters up to 3 are open and 4 is locked. While
			// tutorial is 0 or less, only chapter 1 stays open.
			if( sectionModel.id > last_section )
			{
				chkEnable = false;
			}
			else if(
					(PlayerData.player.tutorial <= 0) &&
					( sectionModel.id > 1 )
				)
			{
				chkEnable = false;
			}

			// Locked tiles get a grayscale background and lose the new badge. Mode 2 shows
			// imgLockHard, and other modes show imgLock.
			if( mode2 == 2 )
			{
				imgLock.enabled = false;

				if( chkEnable )
				{
					imgBg.material = null;
					imgLockHard.enabled = false;
				}
				else
				{
					imgBg.material = ImageLoader.grayMaterial;
					imgLockHard.enabled = true;
					imgNew.enabled = false;
				}
			}
			else
			{
				imgLockHard.enabled = false;

				if( chkEnable )
				{
					imgBg.material = null;
					imgLock.enabled = false;
				}
				else
				{
					imgBg.material = ImageLoader.grayMaterial;
					imgLock.enabled = true;
					imgNew.enabled = false;
				}
			}

			// The guide arrow appears only on chapter 1, and only during the tutorial while the
			// main quest has state 1 with one of the two listed conditions.
			if( PlayerData.player.tutorial <= 0 )
			{
				Quest2 mainQuest = null;

				if( Quest2Data.mainQuestQcode > 0 )
				{
					mainQuest = Quest2Data.getQuest2( Quest2Data.mainQuestQcode );
				}

				if( (mainQuest != null) && ( mainQuest.state == 1 ) )
				{
					if( (mainQuest.cond == "do_dungeon_fix")
					 || (mainQuest.cond == "reach_player_level") )
					{
						if( model.id == 1 )
						{
							onArrowView();
						}
					}
				}
			}

			// 프레임.
			if( mode2 == 2 )
			{
				imgFrameHard.enabled = true;
				imgFrame.enabled = false;
			}
			else
			{
				imgFrameHard.enabled = false;
				imgFrame.enabled = true;
			}

			// 보유 CG 카운트
			if( sectionModel.puzzle_id > 0 )
			{
				PuzzleModel puzzleModel = CollectionData.getPuzzle( sectionModel.puzzle_id );

				if( puzzleModel != null )
				{
					Puzzle playerPuzzle = CollectionData.getPlayerPuzzle( puzzleModel.id );

					if( playerPuzzle != null )
					{
						int has_count = playerPuzzle.getTotal();
						textCgCount.text = new StringBuilder().Append("CG ").Append( has_count ).Append( "/" ).Append( puzzleModel.count2 ).ToString();

						if( has_count >= puzzleModel.count2 )
						{
							textCgCount.color = Number.hexToColor( "#d1ff1bff" );
						}
						else
						{
							textCgCount.color = Number.hexToColor( "#ffffffff" );
						}
					}
					else
					{
						textCgCount.text = new StringBuilder().Append( "CG 0/" ).Append( puzzleModel.count2 ).ToString();
						textCgCount.color = Number.hexToColor( "#ffffffff" );
					}
				}
				else
				{
					textCgCount.text = string.Empty;
				}
			}
		}
	}
	
	public void onClickInfo()
	{
		if( model != null )
		{
			SoundManager.playSound( SoundManager.Ch.UI,"click" );

			// The click sound plays even for a locked tile, before the lock check returns.
			if( chkEnable == false )
			{
				return;
			}

			// The arrow is hidden only when a callback is set and has been called.
			if( callback != null )
			{
				callback( model.id );
				onArrowHide();
			}
		}
	}

	public void OnEnd()
	{
		Clear();
		callback = null;
	}

	public void onArrowView()
	{
		arrowSection.SetActive( true );
	}

	public void onArrowHide()
	{
		arrowSection.SetActive( false );
	}

	/// <summary>
	/// Both branches unsubscribe, so one queued subscription runs at most once. An inactive object
	/// returns early because a coroutine cannot be started on it.
	/// </summary>
	public void showEffect()
	{
		// if object was destroyed by exception
		if( this.gameObject.activeSelf == false )
		{
			GameView.loadingCallBack -= showEffect;
			return;
		}

		GameView.loadingCallBack -= showEffect;

		if( effectType == 2 )
		{
			objEffectOpenHard.SetActive( true );
		}
		else
		{
			objEffectOpen.SetActive( true );
		}

		StartCoroutine( onEffectOpen() );
	}

	/// <summary>
	/// Hides whichever open effect is still active after one second.
	/// </summary>
	System.Collections.IEnumerator onEffectOpen()
	{
		yield return new WaitForSeconds( 1f );

		if( objEffectOpen.activeSelf )
		{
			objEffectOpen.SetActive( false );
		}

		if( objEffectOpenHard.activeSelf )
		{
			objEffectOpenHard.SetActive( false );
		}
	}
}
