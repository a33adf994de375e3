/*
 * Runs a swipeable event banner carousel with one indicator dot per event. Build loads the banner
 * events into dict under keys 1 to N, BuildPoint lays out the dots, and BuildPos loads the left,
 * middle and right textures around curIdx, highlights its dot and arms moveTimer, whose completion
 * calls goLeft to auto-advance. goLeft and goRight tween objImg sideways by posX and step curIdx,
 * and onCompleteMove then rebuilds the dots and textures. Update turns a press-and-release over
 * event_mask into either a slide or a tap that opens the current event's popup.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class EventMainSlot : MonoBehaviour {

	public GameObject objLeft;
	public GameObject objMid;
	public GameObject objRight;

	public RawImage imgLeft;
	public RawImage imgMid;
	public RawImage imgRight;

	public GameObject objImg;
	public RectTransform rectImg;

	public Button btnEvent;

	/// <summary>
	/// Dot prefab, loaded once by onStart; BuildPoint instantiates from it, so onStart must run
	/// first.
	/// </summary>
	private GameObject selectObj = null;
	public Transform content;
	private int totalCount = 0;

	private float posX = 527f;

	/// <summary>
	/// Events keyed by 1-based position; curIdx and getIdx work in the same 1..totalCount range.
	/// </summary>
	private Dictionary<int, GameEvent> dict = new Dictionary<int, GameEvent>();
	private RemainTimer moveTimer = new RemainTimer();
	/// <summary>
	/// Dot objects keyed by the same positions, reused across rebuilds and kept in the dictionary
	/// even when totalCount shrinks.
	/// </summary>
	private Dictionary<int, GameObject> curpoints = new Dictionary<int, GameObject>();

	/// <summary>
	/// False while a slide tween runs, so goLeft and goRight ignore input until BuildPos sets it
	/// back.
	/// </summary>
	private bool clickEnable = true;


	private EventSystem eventSystem;

	private Vector3 blankVecter = new Vector3(0f, 0f, 0f);
	private Vector3 startPos;
	private Ray ray;
	private RaycastHit hit;

	private int curIdx = 0;

	private void Clear() {
	}

	public void setEventSystem(EventSystem eventSystem) {
		this.eventSystem = eventSystem;
	}

	public void Awake() {
		Clear ();
	}

	public void Build() {
		clickEnable = true;

		onStart ();
		curIdx = 1;

		Clear ();
		List<GameEvent> events = EventMain.getBannerEvents ();

		totalCount = events.Count;

		dict.Clear ();
		if (events != null && events.Count > 0) {
			int i = 1;
			foreach(var one in events) {
				dict.Add (i, one);
				i++;
			}
		}


		if (totalCount <= 0) {
			return;
		}

		BuildPoint ();
        BuildPos ();
	}

	/// <summary>
	/// Re-attaches goLeft as the timer callback, because OnDisable removes it, and detaches and
	/// hides every existing dot so only the first totalCount are re-parented afterwards.
	/// </summary>
	private void initPoint() {
		moveTimer.setCompleteCallback (goLeft);

		if (curpoints.Count > 0) {
			foreach (var one in curpoints.Values) {
				one.transform.SetParent (null);
				one.GetComponent<SelectPoint> ().Clear ();
			}
		}
    }


	private void BuildPoint() {
		initPoint ();
		for (int i = 1; i <= totalCount; i++) {
			GameObject goTemp = null;
			SelectPoint sp = null;
			if (curpoints.ContainsKey (i)) {
				goTemp = curpoints[i];
				sp = goTemp.GetComponent<SelectPoint>();
			} else {
				goTemp = Instantiate (selectObj) as GameObject;
				curpoints.Add (i, goTemp);
				sp = goTemp.GetComponent<SelectPoint>();
			}

			// Every dot starts unselected, since 1 is below SelectPoint's threshold of 10;
			// BuildPos then passes 20 for the curIdx dot only.
			sp.Clear ();
			sp.Build (1);

			goTemp.transform.SetParent (content);
			goTemp.GetComponent<RectTransform> ().localScale = new Vector3 (1f, 1f, 1f);
        }
	}

	public void BuildPos() {
		//기본 포지션 초기화
		rectImg.anchoredPosition = new Vector2 (0f, 0f);

		//기본 알파값 초기화
		imgLeft.color = new Color(imgLeft.color.r, imgLeft.color.g, imgLeft.color.b, 1f);
		imgMid.color = new Color(imgMid.color.r, imgMid.color.g, imgMid.color.b, 1f);
		imgRight.color = new Color(imgRight.color.r, imgRight.color.g, imgRight.color.b, 1f);

		// A single banner fills only the middle image, with no neighbours, no highlighted dot and
		// no auto-advance timer.
		if (totalCount == 1) {
			TextureLoader.reqCount++;
			ImageLoader.LoadTextureWeb(dict[curIdx].banner1, imgMid);
			return;
		}

		// Neighbours wrap around: with 3 events and curIdx 1, left is getIdx(0) = 3 and right is
		// 2.
		int left = getIdx (curIdx - 1);
		int right = getIdx (curIdx + 1);

		TextureLoader.reqCount += 3;
		ImageLoader.LoadTextureWeb(dict[left].banner1, imgLeft);
		ImageLoader.LoadTextureWeb(dict[curIdx].banner1, imgMid);
		ImageLoader.LoadTextureWeb(dict[right].banner1, imgRight);

		curpoints [curIdx].GetComponent<SelectPoint> ().Build (20);

		clickEnable = true;
		moveTimer.setCount (5);
	}

	/// <summary>
	/// Maps anything at or below 0 to totalCount and anything above totalCount to 1, e.g. with 4
	/// events 0 becomes 4 and 5 becomes 1.
	/// </summary>
	private int getIdx(int idx) {
		int curIdx = idx;

		if (curIdx <= 0) {
			curIdx = totalCount;
		}

		if (curIdx > totalCount) {
			curIdx = 1;
		}
		return curIdx;
	}

	void OnDisable() {
		// Drops the auto-advance callback so the timer cannot call goLeft while disabled; it
		// returns only when BuildPoint runs initPoint.
		moveTimer.setCompleteCallback (null);

	}
		
	// Use this for initialization
	public void onStart () {
		if (selectObj == null) {
			selectObj = Resources.Load ("UI/COMMON/SelectPoint") as GameObject;
		}
	}

	private void onEnd() {
	}

	public void onClickEvent() {
		if (clickEnable == false) {
			return;
		}

		if (totalCount <= 1) {
			return;
		}

	}
			

	public void goLeft() {
		if (totalCount <= 1) {
			return;
		}

		if (clickEnable == false) {
            return;
        }


		moveTimer.setCount (-1);

		clickEnable = false;
		// Slides the banners left by one width over 0.8 seconds; onCompleteMove then resets the
		// layout so the next event becomes the middle one.
		iTween.MoveTo(objImg, iTween.Hash("x", objImg.transform.position.x - posX, "easeType", "easeInOutExpo", 
			"oncompletetarget", this.gameObject, "oncomplete", "onCompleteMove", "time", 0.8f));

		curIdx = getIdx (curIdx + 1);
    }

	public void goRight() {
		if (totalCount <= 1) {
			return;
		}

		if (clickEnable == false) {
            return;
        }

		moveTimer.setCount (-1);

		clickEnable = false;
		iTween.MoveTo(objImg, iTween.Hash("x", objImg.transform.position.x + posX, "easeType", "easeInOutExpo", 
			"oncompletetarget", this.gameObject, "oncomplete", "onCompleteMove", "time", 0.8f));

		// Going right shows the previous event, so curIdx steps down and wraps from 1 to
		// totalCount.
		curIdx = getIdx (curIdx - 1);
	}

	public void onCompleteMove() {
		BuildPoint ();
		BuildPos ();
    }


	void Update()
	{
		if (Input.GetMouseButtonDown(0)) {
			// The zero vector means the press did not start on event_mask, and the release is then
			// ignored.
			startPos = blankVecter;

			PointerEventData pointer = new PointerEventData(eventSystem);

			pointer.position = Input.mousePosition;

			List<RaycastResult> raycastResults = new List<RaycastResult>();
			EventSystem.current.RaycastAll(pointer, raycastResults);

			if (raycastResults.Count > 0)
			{
				foreach (var go in raycastResults)
				{
					if (go.gameObject.name == "event_mask") {
						startPos = Input.mousePosition;
					}
				}
			}
		}

		if (Input.GetMouseButtonUp(0)) {
			if (startPos == blankVecter) {
				return;
			}
		
			// A drag of at least 10% of screen width counts as a swipe, e.g. 108 px on a 1080
			// px-wide screen; dragging right calls goRight.
			if (Vector2.Distance(startPos, Input.mousePosition) >= Screen.width * 0.1f) {
				float x = Input.mousePosition.x - startPos.x;
				if (x > 0) {				
					goRight ();
				} else if (x < 0) {
					goLeft ();	
				}
			} else {
				// Shorter releases are taps that open the current event's popup, unless another
				// popup is open or the tutorial value is 0 or below.
				if (dict.ContainsKey (curIdx)) {
					if (GameView.getPopupCount () > 0) {
						return;
					}

					if (PlayerData.player.tutorial <= 0) {
						GameView.loadNotice(L.get("ID_COMMON_TUTORIAL_MSG_ERROR_CONST"));
						return;
					}

					GameView.loadPopupSimple ("event", new object[]{ dict[curIdx] });

				}
			}

		}

	}


}
