/*
 * Shows a list of ResourceItem entries passed as the first element of the popup data, with one
 * pooled ResourceSlot per entry. OnEnable first runs onStart, which on the first enable caches the
 * Popup, the scroll content found by child path, the slot prefab and the content's RectTransform.
 * It then builds the list and sizes the content to fit the rows.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResourcePopup : MonoBehaviour
{
    private Popup basePopup;

	Transform scrollContent;
	GameObject listitem;
	Dictionary<int, GameObject> curRewardItemList = new Dictionary<int, GameObject> ();
	int rewardCount = 0;
	RectTransform scrollRect;
	Vector3 posPuzzle;

	void onStart()
    {
		// onStart runs on every OnEnable, and the null checks make these lookups happen only once.
		if (basePopup == null)
        {
			basePopup = GetComponent<Popup>();
		}
		if (scrollContent == null) {
			scrollContent = transform.Find ("스크롤/마스크/내용");
			listitem = Resources.Load ("UI/ListItem/ResourceSlot") as GameObject;
			scrollRect = scrollContent.GetComponent<RectTransform> ();
			posPuzzle = new Vector3 (scrollContent.transform.position.x, scrollContent.transform.position.y, scrollContent.transform.position.z);
		}
	}

    void OnEnable()
    {
        onStart();
        object[] obj = basePopup.getData().data;
        // The as cast yields null for any other type, and Build then returns without touching the
        // list.
        List<ResourceItem> rewardList = obj[0] as List<ResourceItem>;

        Build(rewardList);
    }

    void Build(List<ResourceItem> rewardList)
    {
        if(rewardList == null)
        {
            return;
        }

        BuildList(rewardList);
        TextureLoader.loadComplete();
    }

    public void onClose()
    {
        SoundManager.playSound(SoundManager.Ch.UI, "click_back");
        onEnd();
        basePopup.closePopup();
    }

    void onEnd()
    {
    }

	//Init List
	void initQuestSlot ()
    {
		// Detaches and clears every pooled slot. BuildList reattaches one slot per entry, so
		// surplus pooled slots stay detached.
		if (curRewardItemList.Count > 0)
        {
			foreach (GameObject each in curRewardItemList.Values)
            {
				each.transform.SetParent (null);
				each.GetComponent<ResourceSlot> ().Clear ();
			}
		}
	}

    void BuildList(List<ResourceItem> rewardList)
    {
		//Clear List
		initQuestSlot();

		// An empty list returns before scrollUpdate, leaving the previous content height.
		if(rewardList == null || rewardList.Count <= 0)
        {
			return;
		}

		int real_index = 1;
		rewardCount = 0;

		foreach (ResourceItem data in rewardList)
        {
			GameObject root = null;
			ResourceSlot logic = null;

			if (curRewardItemList.ContainsKey(real_index))
            {
				root = curRewardItemList[real_index];
				logic = root.GetComponent<ResourceSlot>();
			}
			else
            {
				root = UnityEngine.Object.Instantiate(listitem) as GameObject;
				curRewardItemList.Add (real_index, root);
				logic = root.GetComponent<ResourceSlot>();
			}

			logic.Clear();
			logic.Build(data);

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
			// Each row takes 89 units (75 + 14) with no extra padding, so four entries give 356.
			height = (float)rewardCount * (75 + 14);
		}

		scrollRect.sizeDelta = new Vector2(scrollRect.sizeDelta.x, height);
	}

	public void openHelp ()
    {
		// Only plays the click sound; nothing else happens here.
		SoundManager.playSound(SoundManager.Ch.UI, "click");
	}
}
