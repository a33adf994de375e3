/*
 * Declares the fields of an event record and registers them with Bean under "event_model", so that
 * data for that name fills these fields.
 */
using UnityEngine;
using System.Collections.Generic;


//============================================================
// 이벤트 모델 데이터
class EventModel : Bean
{
	public int		id;
	public int		sub_id;
	public string	type;
	public long		start_at;
	public long		end_at;
	public string	title;
	public string	banner;
	public string	detail;
	public string	link;

	
	public static void init(){
		Bean.setBeanFieldData("event_model", typeof(EventModel), new List<string>{
							"id", "sub_id", "type", "start_at", "end_at", "title", "banner", "detail", "link" });
	}
}
