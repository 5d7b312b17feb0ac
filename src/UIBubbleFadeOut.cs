/*
 * Fades the object's UIPanel from opaque to invisible after a long delay, and RePlay restores full
 * opacity and restarts that fade.
 */
using UnityEngine;

public class UIBubbleFadeOut : MonoBehaviour 
{
    private TweenAlpha alpha;
    private UIPanel    panel;

    void Awake()
    {
        panel = gameObject.GetComponent<UIPanel>();
        
        alpha = gameObject.AddComponent<TweenAlpha>();

        alpha.from     = 1;
        alpha.to       = 0;
        alpha.duration = 0.75f;
        // The panel stays visible for 9.25 seconds, then fades out over 0.75.
        alpha.delay    = 9.25f;

        alpha.enabled = false;
    }

    public void RePlay()
    {
        panel.alpha = 1;
        
        alpha.PlayForward();
        alpha.ResetToBeginning();
        alpha.PlayForward();
    }
}
