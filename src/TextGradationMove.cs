/*
 * Moves a scrolling position each frame in one of three ways: steady drift, one-unit steps with a
 * wait between them, or back and forth between a base and one unit above it. Each method returns
 * true when it moved the position. It returns false when the speed is zero or a wait is still
 * running.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

[Serializable]
public struct TextGradationMove
{
    public float m_MoveSpeed;

    public float m_PBasePos;

    public float m_Add_pos;

    public float m_waitTIme;

    private float m_BreakTime;

    private bool isUP;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Update()
    {
        if (this.m_MoveSpeed == 0f)
        {
            return false;
        }
        this.m_Add_pos += this.m_MoveSpeed * Time.deltaTime;
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool BreakUpdate()
    {
        if (this.m_MoveSpeed == 0f)
        {
            return false;
        }
        // m_BreakTime grows by frame time and is reset only after a full step.
        if (this.m_BreakTime < this.m_waitTIme)
        {
            this.m_BreakTime += Time.deltaTime;
            return false;
        }
        this.m_Add_pos += this.m_MoveSpeed * Time.deltaTime;
        // Once the position passes one unit beyond the base, base and position snap to the whole
        // unit reached and the wait starts again. For example, base 0 and position 1.03 both become 1.
        if (Mathf.Abs(this.m_Add_pos - this.m_PBasePos) >= 1f)
        {
            this.m_BreakTime = 0f;
            // Floor is used for positive speed and Ceil for negative speed, so a step down from
            // base 0 to -1.02 snaps to -1.
            float snappedPos = (this.m_MoveSpeed > 0f) ? Mathf.Floor(this.m_Add_pos) : Mathf.Ceil(this.m_Add_pos);
            this.m_PBasePos = snappedPos;
            this.m_Add_pos = snappedPos;
        }
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool UpDownUpdate()
    {
        if (this.m_MoveSpeed == 0f)
        {
            return false;
        }
        float step = this.m_MoveSpeed * Time.deltaTime;
        this.m_Add_pos = this.m_Add_pos + ((!this.isUP) ? (-step) : step);
        // isUP starts false, so with base 0, position 0 and a step of 0.1, the first move reaches
        // -0.1 and turns upward.
        if (this.m_Add_pos <= this.m_PBasePos || this.m_Add_pos >= this.m_PBasePos + 1f)
        {
            this.isUP = !this.isUP;
        }
        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool GetUpdateFunc(Gradation.GradationPatternType pPatternType)
    {
        // Pattern p bounces up and down, and every other pattern drifts steadily.
        return (pPatternType != Gradation.GradationPatternType.p) ? this.Update() : this.UpDownUpdate();
    }
}
