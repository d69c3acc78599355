/*
 * Steers a Rigidbody toward the target: each call turns the object gradually to face it, keeping
 * only the yaw, then moves it along its facing by speed*deltaTime through MovePosition.
 */
using UnityEngine;
using UnityEngine.AI;
using Melmera;

public class WayFollowSimpleRigid : AbsWayFollowType {
    private Transform transform = null;
    private Rigidbody rigid = null;

    public override void Init (GameObject goRef) {
        transform = goRef.GetComponent<Transform>();
        rigid = goRef.GetComponent<Rigidbody>();

        if ( transform == null || rigid == null ) {
            if ( DebugU.logLevel > DebugU.LogLevel.NONE )
                Debug.LogWarning("This WayFollow type requires a Transform and a Rigidbody components.");

            Dispose();
        }
    }

    public override void UpdateFunction (Vector3 target, float speed) {
        if ( rigid == null ) return;

        Vector3 targetDir = target - transform.position;

        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(targetDir), Time.deltaTime * 5);
        // Zeroing pitch and roll keeps the body upright even when the target is above or below it.
        transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);

        rigid.MovePosition(transform.position + transform.forward * speed * Time.deltaTime);

    }

    public override void Dispose () {
        transform = null;
        rigid = null;
    }
}
