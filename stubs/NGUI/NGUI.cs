// Stand-in for NGUI, the UI kit: widgets and labels that hold their values, UIRoot.list, tweens
// that run on the engine's frames and call their finished callback, and NGUITools' activation.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = new Color(1f, 1f, 1f, 1f);
}

public class UILabel : UIWidget
{
    public string text;
    public int fontSize = 20;
}

public class UIButton : MonoBehaviour
{
}

public class UIRoot : MonoBehaviour
{
    public static List<UIRoot> list = new List<UIRoot>();

    void OnEnable()
    {
        list.Add(this);
    }

    void OnDisable()
    {
        list.Remove(this);
    }
}

/// <summary>
/// In this stub EventDelegate only declares the Callback type, unlike NGUI's, which also stores a
/// target and method and can execute them.
/// </summary>
public class EventDelegate
{
    public delegate void Callback();
}

/// <summary>
/// Moves its value from the start to the end over duration seconds while enabled, then disables
/// itself and calls its finished callback.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    public int tweenGroup;
    public float duration = 1f;

    private float elapsed;
    private EventDelegate.Callback onFinished;

    public void SetOnFinished(EventDelegate.Callback callback)
    {
        onFinished = callback;
    }

    public void ResetToBeginning()
    {
        elapsed = 0f;
        Apply(0f);
    }

    /// <summary>
    /// Here PlayForward only enables the tween; NGUI's also sets the forward direction and samples
    /// at once.
    /// </summary>
    public void PlayForward()
    {
        enabled = true;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        Apply(duration > 0f ? elapsed / duration : 1f);
        if (elapsed >= duration)
        {
            enabled = false;
            if (onFinished != null)
            {
                onFinished();
            }
        }
    }

    protected abstract void Apply(float factor);

    protected static T Prepare<T>(GameObject go, float duration) where T : UITweener
    {
        T tweener = go.GetComponent<T>();
        if (tweener == null)
        {
            tweener = go.AddComponent<T>();
        }
        tweener.duration = duration;
        tweener.elapsed = 0f;
        tweener.enabled = true;
        return tweener;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void Apply(float factor)
    {
        transform.localPosition = Vector3.Lerp(from, to, factor);
    }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition tween = Prepare<TweenPosition>(go, duration);
        tween.from = go.transform.localPosition;
        tween.to = pos;
        return tween;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void Apply(float factor)
    {
        transform.localScale = Vector3.Lerp(from, to, factor);
    }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale tween = Prepare<TweenScale>(go, duration);
        tween.from = go.transform.localScale;
        tween.to = scale;
        return tween;
    }
}

/// <summary>
/// Tweens the colour of the UIWidget on its object.
/// </summary>
public class TweenColor : UITweener
{
    public Color from;
    public Color to;

    protected override void Apply(float factor)
    {
        GetComponent<UIWidget>().color = Color.Lerp(from, to, factor);
    }

    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        TweenColor tween = Prepare<TweenColor>(go, duration);
        tween.from = go.GetComponent<UIWidget>().color;
        tween.to = color;
        return tween;
    }
}

public static class NGUITools
{
    public static void SetActive(GameObject go, bool state)
    {
        SetActive(go, state, true);
    }

    public static void SetActive(GameObject go, bool state, bool compatibilityMode)
    {
        if (go != null)
        {
            go.SetActive(state);
        }
    }

    public static bool GetActive(GameObject go)
    {
        return go != null && go.activeInHierarchy;
    }
}
