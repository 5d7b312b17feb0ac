/*
 * Fades the object in while sliding it up 20 units to its original local position, and replays
 * both tweens each time the object is enabled.
 */
using UnityEngine;

public class UIFadeIn : MonoBehaviour 
{
    private Vector3     offsetPos = new Vector3( 0f, 20f, 0f );
    private Vector3     cachePosition;
    private TweenAlpha  tweenAlpha;
    private TweenPosition tweenPosition;

    void Awake()
    {
        tweenAlpha      = gameObject.AddComponent<TweenAlpha>();
        tweenPosition   = gameObject.AddComponent<TweenPosition>();
        // Captured once in Awake, so moving the object later does not change where the slide ends.
        cachePosition   = transform.localPosition;
        
        if( tweenAlpha != null )
        {
            tweenAlpha.from = 0;
            tweenAlpha.to   = 1;
            tweenAlpha.duration = 0.15f;
        }
        if( tweenPosition != null )
        {
            tweenPosition.from = cachePosition - offsetPos;
            tweenPosition.to = cachePosition;
            tweenPosition.duration = 0.15f;
        }
    }

	void OnEnable () 
    {
        // Playing forward, rewinding, then playing forward again restarts each tween from its
        // beginning.
        tweenPosition.PlayForward();
        tweenPosition.ResetToBeginning();
        tweenPosition.PlayForward();

        tweenAlpha.PlayForward();
        tweenAlpha.ResetToBeginning();
        tweenAlpha.PlayForward();
	}
}
