/*
 * Shows one notice in a list row: its title, formatted write time and a "new" badge. The badge
 * depends on a PlayerPrefs integer keyed by the notice id, which onClick sets before passing the
 * notice to NoticeData's view callback. Build must run first, since onClick ignores clicks with no
 * model.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using System.Linq;

class NoticeSlot : MonoBehaviour
{
    public Text textTitle;
    public Text textDate;
    public RawImage imgNew;
    public RawImage imgArrowUnread;
    public RawImage imgArrowRead;
    NoticeModel     model;

    public void Clear()
    {
        textTitle.text  = string.Empty;
        textDate.text   = string.Empty;

        imgNew.enabled          = false;
        imgArrowUnread.enabled  = true;
        imgArrowRead.enabled    = false;
    }

    void Destroy()
    {

    }

    public void Build(NoticeModel modelOne)
    {
        Clear();

        model           = modelOne;
        textTitle.text  = modelOne.title;

        int remainTime      = ClientTime.getRemainTime(modelOne.write_at);
        // 60*60*24*3 = 259200 seconds is added to write_at; the badge can only show while this
        // result is positive.
        int remainTimeNew   = ClientTime.getRemainTimeAddSec(modelOne.write_at, 60 * 60 * 24 * 3);

        if (remainTimeNew > 0)
        {
            StringBuilder build = new StringBuilder();
            build.Append("notice_new_").Append(model.id);

            // A missing key reads as 0, so a notice never clicked counts as unseen.
            int state = PlayerPrefs.GetInt(build.ToString());

            if( state <= 0 )
            {
                imgNew.enabled = true;
            }
        }

        textDate.text   = ClientTime.getTimeToStr(modelOne.write_at);
    }

    public void onClick()
    {
        if (model == null)
            return;

        SoundManager.playSound(SoundManager.Ch.UI, "click");


        StringBuilder build     = new StringBuilder();
        build.Append("notice_new_").Append(model.id);

        int state = PlayerPrefs.GetInt(build.ToString());
        if( state <= 0 )
        {
            // Any positive value hides the badge, but only on the next Build.
            PlayerPrefs.SetInt(build.ToString (), 10);
        }


        NoticeData.callbackViewNotice(model);
    }
}
