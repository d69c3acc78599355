/*
 * Movement strategy contract: bind with Init, step with UpdateFunction, release with Dispose.
 */
using UnityEngine;

public abstract class AbsWayFollowType {
    public abstract void Init(GameObject goRef);

    public abstract void UpdateFunction(Vector3 target, float speed);

    public abstract void Dispose();
}
