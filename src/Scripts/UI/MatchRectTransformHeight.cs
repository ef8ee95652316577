/*
 * Layout element that gives the layout system a preferred height equal to another RectTransform's
 * height, capped at maxSize. Every other size value is reported as -1, and the layout priority is
 * 1. LateUpdate polls the target's height each frame and marks the layout for rebuild only when
 * the capped value changes. Enable, disable, parent changes and animated properties also mark the
 * layout dirty.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MatchRectTransformHeight : UIBehaviour, ILayoutElement
{
#pragma warning disable 0649
    [SerializeField]
    private RectTransform m_matchSize;
#pragma warning restore 0649

#pragma warning disable 0414
    /// <summary>
    /// Upper bound applied through Mathf.Min. With the default of 0 and a target 300 high, the
    /// preferred height is 0; with 200, it is 200.
    /// </summary>
    [SerializeField]
    private float m_maxSize = 0f;
#pragma warning restore 0414

    private RectTransform m_rectTransform;

    private RectTransform matchSize
    {
        get
        {
            return m_matchSize;
        }
    }

    private float maxSize
    {
        get
        {
            return m_maxSize;
        }
    }
    
    private RectTransform rectTransform
    {
        get
        {
            return m_rectTransform ? m_rectTransform :
                m_rectTransform = GetComponent<RectTransform>();
        }
    }

    /// <summary>
    /// Last computed preferred height, returned by preferredHeight and compared each frame to
    /// detect changes.
    /// </summary>
    private float size
    {
        get;
        set;
    }

    private void LateUpdate()
    {
        CalculateLayoutInputVertical();
    }

    public void CalculateLayoutInputHorizontal()
    {

    }

    public void CalculateLayoutInputVertical()
    {
        // matchSize must be assigned, because its rect is read every frame.
        var newSize = Mathf.Min(matchSize.rect.height, maxSize);
        // Mathf.Approximately ignores tiny float differences, so a steady target costs one
        // comparison per frame and triggers no rebuilds.
        if (!Mathf.Approximately(size, newSize))
        {
            size = newSize;
            SetDirty();
        }
    }

    public float minWidth
    {
        get
        {
            // -1 tells Unity's layout system to ignore this value, leaving the width to other
            // layout elements.
            return -1;
        }
    }

    public float preferredWidth
    {
        get
        {
            return -1;
        }
    }

    public float flexibleWidth
    {
        get
        {
            return -1;
        }
    }

    public float minHeight
    {
        get
        {
            return -1;
        }
    }

    public float preferredHeight
    {
        get
        {
            return size;
        }
    }

    public float flexibleHeight
    {
        get
        {
            return -1;
        }
    }

    public int layoutPriority
    {
        get
        {
            // A priority of 1 ranks above priority-0 layout elements on the same object, so this
            // preferredHeight takes precedence over theirs.
            return 1;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        SetDirty();
    }

    protected override void OnTransformParentChanged()
    {
        SetDirty();
    }

    protected override void OnDisable()
    {
        SetDirty();
        base.OnDisable();
    }

    protected override void OnDidApplyAnimationProperties()
    {
        SetDirty();
    }

    protected override void OnBeforeTransformParentChanged()
    {
        SetDirty();
    }
    
    protected virtual void SetDirty()
    {
        // Inactive or disabled components skip the rebuild request.
        if (!IsActive())
            return;

        LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
    }
}
