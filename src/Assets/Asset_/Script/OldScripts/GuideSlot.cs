/*
 * Shows a localized message in a text field: Awake runs Build, which blanks the text and fills it
 * only when localeId is non-empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuideSlot : MonoBehaviour
{
    public Text textMsg;
    public string localeId;

    void Awake()
    {
        Build();
    }

    public void Clear()
    {
        textMsg.text = string.Empty;
    }

    public void Build()
    {
        Clear();


        if(localeId == null || localeId.Length <= 0)
        {
            return;
        }

        textMsg.text = L.get(localeId);
    }
}
