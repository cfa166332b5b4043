/*
 * Renders a chat log into two overlaid TextMeshes inside a parent rectangle. Messages are
 * formatted into tagged lines and wrapped to the parent's width by measuring the rendered mesh.
 * The lines are kept in a capped list, and as many of the newest as fill the parent's height are
 * shown. logTextMesh shows the text with quad tags stripped, while emotTextMesh shows the same
 * lines with color tags stripped, so its quads sit on the matching lines. InitData must run first,
 * because it sets chatLogParents, and without it the fitting steps return early. A slider, also
 * moved by vertical drags, chooses how many of the newest lines to skip.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

using GameLib;
using static ChatRefer;

public class ChatLogBase : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    /// <summary>
    /// Supplies the window type, the stored log list and the maxLogCount cap on fitted lines.
    /// </summary>
    public ChatRefer chatRefer;
    RectTransform rectTransform;

    /// <summary>
    /// Opens a nickname color tag; {0} receives the entry's nick_color.
    /// </summary>
    readonly string strColorTagKey = "<color={0}>";
    string beforeStr = string.Empty;
    string defaultEmotStr = string.Empty;
    string quadStartPattern = "<quad", quadEndPattern = "/>";

    /// <summary>
    /// Prefix placed before the whole shown text; InitData sets it to beforeStr followed by one
    /// line break.
    /// </summary>
    StringBuilder foreStr = new StringBuilder();

    RectTransform chatLogParents = null;
    /// <summary>
    /// Number of newest fitted lines skipped when drawing; it mirrors the slider value, and 0 shows
    /// the newest lines.
    /// </summary>
    int headIdx;

    public TextMesh logTextMesh;
    public TextMesh emotTextMesh;

    StringBuilder logStr;

    /// <summary>
    /// One entry per display line, each already width-fitted and ending in a line break, with the
    /// oldest at index 0.
    /// </summary>
    List<StringBuilder> fittedLogList = new List<StringBuilder>();
    Vector3 pivotPos;

    public Slider sliderLog;
    string findTagKey = "<color=#";

    /// <summary>
    /// Holds the 15-character color tag cut from a notice message, so HorizontalFit can wrap every
    /// wrapped piece in it.
    /// </summary>
    char[] colorTag = new char[15];
    string endColorTag = "</color>";

    /// <summary>
    /// Set per message by SetString and read by HorizontalFit, so it must be set before that
    /// message's lines are fitted.
    /// </summary>
    bool isColorNotice = false;

    Vector2 dragStartPos;

    bool bDragging;
    /// <summary>
    /// Local-space vertical distance a drag must exceed to move the slider one step.
    /// </summary>
    float pointerPerMoveY;

    //-----------------------------------------------------------------------
    void OnDisable()
    {
        // Stopping by string name pairs with the string-named start in OnEnable; renaming the
        // coroutine means changing both strings.
        StopCoroutine("LoadMaterial");
    }

    //-----------------------------------------------------------------------
    void OnEnable()
    {
        StartCoroutine("LoadMaterial");
    }

    //-----------------------------------------------------------------------
    IEnumerator LoadMaterial()
    {
        // Waits frame by frame until fonts and then bundles report loaded, since the font and the
        // quad textures come from them.
        while(!FontManager.Instance.IsLoadComplete)
        {
            yield return WaitSecond.EndOfFrame;
        }

        while(!BundleManager.Instance.isLoadComplete)
        {
            yield return WaitSecond.EndOfFrame;
        }

        var font = FontManager.Instance.GetFont(FontManager.FontType.BOLD);

        logTextMesh.font = font;
        emotTextMesh.font = font;

        var logRenderer = logTextMesh.GetComponent<MeshRenderer>();

        // The materials array is edited and assigned back below for the changes to take effect.
        // Slot 0 takes the font's material and slot 1 the quad texture, so each renderer needs at
        // least two material slots.
        var logMaterials = logRenderer.materials;
        logMaterials[0] = font.material;
        logMaterials[1].mainTexture = ResourceManager.LoadEmotMaterialTexture("transparent");
        logRenderer.materials = logMaterials;

        yield return WaitSecond.EndOfFrame;

        var emotRenderer = emotTextMesh.GetComponent<MeshRenderer>();

        var emotMaterials = emotRenderer.materials;
        emotMaterials[0] = font.material;
        emotMaterials[1].mainTexture = ResourceManager.LoadEmotMaterialTexture("material_Emot");
        emotRenderer.materials = emotMaterials;
    }

    //-----------------------------------------------------------------------
    public void InitData(RectTransform parent)
    {
        // Rebuilt here, before SetTextMesh copies it into logStr.
        foreStr = new StringBuilder(beforeStr);
        foreStr.AppendLine();
        rectTransform = transform.GetComponent<RectTransform>();

        chatLogParents = parent;

        // Stretches this object over the parent with matching anchors and pivot, and zero offset
        // and size.
        rectTransform.SetParent(parent);
        rectTransform.anchorMax = parent.anchorMax;
        rectTransform.anchorMin = parent.anchorMin;
        rectTransform.pivot = parent.pivot;

        rectTransform.anchoredPosition = Vector2.zero;
        rectTransform.sizeDelta = Vector2.zero;
        rectTransform.localScale = Vector3.one;
        rectTransform.localRotation = Quaternion.identity;

        // The slider starts hidden; VerticalFit shows it once the lines exceed the height.
        SetSliderActive();
        SetTextMesh();

        sliderLog.onValueChanged.RemoveAllListeners();
        // Slider changes go through OnSliderChange, which redraws only when the integer value
        // differs from headIdx.
        sliderLog.onValueChanged.AddListener(value => OnSliderChange());
    }

    //-----------------------------------------------------------------------
    public void ClearChatLog()
    {
        // Setting the value can fire the slider listener before headIdx and the list are reset
        // below.
        sliderLog.value = 0;
        headIdx = 0;
        fittedLogList.Clear();

        if (logTextMesh != null)
            logTextMesh.text = string.Empty;

        logStr = new StringBuilder(foreStr.ToString());
        SetSliderActive(false, 0);
    }

    //-----------------------------------------------------------------------
    public void RefreshChatLog(List<LogComponent> logList)
    {
        ClearChatLog();

        // Walks the given list from its last item to its first, unlike SetFittedLog, which adds
        // chatRefer's list front to back; each SetString appends at the newest end.
        for(int i = logList.Count - 1; i >= 0; --i)
        {
            SetString(logList[i]);
        }

        VerticalFit();
    }

    //-----------------------------------------------------------------------
    void SetSliderActive(bool bActive = false, int sliderMaxValue = 0)
    {
        // Never shown in the MAIN_SMALL window, even when there are more lines than fit; maxValue
        // changes only when activating.
        sliderLog.gameObject.SetActive(bActive && chatRefer.GetWindowType() != WINDOW_TYPE.MAIN_SMALL);

        if(bActive)
        {
            sliderLog.maxValue = sliderMaxValue;
        }
    }

    //-----------------------------------------------------------------------
    public void UpdateLog(LogComponent log)
    {
        SetString(log);
        VerticalFit();
    }

    //-----------------------------------------------------------------------
    void SetTextMesh()
    {
        var logRectTransform = logTextMesh.GetComponent<RectTransform>();

        logRectTransform.SetParent(chatLogParents);
        // Both meshes sit at pivotPos in the parent, with the emoticon mesh 15 units lower so its
        // quads line up with the text lines.
        logRectTransform.anchoredPosition3D = new Vector3(pivotPos.x, pivotPos.y, 0);
        logRectTransform.sizeDelta = new Vector2(0, 0);
        logRectTransform.localScale = Vector3.one;

        var emotRectTransform = emotTextMesh.GetComponent<RectTransform>();
        emotRectTransform.SetParent(chatLogParents);

        emotRectTransform.anchoredPosition3D = new Vector3(pivotPos.x, pivotPos.y - 15f, 0f);
        emotRectTransform.sizeDelta = new Vector2(0, 0);
        emotRectTransform.localScale = Vector3.one;

        logStr = new StringBuilder(foreStr.ToString());

        SetFittedLog();
    }

    //-----------------------------------------------------------------------
    void OnSliderChange()
    {
        // The value is truncated to int; an unchanged value skips the redraw.
        var sliderValue = (int)sliderLog.value;

        if(sliderValue == headIdx) return;

        headIdx = sliderValue;
        VerticalFit();
    }

    //-----------------------------------------------------------------------
    public void SetFittedLog()
    {
        // Rebuilds the whole display from chatRefer's stored log.
        ClearChatLog();

        var logList = chatRefer.GetLogList();

        for(int i = 0; i < logList.Count; ++i)
        {
            SetString(logList[i]);
        }

        VerticalFit();
    }

    //-----------------------------------------------------------------------
    void SetString(LogComponent component)
    {
        // Entries with a nickname are treated as player chat and entries without one as notices.
        var tmpSb = new StringBuilder();
        isColorNotice = false;

        if(!string.IsNullOrEmpty(component.userNickname))
        {
            // In the small window each listed chat type gets its channel label from NetTable. In
            // the expanded windows only observer messages get one, and other window types get no
            // label.
            if(chatRefer.GetWindowType() == WINDOW_TYPE.MAIN_SMALL)
            {
                switch(component.chatType)
                {
                    case CHAT_TYPE.COMMON:
                        {
                            var chatting_channel = NetTable.GetUITxt("chatting_channel");

                            if( !string.IsNullOrEmpty( chatting_channel) )
                            {
                                tmpSb.Append( chatting_channel );
                            }
                        }
                        break;

                    case CHAT_TYPE.WHISPER:
                        {
                            var chatting_whisper = NetTable.GetUITxt("chatting_whisper");

                            if( !string.IsNullOrEmpty( chatting_whisper))
                            {
                                tmpSb.Append(chatting_whisper);
                            }
                        }
                        break;

                    case CHAT_TYPE.COUPLE:
                        {
                            var chatting_couple = NetTable.GetUITxt("chatting_couple");

                            if( !string.IsNullOrEmpty( chatting_couple))
                            {
                                tmpSb.Append(chatting_couple);
                            }
                        }
                        break;

                    case CHAT_TYPE.FAM:
                        {
                            var chatting_fam = NetTable.GetUITxt("chatting_fam");

                            if( !string.IsNullOrEmpty( chatting_fam ))
                            {
                                tmpSb.Append(chatting_fam);
                            }
                        }
                        break;

                    case CHAT_TYPE.OBSERVER:
                        {
                            var chatting_observer = NetTable.GetUITxt("chatting_observer");

                            if( !string.IsNullOrEmpty( chatting_observer))
                            {
                                tmpSb.Append(chatting_observer);
                            }
                        }
                        break;
                }
            }
            else if(chatRefer.GetWindowType() == WINDOW_TYPE.MAIN_EXPEND || chatRefer.GetWindowType() == WINDOW_TYPE.OBSERVER_EXPAND)
            {
                var chatting_observer = string.Empty;

                if(component.chatType == CHAT_TYPE.OBSERVER)
                {
                    chatting_observer = NetTable.GetUITxt("chatting_observer");
                }

                if(!string.IsNullOrEmpty(chatting_observer))
                {
                    tmpSb.Append(chatting_observer);
                }
            }

            // Example: nick "A" with color "#FF0000" gives "<color=#FF0000>A</color>", followed by
            // the optional whisper-send text, the colon text and the message.
            string nickColor = component.nick_color;

            tmpSb.AppendFormat(strColorTagKey, nickColor);
            tmpSb.Append(component.userNickname);
            tmpSb.Append(endColorTag);

            if(!component.bCouple && component.whisperType == WHISPER_TYPE.SEND)
            {
                tmpSb.Append(NetTable.GetUITxt("chatting_whisper_id_send"));
            }

            tmpSb.Append(NetTable.GetUITxt("common_colon"));

            tmpSb.Append(component.message);
            HorizontalFit(tmpSb);
        }
        else
        {
            // For notices, the first "<color=#" tag is cut out as 15 characters (the length of a
            // <color=#RRGGBB> tag) and stored. The next "</color>" (8 characters) is also deleted,
            // and the stored tag is reapplied per line later.
            tmpSb.Append(component.message);

            var getStr = tmpSb.ToString();

            var colorStrIdx = getStr.IndexOf(findTagKey);

            if(colorStrIdx != -1)
            {
                isColorNotice = true;
                tmpSb.CopyTo(colorStrIdx, colorTag, 0, 15);
                tmpSb.Remove(colorStrIdx, 15);

                getStr = tmpSb.ToString();

                colorStrIdx = getStr.IndexOf(endColorTag);

                if(colorStrIdx != -1)
                {
                    tmpSb.Remove(colorStrIdx, 8);
                }
            }

            getStr = tmpSb.ToString();

            // Each embedded line break starts its own fitted line.
            var spltTalk = getStr.Split('\n');

            for(int idx = 0; idx < spltTalk.Length; ++idx)
            {
                HorizontalFit(new StringBuilder(spltTalk[idx]));
            }
        }
    }

    //-----------------------------------------------------------------------
    void HorizontalFit(StringBuilder originSb)
    {
        // The result is 1 when the line already fits, or -1 before InitData. Larger values count
        // the trailing characters to carry to the next line.
        int splitCount = GetHorizonSplitCount(originSb);

        var tempSb = new StringBuilder();

        if(splitCount > 1)
        {
            // Copies the tail into tempSb, then cuts it off originSb.
            for(int i = originSb.Length - splitCount; i < originSb.Length; i++)
            {
                tempSb.Append(originSb[i]);
            }

            originSb.Remove(originSb.Length - splitCount, splitCount);
        }

        // Notice lines get the stored color tag around every wrapped piece, since one tag cannot
        // span separate list entries.
        if(isColorNotice)
        {
            originSb.Insert(0, colorTag);
            originSb.Append(endColorTag);
        }

        originSb.AppendLine();

        logStr.Append(originSb.ToString());
        fittedLogList.Add(originSb);

        // One entry is dropped per added line, so the list never exceeds maxLogCount.
        if(fittedLogList.Count > chatRefer.maxLogCount)
        {
            fittedLogList.Remove(fittedLogList[0]);
        }

        // Recursion wraps the tail until each piece fits; isColorNotice is unchanged, so
        // continuation lines are colored the same way.
        if(splitCount > 1)
        {
            HorizontalFit(tempSb);
        }
    }

    //-----------------------------------------------------------------------
    int GetHorizonSplitCount(StringBuilder originSb)
    {
        // Starts at 1, so the result is one more than the characters trimmed: trimming 3 returns
        // 4, and HorizontalFit then moves 4 characters.
        int totalLength = 1;

        if(chatLogParents == null)
        {
            return -1;
        }

        string orginStr = originSb.ToString();

        int nQuadStartIndex = orginStr.IndexOf(quadStartPattern);
        int nQuadEndIndex = orginStr.IndexOf(quadEndPattern);

        var mr = logTextMesh.GetComponent<MeshRenderer>();

        // Measures by rendering into logTextMesh and converting the renderer's world bounds into
        // the mesh's local space; the mesh keeps the last trial text afterwards.
        logTextMesh.text = originSb.ToString();

        var textWidth = chatLogParents.rect.width;
        var currentSize = logTextMesh.transform.InverseTransformVector(mr.bounds.size);

        var tmpSb = new StringBuilder(originSb.ToString());

        // Trims one character per pass until the text fits. When the text ends exactly at the
        // first "/>" of the original, everything from that quad's "<quad" is removed at once, so
        // that emoticon tag is not cut in half. The quad indices are taken once, from the
        // untrimmed string.
        while(currentSize.x > textWidth)
        {
            var popNum = 1;

            if(nQuadEndIndex + quadEndPattern.Length == tmpSb.Length)
            {
                if(nQuadStartIndex > -1)
                {
                    popNum = tmpSb.Length - nQuadStartIndex;
                }
                else
                {
                    popNum = quadEndPattern.Length;
                }
            }
            tmpSb.Remove(tmpSb.Length - popNum, popNum);

            logTextMesh.text = tmpSb.ToString();

            currentSize = mr.bounds.size;
            currentSize = logTextMesh.transform.InverseTransformVector(currentSize);

            totalLength += popNum;
        }

        return totalLength;
    }

    //--------------------------------------------------------------------
    void VerticalFit()
    {
        if(chatLogParents == null)
            return;

        // Cleared so the starting height is that of empty text.
        logTextMesh.text = string.Empty;

        var tempStr = new StringBuilder();
        var plainStr = new StringBuilder();
        var meshRenderer = logTextMesh.GetComponent<MeshRenderer>();

        var textHeight = chatLogParents.rect.height;
        var currentSize = logTextMesh.transform.InverseTransformVector(meshRenderer.bounds.size);

        // Starts headIdx lines back from the newest and prepends older lines until the height is
        // reached; the line that crosses the height is still included.
        int arrayIdx = fittedLogList.Count - 1 - headIdx;
        int count = 0;

        while(currentSize.y < textHeight)
        {
            if(arrayIdx < 0)
            {
                // When every line back to the oldest fits, the text is shown and the slider is
                // left as it was.
                tempStr.Insert(0, foreStr.ToString());
                logStr = tempStr;

                logTextMesh.text = tempStr.ToString();

                UpdateText();
                return;
            }

            tempStr.Insert(0, fittedLogList[arrayIdx]);
            // Height is measured on text with quads removed, while tempStr keeps them for the
            // emoticon mesh.
            plainStr.Insert(0, RemoveQuadPattern(fittedLogList[arrayIdx].ToString()));

            logTextMesh.text = plainStr.ToString();
            currentSize = logTextMesh.transform.InverseTransformVector(meshRenderer.bounds.size);

            arrayIdx--;
            count++;
        }

        tempStr.Insert(0, foreStr.ToString());

        // Example: with 30 fitted lines of which 8 are shown, the slider becomes active with a
        // range up to 22.
        SetSliderActive((count < fittedLogList.Count), fittedLogList.Count - count);

        logStr = tempStr;

        logTextMesh.text = tempStr.ToString();

        UpdateText();
    }

    //-----------------------------------------------------------------------
    void UpdateText()
    {
        UpdateNormalText();
        UpdateEmotText();
    }

    //-----------------------------------------------------------------------
    void UpdateNormalText()
    {
        string tempStr = string.Empty;
        tempStr = logStr.ToString();

        // Trailing line breaks and spaces are trimmed so the text ends at its last line.
        tempStr = tempStr.TrimEnd();

        logTextMesh.text = RemoveQuadPattern(tempStr);
    }

    //-----------------------------------------------------------------------
    void UpdateEmotText()
    {
        var arrTempStr = logStr.ToString();
        arrTempStr = arrTempStr.TrimEnd();

        // Removes every color tag as a 15-character block and every closing tag, so emotTextMesh
        // shows no colored text.
        int findStrIdx = arrTempStr.IndexOf(findTagKey);

        while(findStrIdx != -1)
        {
            arrTempStr = arrTempStr.Remove(findStrIdx, 15);
            findStrIdx = arrTempStr.IndexOf(findTagKey);
        }

        findStrIdx = arrTempStr.IndexOf(endColorTag);

        while(findStrIdx != -1)
        {
            arrTempStr = arrTempStr.Remove(findStrIdx, endColorTag.Length);
            findStrIdx = arrTempStr.IndexOf(endColorTag);
        }

        var strBuilder = new StringBuilder();
        var arrSplitString = arrTempStr.Split('\n');

        for(int idx = 0; idx < arrSplitString.Length; ++idx)
        {
            // Lines without a quad get defaultEmotStr in front.
            if(arrSplitString[idx].IndexOf(quadStartPattern) == -1)
            {
                arrSplitString[idx] = arrSplitString[idx].Insert(0, defaultEmotStr);
            }
            strBuilder.AppendLine(arrSplitString[idx]);
        }

        emotTextMesh.text = strBuilder.ToString().TrimEnd();
    }

    //-----------------------------------------------------------------------
    string RemoveQuadPattern(string pStr)
    {
        // Removes each span from "<quad" through the next "/>", inclusive; for example "a<quad
        // x/>b" becomes "ab". Stops when no "<quad" remains or no "/>" follows it.
        var quadStartIndex = pStr.IndexOf(quadStartPattern);
        var quadEndIndex = pStr.IndexOf(quadEndPattern, Mathf.Max(quadStartIndex, 0));
        var len = quadEndIndex - quadStartIndex + quadEndPattern.Length;

        while(quadStartIndex != -1 && quadEndIndex > quadStartIndex)
        {
            pStr = pStr.Remove(quadStartIndex, len);
            quadStartIndex = pStr.IndexOf(quadStartPattern);
            quadEndIndex = pStr.IndexOf(quadEndPattern, Mathf.Max(quadStartIndex, 0));
            len = quadEndIndex - quadStartIndex + quadEndPattern.Length;
        }

        return pStr;
    }

    //-------------------------------------------------------------------------
    public void OnDrag(PointerEventData eventData)
    {
        // Only left-button drags scroll the log, and only while dragging, with the slider active
        // and its range nonzero.
        if(eventData.button != PointerEventData.InputButton.Left)
            return;

        if(!bDragging)
            return;

        if(!sliderLog.gameObject.activeSelf)
            return;

        if(sliderLog.maxValue == 0.0f)
            return;

        if(!RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out Vector2 newPos))
            return;

        var deltaPos = newPos - dragStartPos;

        // Each move past pointerPerMoveY steps one line and resets the start point, so the next
        // step needs the same distance again. An upward drag lowers the value, showing newer
        // lines, and a downward drag shows older ones.
        if(Mathf.Abs(deltaPos.y) > pointerPerMoveY)
        {
            if(deltaPos.y >= 0)
            {
                sliderLog.value = (int)sliderLog.value - 1;
            }
            else
            {
                sliderLog.value = (int)sliderLog.value + 1;
            }

            RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out dragStartPos);
        }
    }

    //-------------------------------------------------------------------------
    void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
    {
        if(eventData.button != PointerEventData.InputButton.Left)
            return;

        bDragging = true;
        // The threshold is set at every drag start; drag positions are in this object's local
        // space.
        pointerPerMoveY = 50f;

        RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out dragStartPos);
    }

    //-------------------------------------------------------------------------
    public void OnEndDrag(PointerEventData eventData)
    {
        if(eventData.button != PointerEventData.InputButton.Left)
            return;

        // Ends the drag so that later OnDrag calls do nothing until the next begin.
        bDragging = false;
    }
}
