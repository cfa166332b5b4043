/*
 * Fills one received-mail row from a MailMsg with the avatar, the sender nickname, the contents
 * and the send time cut to the minute, and dims the contents once the mail is read. Its button
 * does nothing in remove mode. Otherwise it first reports the note sequence through the stored
 * callback and then opens the mail popup in receive mode.
 */
using System;
using static GameLib.NetData;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ItemMailBoxReceive : UIBehaviour
{
    public delegate void OnReadCallBack(int note_seq);

    private OnReadCallBack onReadCallback = null;

    public ItemMailBoxBase baseItem = null;

    /// <summary>
    /// The read colour is a darker gray (115/255) than the unread colour (150/255).
    /// </summary>
    private Color colorRead = new Color(115.0f / 255.0f, 115.0f / 255.0f, 115.0f / 255.0f);

    private Color colorNotRead = new Color(150.0f / 255.0f, 150.0f / 255.0f, 150.0f / 255.0f);


    [HideInInspector]
    public int mailSeq;

    public void OnUpdate(MailMsg mail, bool bSelect, bool bFamMail, OnReadCallBack callback)
    {
        baseItem.ActivateObject(false);

        baseItem.avatarThumb.SetData(mail.sex, mail.w, mail.f, mail.photo);
        mailSeq = mail.note_seq;
        onReadCallback = callback;

        baseItem.item_seq = mail.note_seq;
        baseItem.bSelected = bSelect;

        // Subtracting the seconds component drops it, so 10:42:37 becomes 10:42:00 before it is
        // shown.
        DateTime send_dt = mail.send_dt.AddSeconds(-mail.send_dt.Second);
        baseItem.txtRemainTime.text = send_dt.ToString();

        baseItem.txtDesc.text = mail.contents;
        baseItem.txtMain.text = mail.nickname;
        // read_yn must equal lowercase "y" exactly to count as read. Any other value, including
        // "Y", is shown as unread.
        UpdateDescColor(mail.read_yn.Equals("y"));

        baseItem.txtGet.text = GameLib.NetTable.GetUITxt("mailbox_msg_reading");
        // Clearing listeners first stops a reused row from also firing handlers bound to the mail
        // it showed before.
        baseItem.btnGet.onClick.RemoveAllListeners();
        baseItem.btnGet.onClick.AddListener(() =>
        {
            if (baseItem.removeMode)
            {
                return;
            }

            // The field is read at click time, so the callback from the latest OnUpdate is the one
            // invoked.
            if (onReadCallback != null)
            {
                onReadCallback.Invoke(mail.note_seq);
            }

            var popup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopMail>();
            popup.SetMode(PopMail.MailMode.RECEIVE, mail.note_seq, mail.user_seq, mail.nickname, mail.contents, !bFamMail, mail.costume_id, bFamMail);
        });

        baseItem.UpdateSelectedObj();
    }



    public void UpdateDescColor(bool bRead)
    {
        baseItem.txtDesc.color = bRead ? colorRead : colorNotRead;
    }
}
