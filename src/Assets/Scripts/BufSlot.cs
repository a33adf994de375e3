/*
 * Shows one buff's name and description; timed buffs include their remaining time as
 * hours:minutes:seconds. Build treats buf_id 0 as a buff whose text is picked by buf_type. Any
 * other id looks up a BufModel and lets viewRemain write the text. While enabled, the slot
 * subscribes viewRemain to PlayerData.onBufCallback, so the time refreshes each time that event
 * fires. Clear nulls myBuf, which makes viewRemain a no-op.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using Hashtable = System.Collections.Hashtable;


class BufSlot : MonoBehaviour
{
	public Text textName;
	public Text textDetail;

	// class.
	private Buf myBuf;				// 보유중인 버프.

	// ----------------------- GUI EVENT --------------------- -------------------- // 

	public void Clear()
	{
		textName.text = string.Empty;
		textDetail.text = string.Empty;

		myBuf = null;
	}

	// ------------------------ SYSTEM EVENT ------------------ -------------------- //

	private void OnEnable()
	{
		// Subscribing in OnEnable and unsubscribing in OnDisable keeps disabled slots from
		// receiving updates.
		PlayerData.onBufCallback += viewRemain;
	}

	private void OnDisable()
	{
		PlayerData.onBufCallback -= viewRemain;
	}

	public void Build( Buf myBuf )
	{
		Clear();
		this.myBuf = myBuf;
		int bufId = myBuf.buf_id;

		// In the buf_id 0 path, an unmatched buf_type leaves the detail empty. The method returns
		// before any model lookup.
		if( myBuf.buf_id == 0 )
		{
			// 배경색 변경(임시)
			textName.color = Number.hexToColor( "#cffe75ff" );
			textDetail.color = Number.hexToColor( "#cffe75ff" );
			textName.text =  new StringBuilder().Append( myBuf.buf_name ).Append( " " ).Append( L.get( "ID_COMMON_BUF_MSG_NAME_NOTICE" ) ).Append( " : " ).ToString();

			if( myBuf.buf_type == 11 )
			{
				textDetail.text = L.get( "ID_COMMON_BUF_MSG_MAIN_CHAR_BUF_MAGIC_ATK" );
			}
			else if( myBuf.buf_type == 12 )
			{
				textDetail.text = L.get( "ID_COMMON_BUF_MSG_MAIN_CHAR_BUF_ARCHER_ATK" );
			}
			else if( myBuf.buf_type == 13 )
			{
				textDetail.text = L.get( "ID_COMMON_BUF_MSG_MAIN_CHAR_BUF_SWORD_HP" );
			}
			else if( myBuf.buf_type == 14 )
			{
				textDetail.text = L.get( "ID_COMMON_BUF_MSG_MAIN_CHAR_BUF_SHIELD_HP" );
			}
			else if( myBuf.buf_type == 15 )
			{
				textDetail.text = L.get( "ID_COMMON_BUF_MSG_MAIN_CHAR_BUF_HORSE_HP" );
			}
			else if( myBuf.buf_type == 16 )
			{
				textDetail.text = L.get( "ID_COMMON_BUF_MSG_MAIN_CHAR_BUF_SEIRAN_HP" );
			}
			else if( myBuf.buf_type == 113 )
			{
				// value is scaled by 100 and formatted with no decimals. Example: 0.15 gives "15".
				textDetail.text = L.get( "ID_COMMON_BUF_MSG_DUNGEON_SILVER_DETAIL",new string[] { (myBuf.value * 100).ToString( "N0" ) } ); 
			}
			else if( myBuf.buf_type == 2 )
			{
				textDetail.text = L.get( "ID_COMMON_BUF_MSG_DUNGEON_EXP_DETAIL",new string[] { (myBuf.value * 100).ToString( "N0" ) } ); 
			}
			else if( myBuf.buf_type == 201 )
			{
				textDetail.text = L.get( "ID_COMMON_BUF_MSG_DUNGEON_PP_DETAIL",new string[] { (myBuf.value * 100).ToString( "N0" ) } ); 
			}
			return;
		}

		// 배경색 변경(임시)
		textName.color = Number.hexToColor( "#a4efffff" );
		textDetail.color = Number.hexToColor( "#a4efffff" );

		BufModel model = PlayerData.getBufModel( bufId );
		textName.text = new StringBuilder().Append(L.get( "ID_POPUP_BUF_INFO_MSG_BANQ_BUF_NAME" ) ).Append( " : " ).ToString();

		// Only model types 1 and 2 produce detail text, both through viewRemain. Other types leave
		// the detail empty.
		if( model.type == 1 )
		{
			viewRemain();
		}
		else if( model.type == 2 )
		{
			viewRemain();
		}
	}

	private void viewRemain()
	{
		if( myBuf == null )
		{
			return;
		}

		// A count of zero or less returns early and keeps the previous text.
		if( myBuf.timer.count > 0 )
		{
			int remainSecond = myBuf.timer.count;

			// Example: 3725 seconds gives hour 1, minute 2, second 5. Hours are not wrapped at 24.
			int iHour = remainSecond / 3600;
			int iMin = ( remainSecond % 3600 ) / 60;
			int iSec = ( ( remainSecond % 3600 ) % 60 );



			// 다시 이부분에 시/분/초로 변경 해준다.
			string changeTime = Number.TwoDigitInt( iHour ) + ":" + Number.TwoDigitInt( iMin ) + ":" + Number.TwoDigitInt( iSec );
			// The model is looked up again on each refresh rather than kept from Build.
			BufModel model = PlayerData.getBufModel( myBuf.buf_id );

			if( model.type == 1 )
			{
				textDetail.text = L.get( "ID_POPUP_BUF_INFO_MSG_BANQ_BUF_SLOT_ATK_DETAIL",new string[] { ( model.value * 100 ).ToString(),changeTime } ); 
			}
			else if( model.type == 2 )
			{
				textDetail.text = L.get( "ID_POPUP_BUF_INFO_MSG_BANQ_BUF_SLOT_EXP_DETAIL",new string[] { ( model.value * 100 ).ToString(),changeTime } );
			}
		}
		else
		{
			return;
		}
	}
}
