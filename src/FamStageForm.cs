/*
 * Holds the settings of one stage entry, together with an avatar that outlives scene loads until
 * ClearAvatar destroys it.
 */
using UnityEngine;
using GameLib;
using System;


[Serializable]
public class FamStageForm {
	public int campIndex;
	public int modeLevel; 	// 무대 난이도와 같다.
	public int playSeq;		// 무대 진행 순차번호.
	public string stageKey;
	public string musicID;
	public int buffLev;
	public bool isBlueCamp;
	public bool isAutoKeyNote;
	
	// cache
	AvatarController _avatar;
	public AvatarController ownPlayer { 
		get {
			return _avatar;
		}
		set {
			_avatar = value;
			// Assigning null only clears the cache; a non-null avatar is kept alive across scene
			// changes.
			if( ownPlayer != null ) {
				UnityEngine.Object.DontDestroyOnLoad( ownPlayer );
			}
		}
	}

	public static FamStageForm EnterTo;

	public void ClearAvatar() {
		// Unity's null check also treats an already destroyed avatar as null, so a repeated call
		// does nothing.
		if( _avatar != null ) {
			_avatar.ExitVersusMode();
			UnityEngine.Object.DestroyImmediate( _avatar.gameObject );
		}
	}
	
}
