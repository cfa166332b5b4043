/*
 * Numbers the A9 steps from INIT (-1) through the mailbox and back steps to TUTOA9_END (3).
 */
using UnityEngine;

public enum A9
{
    INIT = -(1),
    INTRO = 0,
    MAILBOX_DESC = 1,
    BACK_SELECT = 2,
    TUTOA9_END = 3,
}
