/*
 * Turns a localized dialogue text asset into a queue of DScript steps that callers drain through
 * nextScript. init loads the asset for the current locale and text name, and passes its non-empty
 * lines to makeDData. makeDData reads character definitions until a #start line, then parses each
 * following line as a command. Setup commands such as bg, port and state add actions to the open
 * DScript, while text, wait, sound and effect commands close it, so the next line opens a new
 * step. Along the way it tracks which portraits fill the three slots and which are lit, and emits
 * matching show, hide, light and dark actions.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System;
using UnityEngine;
using UnityEngine.UI;

public class DialogueMain {

	/// <summary>
	/// Lines are split on either CR or LF with empty entries removed, so CRLF files and blank lines
	/// produce no empty commands.
	/// </summary>
	private static char[] DELIMITER_NL = { '\r', '\n' };
	private static char[] DELIMITER_SP = { ' ' };
	/// <summary>
	/// Separates a line's text from its face, or a tsay speaker label from its message.
	/// </summary>
	private static char[] DELIMITER_SP_SE = { '|' };

	/// <summary>
	/// Filled by makeDData from the definition section: each character code maps to its image.
	/// </summary>
	public static Dictionary<string, string> charImageDict;

	/// <summary>
	/// Collects every background named by a bg command, without duplicates.
	/// </summary>
	public static HashSet<string> bgSet;


	/// <summary>
	/// 会話データ初期化
	/// </summary>
	public static void init() {
		
		//会話データ読み込み
		String []s = Resources.Load<TextAsset>( "Dialogue/Text/" + Setting.locale + "/" + InterDialogue.textName
            ).text.Split( DELIMITER_NL, StringSplitOptions.RemoveEmptyEntries );

		//プレイヤー名を渡して会話データ生成
		makeDData( InterDialogue.playerName, s );
	}


	/// <summary>
	/// Created by makeDData, so init must run before nextScript, which otherwise dereferences null.
	/// </summary>
	private static Queue<DScript> dq;

	private static Dictionary<string, int> acz;


	private class CharData {

		public string name;
		public string image;

		/// <summary>
		/// Everything before the first space is the display name and the rest is the image, so
		/// "Knight knight_img" gives name Knight and image knight_img. Text with no space makes
		/// IndexOf return -1, and Substring then throws.
		/// </summary>
		public CharData( string code ) {
			int ix = code.IndexOf(' ');
			name = code.Substring( 0, ix);
			image = code.Substring(  ix + 1);
		}
	}


	/// <summary>
	/// Returns steps in the order makeDData enqueued them, and null once every step, including the
	/// closing fade-out step, has been taken.
	/// </summary>
	internal static DScript nextScript() {
		if ( dq.Count == 0 ) {
			return null;
		}

		return dq.Dequeue();
	}

	
	/// <summary>
	/// 会話データ生成
	/// </summary>
	private static void makeDData( string name, string[] script ) {

		// Both public collections are replaced on each call, so they describe only the most
		// recently loaded text.
		charImageDict = new Dictionary<string, string>();

		bgSet = new HashSet<string>();

		//会話スクリプトをバッファにためておくためのキュー
		dq = new Queue<DScript>();

		//会話スクリプト開始フラグ
		bool start = false;

		//キャラクタデータ辞書
		Dictionary<string, CharData> cdatadict = new Dictionary<string, CharData>();

		//会話スクリプト
		DScript d = null;

		//立ち絵データ
		//各位置に表示している立ち絵を保持する配列　[0] 左　[1] 中央　[2] 右
		string[] portData = new string[3];

		//現在発言中のキャラの立ち絵データ
		Dictionary<string, string> st = new Dictionary<string, string>();

		//現在画面に表示してある立ち絵データ
		Dictionary<string, string> dic = new Dictionary<string, string>();

		st.Clear();
		dic.Clear();



		// Each line is split only at its first space, so w[1] holds the whole remainder, further
		// spaces included. Commands that read w[1] throw if the line has no space.
		foreach ( string t in script ) {

			//会話データは半角スペース1つ区切りで記載
			String []w = t.Split( DELIMITER_SP, 2 );

			if ( !start ) {

				//会話スクリプト開始フラグが無ければキャラクタ定義を行っている

				if ( w[0].Equals( "#start" ) ) {
					//会話スクリプト開始
					start = true;
				}
				else if ( w.Length >= 2 ) {

					//キャラクタ名
					CharData chardata = new CharData( w[ 1 ] );

					// Add throws on a repeated code, so each character code may be defined once.
					cdatadict.Add( w[ 0 ], chardata );

					charImageDict.Add( w[ 0 ], chardata.image );
				}
			}
			else {
				//会話スクリプトの集まり 会話数増える毎 生成
		        if ( d == null ) {   //現在追加している会話スクリプトが対応してる改行までたどり着いたら新しい会話スクリプトを作る
		            // A step stays open across setup commands, which leave d set, and closes when
		            // d is set to null. The next line then enqueues a fresh step.
		            d = new DScript();  //現在改行してるところから新しい会話スクリプトが作られたことになる
		            dq.Enqueue( d );  //会話スクリプトの集まりに追加
		        }
		        switch ( w[ 0 ] ) {
				case "bg":

					//背景
					d.addAction( DScript.DAction.DActionType.bg, w[ 1 ] );

					//背景データ
					bgSet.Add( w[ 1 ] );

					break;
				case "bg_off":
		           //現在の背景を消す

					d.addAction( DScript.DAction.DActionType.bg_off, string.Empty );

					break;

				// Forgets which portraits are lit without emitting any action, so the next speaker
				// line finds no one to darken.
				case "clear_say":
					//暗くする処理の削除

					st.Clear();

					break;

				
				case "port1":
				case "port2":
				case "port3":
				//左、中央、右の立ち絵

					int ix = int.Parse( w[ 0 ].Substring( 4 ) );
					// The slot number is the character after "port", so port1 gives ix 1 and slot
					// index 0. Example: port2 hero while slot 1 holds mage emits hide mage and
					// drops mage from dic and st. It then shows hero at position 2 and records
					// hero as shown and lit. port2 0 does only the first half, leaving the slot
					// empty.
					if ( portData[ ix - 1 ] != null ) {  

                    //指定位置に立ち絵が表示されている場合、表示されている立ち絵を消す 後で追加した立ち絵に上書きされただけでは前の立ち絵が残ってる
                        d.addAction( DScript.DAction.DActionType.hide, portData[ ix - 1 ] );
                        if ( dic.ContainsKey( portData[ ix - 1 ] ) ) {       //指定位置の立ち絵と一致するデータを消す
                            //表示している立ち絵
                            dic.Remove( portData[ ix - 1 ] );
                        }
                        if ( st.ContainsKey( portData[ ix - 1 ] ) ) {        //指定位置の立ち絵と一致するデータを消す
                            //発言中の立ち絵
                            st.Remove( portData[ ix - 1 ] );
                        }

						//指定位置に表示している立ち絵をリセット
						portData[ ix - 1 ] = null;
					}

					//0でなければ指定位置に表示したい立ち絵があると判断
					if ( !w[ 1 ].Equals( "0" ) ) {
						d.addAction( DScript.DAction.DActionType.show, w[ 1 ], ix );

						//キャラの指定位置にどのキャラの立ち絵が表示されているかをポート変数でもつ
						portData[ ix - 1 ] = w[ 1 ];

						if ( !dic.ContainsKey( w[ 1 ] ) ) {    //指定位置に表示したい立ち絵が存在しないなら
				
							dic.Add( w[ 1 ], w[ 1 ] );
						}
						if ( !st.ContainsKey( w[ 1 ] ) ) {   		//指定位置に表示したい立ち絵が存在しないなら
							//キャラ設定
							st.Add( w[ 1 ], w[ 1 ] );
						}
					}

					break;
				
				case "state1":
				case "state2":
				case "state3":
					//立ち絵の顔変更

					ix = int.Parse( w[ 0 ].Substring( 5 ) );
					// Acts only on an occupied slot: the action names the portrait in that slot
					// and carries the new face as its single list entry.
					if ( portData[ ix - 1 ] != null ) {


						List<string> l = new List<string>();
						l.Add( w[ 1 ] );

						d.addAction( DScript.DAction.DActionType.state, portData[ ix - 1 ], 0, l );
					}

					break;
				case "side_in":
				//分岐後の左と右に表示する立ち絵のセット

					List<string> array;
					String[] sp;

					//実行時のキャラの立ち絵の設定
					array = new List<string>();

					//2体表示するためリストに追加
					sp = Regex.Split( w[ 1 ], "," );
					// Expects two comma-separated codes for the left and right slots. These are
					// written straight into portData and added to dic but not to st, and no hide
					// actions are emitted.
					string name1 = sp[ 0 ];
					string name2 = sp[ 1 ];

					//表示立ち絵
					portData[ 0 ] = name1;
					portData[ 2 ] = name2;

					dic[ name1 ] = name1;
					dic[ name2 ] = name2;

					array.Add( name1 );
					array.Add( name2 );

					d.addAction( DScript.DAction.DActionType.side_in, w[ 1 ], 0, array );

					break;

				case "mid_in":
				//分岐後の中央に表示する立ち絵のセット

					portData[ 1 ] = w[ 1 ];

					// Indexer assignment, unlike Add, accepts a code that is already shown.
					dic[ w[ 1 ] ] = w[ 1 ];

					d.addAction( DScript.DAction.DActionType.mid_in, w[ 1 ] );

					break;
				case "wait":
				//一定時間待つ

					d.wait = float.Parse( w[ 1 ] );

					d = null;

					break;
				case "fin":
				//文字送り時の演出

					d.waitType = DScript.DWaitType.fin;
					d.wait = float.Parse( w[ 1 ] );

					d = null;

					break;
				case "fout":
				//文字送り時の演出

					d.waitType = DScript.DWaitType.fout;
					d.wait = float.Parse( w[ 1 ] );

					// fout and wipe_out also queue clear_text, which fin and wipe_in do not.
					d.addAction( DScript.DAction.DActionType.clear_text );

					d = null;

					break;
				case "flame_on":
				//炎演出

					d.addAction( DScript.DAction.DActionType.flame_on, string.Empty );

					d = null;

					break;
				case "flash":
				//フラッシュ演出

					d.addAction( DScript.DAction.DActionType.flash, string.Empty );

					d = null;

					break;
                case "font_size":
                //文字の大きさを変更

                    d.addAction( DScript.DAction.DActionType.font_size, w[ 1 ] );

                    d = null;

                    break;
                case "font_init":
                //文字の大きさを通常に戻す

                    d.addAction( DScript.DAction.DActionType.font_init, string.Empty );

                    d = null;

                    break;

				case "flame_off":
				//炎演出

					d.addAction( DScript.DAction.DActionType.flame_off, string.Empty );

					d = null;

					break;
				case "bgm_on":
				//BGM再生

					d.addAction( DScript.DAction.DActionType.bgm_on, w[ 1 ] );

					d = null;

					break;
				case "bgm_off":
				//BGM停止

					d.addAction( DScript.DAction.DActionType.bgm_off );

					d = null;

					break;
				case "effect":
				//効果音

					d.addAction( DScript.DAction.DActionType.effect, w[ 1 ] );

					d = null;

					break;
				case "wipe_in":
				//フェードイン

					d.waitType = DScript.DWaitType.wipe_in;
					d.wait = float.Parse( w[ 1 ] );

					d = null;

					break;
				case "wipe_out":
				//フェードアウト

					d.waitType = DScript.DWaitType.wipe_out;
					d.wait = float.Parse( w[ 1 ] );

					d.addAction( DScript.DAction.DActionType.clear_text );

					d = null;

					break;

				//メッセージ処理　※描かれてる絵を暗くしたり、入れる文章を登場人物の色等に変更してる
				case "-":
				//キャラが着いていない文字(ナレーション)のメッセージ

					//メッセージウィンドウを表示すると同時に画像を暗くする。
					if ( st.Count > 0 ) {
						// Narration darkens every lit portrait with one dark action each and
						// leaves none lit.
						foreach ( string str in st.Values ) {
							d.addAction( DScript.DAction.DActionType.dark, str );
						}

						st.Clear();
					}

					//会話データ追加　※改行記号での区切りはしていない
					d.setText( string.Empty, w [ 1 ], name );

					d = null;

					break;
				case "0":
				//プレイヤーのメッセージ

					if ( st.Count > 0 ) {
						foreach ( string n in st.Values ) {
							d.addAction( DScript.DAction.DActionType.dark, n );
						}

						st.Clear();
					}

					// Player lines use the player name both as speaker and as the name argument.
					d.setText( name, w [ 1 ], name );

					d = null;

					break;

				
				case "tsay":
				//表示中のキャラ全員で話す

					//表示中の立ち絵を全て明るくする
					List<string> l3 = new List<string>();
					List<string> l4 = new List<string>();

					StringBuilder sb = new StringBuilder();

					// Lights every shown portrait that is not yet lit, gathering only those into
					// l3 for a single light_all action. Each shown code must also be a defined
					// character, or the cdatadict lookup throws.
					foreach ( string s in dic.Values ) {
						l4.Add( s );

						if ( !st.ContainsKey( s ) ) {
							l3.Add( s );
							st.Add( s, s );
						}

						CharData chardata = cdatadict[ s ];

						if ( sb.Length > 0 ) {
							sb.Append( " " ).Append( chardata.name );
						}
						else {
							sb.Append( chardata.name);
						}
					}

					// tsay text must contain '|': the part before it becomes the speaker label and
					// the part after it the message.
					String []v = w [ 1 ].Split( DELIMITER_SP_SE, 2 );
					string str1 = v [ 0 ];
					string str2 = v [ 1 ];

					d.addAction( DScript.DAction.DActionType.light_all, string.Empty, 0, l3 );

					d.setText( str1, str2, name );

					d = null;

					break;
				default:

					// Example: "hero Hello|smile" gives text Hello and face smile, while "hero
					// Hello" gives an empty face and no state action.
					v = w[ 1 ].Split( DELIMITER_SP_SE, 2 );
					if ( v.Length > 1 ) {
						str1 = v [ 0 ];
						str2 = v [ 1 ];
					}
					else {
						str1 = v [ 0 ];
						str2 = string.Empty;
					}


					List<string> l2 = new List<string>();

					// With more than one portrait lit, everyone except the speaker is darkened in
					// one dark_all action, so at most the speaker stays lit.
					if ( st.Count > 1 ) {
						foreach ( string s in st.Values ) {
							if ( !s.Equals( w[ 0 ] ) ) {
								l2.Add( s );
							}
						}
					}

					if ( l2.Count > 0 ) {
						foreach ( string s in l2 ) {
							st.Remove( s );
						}

						d.addAction( DScript.DAction.DActionType.dark_all, string.Empty, 0, l2 );
					}

					CharData chardata1;
					
					if ( cdatadict.ContainsKey( w[ 0 ] ) ) {
						//キャラの立ち絵

						chardata1 = cdatadict [ w[ 0 ] ];

						//話し方
						d.setText( chardata1.name, str1, name);

						// If the speaker is already the only lit portrait nothing changes;
						// otherwise the others go dark and the speaker alone is lit.
						if ( st.Count > 0 ) {
							if ( !st.ContainsKey( w [ 0 ] ) ) {
								foreach ( string s in st.Values ) {
									d.addAction( DScript.DAction.DActionType.dark, s );
								}
								st.Clear();

								st.Add( w [ 0 ], w [ 0 ] );

								d.addAction( DScript.DAction.DActionType.light, w [ 0 ] );
							}
						}
						else {
							st.Add( w [ 0 ], w [ 0 ] );

							//キャラ変更
							d.addAction( DScript.DAction.DActionType.light, w [ 0 ] );
						}

						if ( v.Length > 1 ) {
							List<string> lst = new List<string>(); 
							lst.Add( str2 );
							d.addAction( DScript.DAction.DActionType.state, w [ 0 ], 0, lst );
						}

						d = null;
					}
					else {

						//話し方
						d.setText( w [ 0 ], w [ 1 ], name );

						if ( st.Count > 0 ) {
							foreach ( string s in st.Values ) {
								d.addAction( DScript.DAction.DActionType.dark, s );
							}

							st.Clear();
						}

						d = null;
						}

					break;
				}
			}
		}


		//終了用の会話スクリプト
		d = new DScript();

		//待ち時間設定
		d.wait = 1.0f;

		//フェードアウト
		d.waitType = DScript.DWaitType.fout;

		//キューに追加
		dq.Enqueue( d );
	}
}
