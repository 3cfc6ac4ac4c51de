/*
 * Shows a short floating label for a gem change or for the insufficient-balance message. Tweens
 * reset the label, slide it down and tint it, and the object hides itself one second after the
 * slide ends.
 */
using UnityEngine;

public class GemChangeEffect : MonoBehaviour
{
    private const string InsufficientGemMsg = "余额不足";
    public UILabel gemChangeValueLabel;
    public Color errorTextColor;
    public Color errorBgColor;

    public GemChangeEffect()
    {
    }

    public void PlayGemChangeEffect(int pChange)
    {
        // The sign comes from pChange and the digits from its absolute value: -5 gives "-5", 12
        // gives "+12", and 0 gives "-0".
        gemChangeValueLabel.text = (pChange>0?"+":"-") + System.Math.Abs(pChange);
        InternalPlayEffect();
    }

    public void PlayInsufficientGemEffect()
    {
        gemChangeValueLabel.text = InsufficientGemMsg;
        InternalPlayEffect();
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    private void InternalPlayEffect()
    {
        // Cancels a pending hide from an earlier play, so a replay inside that one-second window
        // is not cut short.
        CancelInvoke("OnEffectFinished");
        NGUITools.SetActive(gameObject, true);

        transform.localPosition = Vector3.zero;
        gemChangeValueLabel.color = errorTextColor;

        var position = TweenPosition.Begin(gameObject, 0.2F, new Vector3(0f, -25f, 0f));
        position.tweenGroup = 1;
        position.SetOnFinished(delegate
        {
            Invoke("OnEffectFinished", 1f);
        });

        var color = TweenColor.Begin(gameObject, 0.2F, errorBgColor);
        color.tweenGroup = 2;
    }

    private void OnEffectFinished()
    {
        NGUITools.SetActive(gameObject, false);
    }
}
