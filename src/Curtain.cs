/*
 * Floats a curtain object above a player's avatar during a costume change, using two coroutines
 * that are meant to run in order. The start coroutine places the curtain and pauses its sprite
 * animation, and the end coroutine plays a sound, waits for the animation and hides the wait
 * object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Curtain : MonoBehaviour
{
	[SerializeField] private Transform waitTrs;
	[SerializeField] private AnimSpriteSheet anim;
	private readonly Vector3 add_localPos = new Vector3(0f, 300f, 0f);
	private readonly Vector3 localScale = new Vector3(1.5f, 1.5f, 1.5f);

	public IEnumerator OnChangePlayerCostumeStart(BaseRoom.PlayerInfo pUserInfo, Vector3 avatarPos)
	{
		transform.parent = pUserInfo.GetAvatar().transform.parent;
		// The curtain takes the avatar's parent, so this offset is in that parent's local space,
		// 300 units above avatarPos.
		transform.localPosition = avatarPos + add_localPos;
		transform.localScale = localScale;

		yield return WaitSecond.EndOfFrame;

		anim.ForcePause(true);
		waitTrs.gameObject.SetActive(true);
	}

	public IEnumerator OnChangePlayerCostumeEnd()
	{
		SingletonWithMono<SoundManager>.Instance.PlaySfx(SoundManager.SfxName.gameroom_cody);
		yield return WaitSecond.EndOfFrame;

		// This polls once per frame until the sprite sheet reports its end, then waits another
		// second before resuming it.
		while (anim.isEnd == false)
		{
			yield return WaitSecond.EndOfFrame;
		}

		yield return WaitSecond.Get(1f);

		anim.ForcePause(false);
		waitTrs.gameObject.SetActive(false);
	}
}
