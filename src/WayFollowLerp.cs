/*
 * Each call moves the object by speed*deltaTime of the remaining gap toward the target (speed 5
 * with deltaTime 0.02 covers 10%), so motion eases out as it nears; Lerp clamps the fraction at 1.
 */
using UnityEngine;
using Melmera;

public class WayFollowLerp : AbsWayFollowType {
    private Transform transform = null;

    public override void Init (GameObject goRef) {
        transform = goRef.GetComponent<Transform>();

        if (transform == null) {
            if ( DebugU.logLevel > DebugU.LogLevel.NONE )
                Debug.LogWarning("This WayFollow type requires a Transform component.");

            Dispose();
        }
    }

    public override void UpdateFunction (Vector3 target, float speed) {
        transform.position = Vector3.Lerp(transform.position, target, speed * Time.deltaTime);
    }

    public override void Dispose () {
        transform = null;
    }
}
