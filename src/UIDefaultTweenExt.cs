/*
 * Each time the object is enabled, replaces any existing alpha and scale tweens with new ones that
 * fade it in and pop its scale up over 0.15 seconds.
 */
using UnityEngine;

public class UIDefaultTweenExt : MonoBehaviour 
{
    private TweenAlpha  tweenAlpha;
    private TweenScale  tweenScale;

	// Use this for initialization
	void OnEnable () 
    {
        tweenAlpha = gameObject.GetComponent<TweenAlpha>();
        tweenScale = gameObject.GetComponent<TweenScale>();

        // Removed immediately so the new components added below are the only tweens of each kind
        // on the object.
        if( tweenAlpha != null )
            DestroyImmediate( tweenAlpha );
        if( tweenScale != null )
            DestroyImmediate( tweenScale );

        tweenAlpha = gameObject.AddComponent<TweenAlpha>();
        tweenScale = gameObject.AddComponent<TweenScale>();

        if( tweenAlpha != null )
        {
            tweenAlpha.from = 0;
            tweenAlpha.to = 1;
            tweenAlpha.duration = 0.15f;
        }


        if( tweenScale != null )
        {
            // The curve peaks at 1.35 three quarters of the way through and then settles at 1, so
            // the scale overshoots: at 0.75 it is 0.8 + 0.2 × 1.35 = 1.07, ending at 1.
            Keyframe[] keyframes = new Keyframe[3];

            keyframes[0] = new Keyframe(0f, 0f, 0f, 1f);
            keyframes[1] = new Keyframe(0.75f, 1.35f, 0f, 0f);
            keyframes[2] = new Keyframe(1f, 1f, -2.2f, -2.2f);

            tweenScale.animationCurve = new AnimationCurve(keyframes);

            tweenScale.from = new Vector3(
                    0.8f,
                    0.8f,
                    0.8f
                );
            tweenScale.to = new Vector3(
                    1f,
                    1f,
                    1f
                );
            tweenScale.duration = 0.15f;
        }    
	}	
}
