/*
 * Each call moves the object a fixed step of at most speed*deltaTime units toward the target,
 * landing exactly on it without overshoot; Init fetches the Transform and Dispose drops it.
 */
using UnityEngine;
using Melmera;

public class WayFollowMoveTowards : AbsWayFollowType {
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
        transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
    }

    public override void Dispose () {
        transform = null;
    }
}
