/*
 * Hands movement to a NavMeshAgent on the object: each call sets the agent's speed and
 * destination, and the agent does the pathing. Without an agent, Init logs a warning and updates
 * do nothing.
 */
using UnityEngine;
using UnityEngine.AI;
using Melmera;

public class WayFollowSimpleNavMesh : AbsWayFollowType {
    private NavMeshAgent navAgent = null;

    public override void Init (GameObject goRef) {
        navAgent = goRef.GetComponent<NavMeshAgent>();

        if (navAgent == null) {
            if ( DebugU.logLevel > DebugU.LogLevel.NONE )
                Debug.LogWarning("This WayFollow type requires a NavMeshAgent component.");

            Dispose();
        }
    }

    public override void UpdateFunction (Vector3 target, float speed) {
        if ( navAgent == null ) return;

        navAgent.speed = speed;
        navAgent.SetDestination(target);
    }

    public override void Dispose () {
        navAgent = null;
    }
}
