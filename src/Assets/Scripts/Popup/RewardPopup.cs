/*
 * Shows a list of RewardItem entries, each given the same localized description. The list and an
 * optional close callback come from the popup data. Setup is cached on the first enable, slots are
 * pooled by row position, and closing runs the callback before the popup is closed.
 */
using UnityEngine;
using System.Collections.Generic;

public class RewardPopup : MonoBehaviour
{
    private Popup basePopup;
    private System.Action callback;
	
    Transform scrollContent;
	GameObject listitem;
	Dictionary<int, GameObject> curRewardItemList = new Dictionary<int, GameObject> ();
	int rewardCount = 0;
	RectTransform scrollRect;
	Vector3 posPuzzle;

	void onStart()
    {
		if (basePopup == null)
        {
			basePopup = GetComponent<Popup>();
		}
		
        if (scrollContent == null)
        {
			scrollContent = transform.Find("스크롤/마스크/내용");
			listitem = Resources.Load("UI/ListItem/RewardListItem") as GameObject;
			scrollRect = scrollContent.GetComponent<RectTransform>();
			posPuzzle = new Vector3(scrollContent.transform.position.x, scrollContent.transform.position.y, scrollContent.transform.position.z);
		}
	}

	void OnEnable()
    {
		onStart();
		var obj = basePopup.getData().data;
		var rewardList = obj[0] as List<RewardItem>;
		// The data array needs at least two elements. A second element that is not an Action
		// leaves callback null, and closing then skips it.
		callback = obj[1] as System.Action;

		Build (rewardList);
		TextureLoader.loadComplete();
	}

	void Build(List<RewardItem> rewardList)
    {
		if (rewardList == null)
        {
			return;
		}
		
        BuildList (rewardList);
	}

	public void onClose()
    {
		SoundManager.playSound(SoundManager.Ch.UI, "click_back");
		onEnd ();

        if(callback != null)
        {
            // The callback is invoked before closePopup is called.
            callback.Invoke();
        }

		basePopup.closePopup ();
	}

	void onEnd()
    {
	}

	void initQuestSlot ()
    {
		if (curRewardItemList.Count > 0)
        {
			foreach (GameObject each in curRewardItemList.Values)
            {
				each.transform.SetParent (null);
				each.GetComponent<RewardListItem> ().Clear ();
			}
		}
	}

	void BuildList(List<RewardItem> rewardList)
    {
		//Clear List
		initQuestSlot();
		
        if(rewardList == null || rewardList.Count <= 0)
        {
			return;
		}
		
        int real_index = 1;
		rewardCount = 0;
		
        foreach (RewardItem data in rewardList)
        {
			GameObject root = null;
			RewardListItem logic = null;
			
			// Row N reuses pool entry N; otherwise a new item from the cached prefab is stored
			// under N.
			if (curRewardItemList.ContainsKey(real_index))
            {
				root = curRewardItemList[real_index];
				logic = root.GetComponent<RewardListItem>();
			}
			else
            {
				root = Instantiate(listitem) as GameObject;
				curRewardItemList.Add (real_index, root);
				logic = root.GetComponent<RewardListItem>();
			}
			
			logic.Clear();
			// Every row receives the same localized description string.
			logic.Build(data, L.get("ID_COMMON_CONST_MSG_ITEM_GET_DESC"));

			root.transform.SetParent (scrollContent);
			real_index++;
			rewardCount++;
		}
		
        scrollUpdate();
	}

	void scrollUpdate()
    {
		float height = 0f;

		if (rewardCount == 0)
        {
			height = 0f;
		}
		else
        {
			//75 + 14
			height = (float)rewardCount * (75 + 14);
		}

		scrollRect.sizeDelta = new Vector2(scrollRect.sizeDelta.x, height + 500);
	}
}
