/*
 * Tweens local position, scale and alpha on a GameObject over a fixed duration. Play attaches or
 * reuses the one Motion component and hands it a list of Data entries. From then on each Update
 * turns elapsed time into a 0..1 progress and eases every entry's value0 to value1. Position and
 * scale writes are gathered in cached vectors and applied to the transform once per update. When
 * the duration ends, the finished callback runs.
 */
using System;

using UnityEngine;

[System.Diagnostics.CodeAnalysis.SuppressMessage("dev30", "CD0002", Justification = "Follow Untity-Coding-Style")]
public class Motion : MonoBehaviour
{
    public delegate void FinishedDelegate();
    public enum Attribute
    {
        PositionX,
        PositionY,
        PositionZ,
        ScaleX,
        ScaleY,
        ScaleZ,
        Alpha
    }
    public enum Smooth
    {
        Linear,
        EaseIn,
        EaseOut,
        Bounce
    }
    /// <summary>
    /// One animated attribute: its curve and the values at the start (value0) and end (value1).
    /// </summary>
    public class Data
    {
        public Attribute attribute;
        public Smooth smooth;
        public float value0;
        public float value1;

        public Data()
        {
        }
        /// <summary>
        /// Defaults to a linear change from 0 to 1.
        /// </summary>
        public Data(Attribute attribute)
        {
            this.attribute = attribute;
            smooth = Smooth.Linear;
            value0 = 0.0f;
            value1 = 1.0f;
        }
        public Data(Attribute attribute, Smooth smooth, float value0, float value1)
        {
            this.attribute = attribute;
            this.smooth = smooth;
            this.value0 = value0;
            this.value1 = value1;
        }
    }

    protected float m_fDuration;
    protected Data[] m_motions = null;
    protected FinishedDelegate m_dlgtFinished;

    // Calc Instance Variables
    protected float m_fTime0 = -1.0f;

    protected Motion()
    {
        m_fTime0 = -1.0f;
    }

    // Static Methods
    public static Motion Play(GameObject go, Data data, float fDuration, FinishedDelegate dlgtFinished = null)
    {
        Motion motion = SafeAddComponent(go);
        if (motion != null && data != null)
        {
            var datas = new Data[] { data };
            motion._Play(go, datas, fDuration, dlgtFinished);
            return motion;
        }

        return null;
    }
    public static Motion Play(GameObject go, Data[] data, float fDuration, FinishedDelegate dlgtFinished = null)
    {
        Motion motion = SafeAddComponent(go);
        if (motion != null && data != null)
        {
            motion._Play(go, data, fDuration, dlgtFinished);
            return motion;
        }

        return null;
    }

    /// <summary>
    /// Mathf.Lerp clamps t itself, so all four public curves accept any t and keep the result
    /// between a and b.
    /// </summary>
    public static float Linear(float a, float b, float t)
    {
        return Mathf.Lerp(a, b, t);
    }
    /// <summary>
    /// Quadratic start: for a=0, b=10, t=0.5 it returns 2.5.
    /// </summary>
    public static float EaseIn(float a, float b, float t)
    {
        return _EaseIn(a, b, Mathf.Clamp01(t));
    }
    /// <summary>
    /// Quadratic finish: for a=0, b=10, t=0.5 it returns 10*0.5*1.5 = 7.5.
    /// </summary>
    public static float EaseOut(float a, float b, float t)
    {
        return _EaseOut(a, b, Mathf.Clamp01(t));
    }
    public static float Bounce(float a, float b, float t)
    {
        return _Bounce(a, b, Mathf.Clamp01(t));
    }

    // Properties
    public bool Playing
    {
        get { return (m_fTime0 >= 0.0f); }
    }

    // Unity Methods
    protected void Update()
    {
        if (m_fTime0 < 0.0f)
        {
            return;
        }

        float elapsed = Time.time - m_fTime0;
        float t = elapsed / m_fDuration;

        // Clamping makes the frame that passes the end apply exactly value1 rather than
        // overshooting.
        UpdateMotions(Mathf.Clamp01(t));

        if (t >= 1.0f)
        {
            // The idle state is set before the callback, so a callback that calls Play again
            // starts a new motion, which is not undone here.
            m_fTime0 = -1.0f;
            if (m_dlgtFinished != null)
            {
                m_dlgtFinished();
            }
        }
    }

    // Additional Intanval Methods
    protected void _Play(GameObject go, Data[] data, float fDuration, FinishedDelegate dlgtFinished)
    {
        // UpdateMotions(0) runs right away, so the attributes jump to value0 this frame instead of
        // at the next Update.
        m_fTime0 = Time.time;

        m_fDuration = fDuration;
        m_motions = data;
        m_dlgtFinished = dlgtFinished;

        UpdateMotions(0.0f);
    }

