using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One scripted dialogue step: the line to show, who says it, actions to run and how to wait on
/// screen transitions.
/// </summary>
public class DScript
{
	public enum DWaitType
	{
		none,	//명령만 실행하고 안멈춤.
		fin,	//페이드 in 끝나면 작동
		fout,	//페이드 out 끝나면 작동
		wipe_in,//와이프 in 끝나면 작동
		wipe_out//와이프 out 끝나면 작동
	}


	public class DAction
	{
		public enum DActionType
		{
			show,	//보여지게 한다.
			hide,	//숨겨지게 한다.
			dark,	//시퀀스데이터의 포트 연출.
			light,	//시퀀스데이터의 포트 연출.
			bg,		//배경을 바꾼다.
			clear_text,//문장을 초기화한다.
			bgm_on,
			bgm_off,
			effect,
			dark_all,
			light_all,
			knock,	//시각 붙이기.
			side_in,//시각 wm side_in
			mid_in,	//시각 wm_mid_in.
			bg_off,	//시각 제거.
			flame_on,//시각 항상씨 불꽃.
			flame_off,//시각 항상씨 불꽃 제거.
			state,	//시각 wm_state.
			flash,  //시각 wm_flash.
			font_size, //text size 변경.
			font_init, //font size 초기화. 

		}
		public DActionType type;
		public string c;
		public int	port;
		public List<string> data;

		public DAction (DActionType type, string c, int port, List<string> data)
		{
			this.type = type;
			this.c = c;
			this.port = port;
			this.data = data;
		}
	}

	//표시될 문장.
	public string text;
	//출력될 대상
	public string textName;
	//flow진행에 다음으로 넘길 딜레이타임. 현재는 다이얼로그에서는 문자 다 출력될시점, 문자는 사용하지 않음. 
	public float wait;
	//실행할 액션.
	public List<DAction> actionList;
	//화면전체 조작 타입타임.
	public DWaitType waitType;
	 


	public void setText(string textName, string text, string playerName)
	{
		this.textName = textName;
		// "$0" is replaced before "$n", so a "$n" inside playerName also becomes a newline.
		// Example: "Hi $0$nGo" with "P" gives "Hi P\nGo". A null text throws here.
		this.text = text.Replace ("$0", playerName);
		this.text = this.text.Replace ("$n","\n");
	}

	/// <summary>
	/// actionList stays null until the first action is added, so readers must handle null.
	/// </summary>
	public void addAction(DAction.DActionType action, string c=null, int port=0, List<string> data=null){
		if(actionList == null){
			actionList = new List<DAction>();
		}
		actionList.Add(new DAction(action, c, port, data));
	}
}
