/*
 * Fills one sent-mail row from a MailMsg in the same way as the received-mail row, but the
 * contents are always black and there is no read callback. Its button does nothing in remove mode.
 * Otherwise it opens the mail popup in receive mode, with false in the slot where the received row
 * passes its negated family flag.
 */
using System;
using static GameLib.NetData;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ItemMailBoxSend : UIBehaviour
{
    public ItemMailBoxBase baseItem = null;

    public void OnUpdate(MailMsg mail, bool bSelect)
    {
        baseItem.ActivateObject(false);

        baseItem.avatarThumb.SetData(mail.sex, mail.w, mail.f, mail.photo);
        baseItem.item_seq = mail.note_seq;
        baseItem.bSelected = bSelect;

        // Drops the seconds component, so 18:05:59 is shown as 18:05:00.
        DateTime send_dt = mail.send_dt.AddSeconds(-mail.send_dt.Second);
        baseItem.txtRemainTime.text = send_dt.ToString();

        baseItem.txtMain.text = mail.nickname;

        baseItem.txtDesc.text = mail.contents;
        baseItem.txtDesc.color = Color.black;
        baseItem.txtGet.text = GameLib.NetTable.GetUITxt("mailbox_msg_reading");
        // Removing old listeners keeps a reused row from opening the popup for a mail it showed
        // earlier.
        baseItem.btnGet.onClick.RemoveAllListeners();
        baseItem.btnGet.onClick.AddListener(() =>
        {
            if (baseItem.removeMode)
            {
                return;
            }

            var popup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopMail>();
            popup.SetMode(PopMail.MailMode.RECEIVE, mail.note_seq, mail.user_seq, mail.nickname, mail.contents, false, mail.costume_id);
        });

        baseItem.UpdateSelectedObj();
    }
}