    protected void UpdateMotions(float t)
    {
        // Record Original Values
        // [Notice]
        // workflow for some motions cares previous motion results
        m_vCalcPos = transform.localPosition;
        // Starting from the current transform means components not named in any Data keep their
        // values: animating only PositionX keeps the present y and z.
        m_vCalcScale = transform.localScale;
        // Flags are cleared each pass so only what this pass touched gets written back.
        m_attrCalcChange = PendingAttrChange.None;
        // Entries are applied in array order, so a later entry for the same attribute overrides an
        // earlier one.
        foreach (Data data in m_motions)
        {
            UpdateMotion(data, t);
        }
        ApplyPendingAttribute();
    }
    protected void UpdateMotion(Data data, float t)
    {
        // Falls back to 1 if data.smooth is none of the four listed curves.
        float a = 1.0f;

        switch (data.smooth)
        {
            case Smooth.Linear:
                a = Linear(data.value0, data.value1, t);
                break;
            case Smooth.EaseOut:
                a = EaseOut(data.value0, data.value1, t);
                break;
            case Smooth.EaseIn:
                a = EaseIn(data.value0, data.value1, t);
                break;
            case Smooth.Bounce:
                a = Bounce(data.value0, data.value1, t);
                break;
        }
        SetAttributeValue(data.attribute, a);
    }

    // [Notice]
    // the next statement is too expensive.(on unity 4.3, 3.0Ghz 2phis, 4cores CPU, win-7 64bits)
    //  set_localPosition 0.04317124
    //  get_localPosition 0.02807659
    //  set_localScale 0.02883189
    //  get_localScale 0.02259169
    // so that, caches and performs them on batch.
    //  transform.localPosition = new Vector3(x, y, z);
    //  transoform.localScale = new Vector3(x, y, z);
    //  
    protected float GetAttributeValue(Attribute attr)
    {
        float fValue = 0.0f;

        switch (attr)
        {
            case Attribute.PositionX:
                fValue = transform.localPosition.x;
                break;
            case Attribute.PositionY:
                fValue = transform.localPosition.y;
                break;
            case Attribute.PositionZ:
                fValue = transform.localPosition.z;
                break;
            case Attribute.ScaleX:
                fValue = transform.localScale.x;
                break;
            case Attribute.ScaleY:
                fValue = transform.localScale.y;
                break;
            case Attribute.ScaleZ:
                fValue = transform.localScale.z;
                break;
			case Attribute.Alpha:	

				MelviFen.Unity.UMovieClip cMc = gameObject.GetComponent<MelviFen.Unity.UMovieClip>();
				
				if(cMc != null)
				{
					fValue = cMc.Alpha;	
				}
				break;
		}
        return fValue;
	}

	/// <summary>
	/// Position and scale only update the caches and set a flag for ApplyPendingAttribute. Alpha is
	/// written to the UMovieClip at once and is ignored when there is none.
	/// </summary>
	protected void SetAttributeValue(Attribute attr,float fValue)
	{
        switch (attr)
        {
            case Attribute.PositionX:
                m_vCalcPos.x = fValue;
                m_attrCalcChange |= PendingAttrChange.Position;
                break;
            case Attribute.PositionY:
                m_vCalcPos.y = fValue;
                m_attrCalcChange |= PendingAttrChange.Position;
                break;
            case Attribute.PositionZ:
                m_vCalcPos.z = fValue;
                m_attrCalcChange |= PendingAttrChange.Position;
                break;
           case Attribute.ScaleX:
                m_vCalcScale.x = fValue;
                m_attrCalcChange |= PendingAttrChange.Scale;
                break;
            case Attribute.ScaleY:
                m_vCalcScale.y = fValue;
                m_attrCalcChange |= PendingAttrChange.Scale;
                break;
            case Attribute.ScaleZ:
                m_vCalcScale.z = fValue;
                m_attrCalcChange |= PendingAttrChange.Scale;
                break;
            case Attribute.Alpha:
                MelviFen.Unity.UMovieClip cMc = gameObject.GetComponent<MelviFen.Unity.UMovieClip>();
				
				if(cMc != null)
				{
					cMc.Alpha = fValue;					
				}
                break;
	  }
    }

    [Flags]
    protected enum PendingAttrChange
    {
        None = 0,
        Position = (1 << 0),
        Scale = (1 << 1),
    };
    protected PendingAttrChange m_attrCalcChange;
    protected Vector3 m_vCalcPos;
    protected Vector3 m_vCalcScale;

    /// <summary>
    /// At most one localPosition and one localScale assignment per update, however many entries
    /// changed them.
    /// </summary>
    protected void ApplyPendingAttribute()
    {
        if ((m_attrCalcChange & PendingAttrChange.Position) != 0)
        {
            transform.localPosition = m_vCalcPos;
        }
        if ((m_attrCalcChange & PendingAttrChange.Scale) != 0)
        {
            transform.localScale = m_vCalcScale;
        }
    }

	/// <summary>
	/// Keeps a single Motion per GameObject by returning the existing one when present.
	/// </summary>
	protected static Motion SafeAddComponent(GameObject go)
	{
		if (go == null)
		{
			return null;
		}
		
		Motion motion = go.GetComponent<Motion>();
		
		if (motion == null)
		{
			motion = go.AddComponent<Motion>();
		}

		return motion;
	}
	
	/// <summary>
	/// The underscore forms do not clamp t; the public wrappers clamp it first.
	/// </summary>
	public static float _Linear(float a, float b, float t)
    {
        return a + (b - a) * t;
    }
    protected static float _EaseIn(float a, float b, float t)
    {
        return a + (b - a) * t * t;
    }
    protected static float _EaseOut(float a, float b, float t)
    {
        return a + (b - a) * t * (2.0f - t);
    }
    /// <summary>
    /// Gives the same curve as _EaseOut.
    /// </summary>
    protected static float _Bounce(float a, float b, float t)
    {
        return _EaseOut(a, b, t);
    }
}
