// Stand-in for NGUI's tweens: a played tween moves its value from `from` to `to` (or back) over
// `duration` seconds of real time, then runs its finished callbacks.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();
    private float _factor;
    private int _direction;

    public void PlayForward() { _direction = 1; }
    public void PlayReverse() { _direction = -1; }

    /// <summary>
    /// Always resets to factor 0, whereas NGUI's ResetToBeginning puts a tween last played in
    /// reverse at factor 1.
    /// </summary>
    public void ResetToBeginning()
    {
        _factor = 0f;
        Apply(_factor);
    }

    public void SetOnFinished(EventDelegate.Callback del)
    {
        onFinished.Clear();
        onFinished.Add(new EventDelegate(del));
    }

    void Update()
    {
        if (_direction == 0) return;
        _factor += _direction * (duration > 0f ? Time.deltaTime / duration : 1f);
        bool finished = _factor >= 1f || _factor <= 0f;
        _factor = Mathf.Clamp01(_factor);
        Apply(_factor);
        if (!finished) return;
        _direction = 0;
        EventDelegate.Execute(onFinished);
    }

    protected abstract void Apply(float factor);
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;
    protected override void Apply(float f) { transform.localPosition = Vector3.Lerp(from, to, f); }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;
    protected override void Apply(float f) { transform.localScale = Vector3.Lerp(from, to, f); }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void Apply(float f)
    {
        UIWidget w = gameObject.GetComponent<UIWidget>();
        Color c = w.color;
        c.a = from + (to - from) * f;
        w.color = c;
    }
}
