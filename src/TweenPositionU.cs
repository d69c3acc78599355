/*
 * Tweens a Transform's position between from and to, in local space by default or in world space
 * when worldSpace is set. The Begin overloads capture the current position as from, and the
 * context-menu entries copy values between the fields and the live position in the Inspector.
 */
using UnityEngine;

[RequireComponent(typeof(Transform))]
[AddComponentMenu("Melmera/Tween/Tween PositionU")]


public class TweenPositionU : AbsTweener {

    Transform mTrans;

    public Transform cachedTransform { 
        get {
            if ( this.mTrans == null ) {
                this.mTrans = base.transform;
            }

            return this.mTrans;
        }
    }

    public Vector3 from;
    public Vector3 to;
    public bool worldSpace;

    /// <summary>
    /// from and to are read and written in whichever space worldSpace selects at that moment, so
    /// toggling it mid-tween reinterprets them.
    /// </summary>
    public Vector3 value {
        get {
            if ( !this.worldSpace )
                return this.cachedTransform.localPosition;

            return this.cachedTransform.position;
        }
        set {
            if ( this.worldSpace )
                this.cachedTransform.position = value;
            else
                this.cachedTransform.localPosition = value;
        }
    }


    protected override void OnUpdate (float factor, bool isFinished) {
        // This blend is unclamped: factor 0 gives from and 1 gives to, while values outside 0..1
        // extrapolate past the ends. For example, factor 1.5 with from (0,0,0) and to (2,0,0)
        // yields (3,0,0).
        this.value = this.from * (1f - factor) + this.to * factor;
    }


    static public TweenPositionU Begin (GameObject go, float duration, Vector3 pos) {
        TweenPositionU tween = Begin<TweenPositionU>(go, duration);
        tween.from = tween.value;
        tween.to = pos;

        if ( duration <= 0f ) {
            tween.Sample(1f, true);
            tween.enabled = false;
        }

        return tween;
    }


    static public TweenPositionU Begin (GameObject go, float duration, Vector3 pos, bool worldSpace) {
        TweenPositionU tween = Begin<TweenPositionU>(go, duration);
        // worldSpace must be set before value is read, otherwise from would be captured in the
        // wrong space.
        tween.worldSpace = worldSpace;
        tween.from = tween.value;
        tween.to = pos;

        if ( duration <= 0f ) {
            tween.Sample(1f, true);
            tween.enabled = false;
        }

        return tween;
    }


    [ContextMenu ("Set 'From' to current value")]
    public override void SetStartToCurrentValue () {
        this.from = this.value;
    }


    [ContextMenu ("Set 'To' to current value")]
    public override void SetEndToCurrentValue () {
        this.to = this.value; 
    }


    [ContextMenu ("Assume value of 'From'")]
    void SetCurrentValueToStart () {
        this.value = this.from;
    }


    [ContextMenu ("Assume value of 'To'")]
    void SetCurrentValueToEnd () {
        this.value = this.to;
    }

}
