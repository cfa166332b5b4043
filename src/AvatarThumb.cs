/*
 * Shows a user's thumbnail either as a downloaded profile photo or as hair and face icons built
 * from costume IDs. The overloads all lead into the string-based SetData. A photo is used only
 * when it is flagged for use, has a URL, and the PushProfile setting is "y". Otherwise icon
 * sprites are looked up from the costume table, with a per-gender default when an ID is empty.
 * Photo loading finishes later through a callback, so tempUrl holds the latest request and an
 * older download cannot overwrite a newer one.
 */
using UnityEngine;
using UnityEngine.UI;
using GameLib;
using static GameLib.NetData;

public class AvatarThumb : MonoBehaviour {

	public Image imgHair;
	public RawImage rawFace;

	/// <summary>
	/// Indexed by gIndex in GetThumbPath: slot 0 serves an empty gender or a gender whose value is
	/// 1, and slot 1 serves value 2.
	/// </summary>
	private readonly string[] DEFAULT_HAIR = { "man_01_010101", "wo_01_010100" };
	private readonly string[] DEFAULT_FACE = { "man_01_020001", "wo_01_020007" };

	private Texture texProfile;
	private string tempUrl;

	public void SetData(User pUser, bool useBigProfile = false) {
		// Hair comes from costume.w and face from costume.f.
		SetData(pUser.sex, pUser.costume.w, pUser.costume.f, pUser.photo, useBigProfile);
	}
	
	public void SetData(string gender, string pHairID, string pFaceID, Photo pPhoto, bool useBigProfile = false) {
		// With no photo object, url stays empty, so icons are shown.
		if (pPhoto == null)
			SetData(gender, pHairID, pFaceID);
		else
			SetData(gender, pHairID, pFaceID, pPhoto.url, pPhoto.IsUse, useBigProfile);
	}
	
	public void SetData(string gender, string pHairID, string pFaceID, string url = "", bool useProfile = false, bool useBigProfile = false) {
		this.tempUrl = url;
		
		if (useProfile && !string.IsNullOrEmpty(url) && GameConfiguration.Instance.PushProfile.Equals("y"))
		{
			this.imgHair.gameObject.SetActive(false);
			this.rawFace.gameObject.SetActive(true);
			
			if (this.rawFace != null && this.texProfile != null)
			{
				this.texProfile = this.rawFace.texture;
			}
			// Clearing the texture keeps the previous picture from showing while the new one
			// loads.
			this.rawFace.texture = null;
			UISceneController.Instance.LoadProfileImage(url, useBigProfile, delegate(Texture pTexture) {
				// Example: requesting URL A and then URL B sets tempUrl to B, so a late callback
				// for A is ignored.
				if (pTexture != null && this.tempUrl.Equals(url))
				{
					this.rawFace.texture = pTexture;
				}
			});
		}
		else
		{
			this.imgHair.gameObject.SetActive(true);
			this.rawFace.gameObject.SetActive(true);
			this.SetAvatarData(this.GetHairData(gender, pHairID), this.GetFaceData(gender, pFaceID));
		}
	}
	
	/// <summary>
	/// A null texture changes nothing and leaves the current display in place.
	/// </summary>
	public void SetData(Texture2D pTex = null) {
		if (pTex == null)
			return;
		
		imgHair.gameObject.SetActive(false);
		rawFace.gameObject.SetActive(true);
		rawFace.texture = pTex;
		texProfile = pTex;
	}
	
	public void SetAvatarData(Sprite pHairSpr, Sprite pFaceSpr) {
		imgHair.sprite = pHairSpr;
		
		// A null face sprite keeps the previous face texture, but the hair sprite is replaced even
		// when null.
		if (pFaceSpr == null)
			return;
		if (rawFace != null)
			rawFace.texture = pFaceSpr.texture;
	}


	#region GameBalance Helper

	public Sprite GetHairData(string gender, string pHairID) {
		return ResourceManager.LoadSpriteICO(GetThumbPath(gender, true, pHairID));
	}
	
	public Sprite GetFaceData(string gender, string pFaceID) {
		return ResourceManager.LoadSpriteICO(GetThumbPath(gender, false, pFaceID));
	}

	void OnDisable() {
		if (texProfile != null) {
			texProfile = null;
		}
	}

	// 서버 Constant 데이터 살펴보고, 썸네일 이미지 리턴~
	string GetThumbPath(string gender, bool isHair, string costumeID) {
		// An unknown costume ID finds no param, so an empty path is returned.
		string path = string.Empty;
		
		if (!string.IsNullOrEmpty(costumeID)) {
			AvatarCostumeParam param = NetTable.GetAvatarCostumeParam(costumeID);
			
			if (param != null)
				path = UIHelper.GetIconPath(UIHelper.ICO.avatarprofile, param.thumbs);
		} else {
			int gIndex = string.IsNullOrEmpty(gender) ? 0 : (int)UIHelper.GetGenderFromString(gender) - 1;
			
			path = UIHelper.GetIconPath(
				UIHelper.ICO.avatarprofile,
				!isHair ?
				DEFAULT_FACE[gIndex] :
				DEFAULT_HAIR[gIndex]
			);
		}
		
		return path;
	}


	#endregion
}
