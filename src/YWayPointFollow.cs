/*
 * Moves its GameObject along a YWayPointDefiner route. Awake snaps it to the first waypoint and
 * builds a movement strategy for the chosen FollowType. Each Update, or FixedUpdate when that flag
 * is set, then steps toward the current waypoint and advances to the next once within
 * m_minGoalDistance.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Melmera/Tools/Way Point Follower")]
public class YWayPointFollow : MonoBehaviour {
    public enum FollowType {
        MoveTowards = 0,
        Lerp = 1,
        SimpleRigid = 2,
        SimpleNavMesh = 3
    }

    [SerializeField] private FollowType m_type = FollowType.MoveTowards;
    [SerializeField] private float m_speed = 1.0f;
    [SerializeField] private bool m_fixedUpdate = false;
    [SerializeField] private float m_minGoalDistance = 0.1f;

    [SerializeField] private YWayPointDefiner m_wayPointDefiner;
    IEnumerator<Transform> m_currentPosition = null;
    private AbsWayFollowType m_followType = null;

    public void Awake() {
        if (m_wayPointDefiner == null) {
            return;
        }

        m_currentPosition = m_wayPointDefiner.GetPathEnumerator();

        // A route of fewer than two points yields nothing, so the follower stays put and no
        // strategy is created, which leaves updates inert.
        if (!m_currentPosition.MoveNext()) {
            return;
        }

        transform.position = m_currentPosition.Current.position;

        ChangeFollowType(m_type);
    }

    private void FixedUpdate() {
        if (m_fixedUpdate) {
            UpdateFunction();
        }
    }

    private void Update() {
        if (!m_fixedUpdate) {
            UpdateFunction();
        }
    }

    private void UpdateFunction () {
        if (m_currentPosition == null || m_currentPosition.Current == null || m_followType == null) {
            return;
        }
            
        m_followType.UpdateFunction(m_currentPosition.Current.position, m_speed);

        // The check runs after moving, so the next frame heads for the new waypoint; because the
        // route enumerator is endless, MoveNext never ends the walk.
        if (Vector3.Magnitude(transform.position - m_currentPosition.Current.position) < m_minGoalDistance) {
            m_currentPosition.MoveNext();
        }
    }

    public void ChangeFollowType (FollowType type) {
        // The old strategy is disposed before it is replaced, so it drops its component
        // references.
        if (m_followType != null) {
            m_followType.Dispose();
        }

        switch (type) 
        {   case FollowType.MoveTowards:
                m_followType = new WayFollowMoveTowards();
                break;

            case FollowType.Lerp:
                m_followType = new WayFollowLerp();
                break;

            case FollowType.SimpleRigid:
                m_followType = new WayFollowSimpleRigid();
                break;

            case FollowType.SimpleNavMesh:
                m_followType = new WayFollowSimpleNavMesh();
                break;
        }

        m_followType.Init(gameObject);
    }
}
