/*
 * Shows one progress marker: Build clears both images, then enables the done image for a positive
 * flag and the blank image otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class SearchProgressSlot : MonoBehaviour 
{
    public RawImage imgBlank;
    public RawImage imgDone;

	public void Clear()
	{
		imgBlank.enabled = false;
		imgDone.enabled = false;
	}

    public void Build(int flag)
    {
        Clear();
        if (flag > 0)
        {
            imgDone.enabled = true;
        }
        else
        {
            imgBlank.enabled = true;
        }
    }
}
