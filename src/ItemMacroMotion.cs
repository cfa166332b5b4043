/*
 * Shows one motion choice for a macro slot and reports the choice. OnUpdate fills the label and
 * icon, with a null motion meaning "none", and rebinds the button each time. A click passes the
 * slot index and the motion id, or an empty string for none, to the listener set through
 * SetListener.
 */
using UnityEngine;
using UnityEngine.UI;
using GameLib;

public class ItemMacroMotion : ScrollItem
{
	public delegate void OnCompleteSetMotion(int idx, string pMotionID);

	private ItemMacroMotion.OnCompleteSetMotion onCompleteSetMotion;

    public UnityEngine.Texture texNoMacro;
	public Button btnSelect;
	public RawImage imgMotion;
	public Text txtMotion;
    
	public void SetListener(ItemMacroMotion.OnCompleteSetMotion callback)
	{
		onCompleteSetMotion = callback;
	}

	public void OnUpdate(int macroSlotIdx, MotionParam pMotion = null)
    {
        if(pMotion == null)
        {
			txtMotion.text = NetTable.GetUITxt("chatting_macro_motion_none");
            imgMotion.texture = texNoMacro;
        }
        else
        {
			txtMotion.text = NetTable.GetObjTxtTitle(pMotion.motion_id);
			imgMotion.texture = ResourceManager.LoadTextureICO(pMotion.iconPath);
        }
        btnSelect.onClick.RemoveAllListeners();
        // The closure captures this call's slot index and motion; clearing listeners first keeps
        // only the latest binding.
        btnSelect.onClick.AddListener(delegate ()
		{
			if (onCompleteSetMotion != null)
			{
				// An empty id for "none" is what ItemChatMacro.UpdateMotionImage treats as no
				// motion.
				onCompleteSetMotion(macroSlotIdx, pMotion != null ? pMotion.motion_id : string.Empty);
            }
        });
    }
}
