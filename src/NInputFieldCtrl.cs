/*
 * Replaces the wrapped InputField's own editing with the native keyboard from NPluginController.
 * OnEnable disables the InputField, and a select or left click opens the plugin keyboard with the
 * hint, length limit, keyboard types and, optionally, the current text. The plugin sends edits
 * back through OnChangedCallback and OnCompleteCallback. These filter the text, write it into the
 * field and pass it on to the listener set through the matching Set method. Hide and layer-height
 * listeners go straight to the plugin.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public class NInputFieldCtrl : Selectable, IPointerClickHandler
{
	public InputField inputText;

	public Text hintText;

	[SerializeField]
	public string restrict = @"[^a-zA-Z0-9가-힣]";

    private Regex regx;

    [SerializeField]
    private bool _IsRestrict;

    [SerializeField]
    private bool _IsAutoHide;

    [SerializeField]
    private bool _IsSendContent;

    [SerializeField]
    private int _MaxLen;

    public NKeyboard.KeyBoardIputType[] _KeyboardTypes;

    private NKeyboard.OnCallbackTextResult changedCallback;
    private NKeyboard.OnCallbackTextResult completeCallback;
    private OnCallbackHide hideCallback;
    private OnCallbackChangedLayer changedLayerCallback;

	public bool IsRestrict { get { return this._IsRestrict; } }

	public bool IsAutoHide { get { return this._IsAutoHide; } set { this._IsAutoHide = value; } }

	public bool IsSendContent { get { return _IsSendContent; } set { this._IsSendContent = value; } }

	public int MaxLen
	{
		get { return this._MaxLen; }
		set
		{
            // The limit is also sent to the plugin each time the keyboard opens.
            if (inputText != null)
                inputText.characterLimit = value;
			_MaxLen = value;
		}
	}

    public NKeyboard.KeyBoardIputType[] KeyboardTypes { get { return this._KeyboardTypes; } set { this._KeyboardTypes = value; } }

    public void SetChangedTextListenner(NKeyboard.OnCallbackTextResult pCahgnedCallback)
    {
        this.changedCallback = pCahgnedCallback;
    }
    public void SetCompleteTextListenner(NKeyboard.OnCallbackTextResult pComplteCallback)
    {
        this.completeCallback = pComplteCallback;
    }
    public void SetHideListenner(OnCallbackHide pOnHideListenner)
	{
        this.hideCallback = pOnHideListenner;
    }
    public void SetChangedLayerHeight(OnCallbackChangedLayer pOnChagendLayerListenner)
    {
        changedLayerCallback = pOnChagendLayerListenner;
    }

    /// <summary>
    /// Built from restrict on first use and then cached, so later changes to restrict do not alter
    /// filtering.
    /// </summary>
    private Regex GetRex
    {
        get
        {
            if (regx == null)
            {
                regx = new Regex(restrict);
            }
            return regx;
        }
    }

    public delegate void OnCallbackChangedLayer(int pHeight);

    public delegate void OnCallbackHide();

    public delegate void OnCallbackText(string pMsg);

	public string Hint
	{
        get { return hintText == null ? string.Empty : hintText.text; }
        set { if (hintText != null) hintText.text = value; }
	}

    public string text
	{
		get { return inputText != null ? this.inputText.text : string.Empty; }
		set { if (inputText != null) this.inputText.text = value; }
	}

    private bool _UsigNplug = false;
    protected override void OnEnable ()
	{
		// Set on every enable and never cleared here, so the guards in the handlers below pass
		// once the component has been enabled.
		_UsigNplug = true;

		if (inputText != null)
			inputText.enabled = !_UsigNplug;

		base.OnEnable ();
	}

	private void OnApplicationPause(bool pauseStatus)
	{
        if (inputText == null)
            return;

		if (!_UsigNplug)
			return;

        // Closes the native keyboard when the app is paused, as long as an InputField is assigned.
        SingletonWithMono<NPluginController>.Instance.HideKeyboard();
	}

	public override void OnSelect(BaseEventData eventData)
	{
		if (!_UsigNplug)
			return;

		if (!interactable)
			return;

		base.OnSelect(eventData);
        this.OnKeyboardOpen();
    }

	public void OnPointerClick (PointerEventData eventData)
	{
		if (!_UsigNplug)
			return;

		if (!interactable)
			return;

		if (eventData == null)
			return;

        // Only the left button opens the keyboard; other buttons and null events are ignored.
        if (eventData.button != PointerEventData.InputButton.Left)
			return;

        this.OnKeyboardOpen();
	}

	private void OnChangedCallback(string pMsg) 
	{
        // Filtering only happens when _IsRestrict is set; the listener receives the filtered
        // string, not the raw plugin text.
        string str = _IsRestrict ? GetRex.Replace(pMsg, string.Empty) : pMsg;

        this.inputText.text = !string.IsNullOrEmpty(str) ? str : string.Empty;

        if (changedCallback != null)
            changedCallback(str);
	}

	private void OnCompleteCallback(string pMsg) 
	{
        string str = _IsRestrict ? GetRex.Replace(pMsg, string.Empty) : pMsg;

		this.inputText.text = !string.IsNullOrEmpty(str) ? str : string.Empty;

		// The listener gets the same filtered string written to the field above.
		if (this.completeCallback != null)
            completeCallback(str);
	}

	private void OnKeyboardOpen()
	{
		// When IsSendContent is false, the keyboard opens empty instead of showing the field's
		// current text.
		string inputStr = !this.IsSendContent ? string.Empty : this.text;
        SingletonWithMono<NPluginController>.Instance.ShowKeyboard(IsAutoHide, this.KeyboardTypes, this.MaxLen, this.Hint, inputStr, OnCompleteCallback, OnChangedCallback, hideCallback, changedLayerCallback);
	}

    
}
