/*
 * Restarts one chosen UITweener on demand. Start picks the first tweener on this object whose
 * tweenGroup matches, and makes it disable itself when it finishes.
 */
using UnityEngine;

[RequireComponent(typeof(UITweener))]
public class OneShotTweener : MonoBehaviour 
{
    public int tweenGroup;
    private UITweener tweener;

    void FindTweener()
    {
        UITweener[] tweeners = this.GetComponents<UITweener>();

        for (int i = 0; i < tweeners.Length; i++)
        {
            if (tweeners[i].tweenGroup == tweenGroup)
            {
                tweener = tweeners[i];

                tweener.SetOnFinished(delegate()
                {
                    this.tweener.enabled = false;
                });

                break;
            }
        }
    }

    public void PlayOneShot()
    {
        // Both branches rewind and play forward, so a call during playback restarts from the
        // beginning; a disabled tweener only needs re-enabling first. PlayOneShot relies on Start
        // having found a tweener.
        if(!this.tweener.enabled)
        {
            this.tweener.enabled = true;
            this.tweener.ResetToBeginning();
            this.tweener.PlayForward();
        }

        else
        {
            this.tweener.ResetToBeginning();
            this.tweener.PlayForward();
        }
    }

    // Use this for initialization
    void Start()
    {
	    FindTweener();
    }
}
