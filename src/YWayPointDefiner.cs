/*
 * Holds an ordered list of waypoint Transforms and hands out an endless enumerator over them,
 * either bouncing from end to end (PingPong) or looping back to the first point (ClosedWay); with
 * fewer than two points the enumerator yields nothing. In the editor it draws the route as gizmos.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Melmera/Tools/Way Point Definer")]
public class YWayPointDefiner : MonoBehaviour {
    public enum Type {
        PingPong = 0,
        ClosedWay = 1
    }

    [SerializeField] private Type m_type = Type.PingPong;
    [SerializeField] private Transform[] m_wayPoints = new Transform[0];

    public Type type {
        get { return m_type; }
        set { m_type = value; }
    }

    public Transform[] wayPoints {
        get { return m_wayPoints; }
        set { m_wayPoints = value; }
    }

    /// <summary>
    /// The sequence starts at index and never ends, so callers advance it one step at a time. With
    /// 4 points starting from 0, PingPong yields 0,1,2,3,2,1,0,1… and ClosedWay yields 0,1,2,3,0,1…
    /// </summary>
    public IEnumerator<Transform> GetPathEnumerator (int index = 0) {
        int len = m_wayPoints != null ? m_wayPoints.Length : 0;

        if (m_wayPoints == null || len < 2) {
            yield break;
        }

        int dir = 1;

        while (true) {
            yield return m_wayPoints[index];

            switch (m_type) {
            case Type.PingPong:
                // Direction flips only at the ends, so a start in the middle of the list moves
                // upward first.
                if (index <= 0) {
                    dir = 1;
                } else if (index >= len - 1) {
                    dir = -1;
                }
                index += dir;
                break;

            case Type.ClosedWay:
                if (index >= len - 1) {
                    index = 0;
                } else {
                    index += dir;
                }
                break;
            }
        }
    }

    void OnDrawGizmos () {
        int nbPoint = m_wayPoints != null ? m_wayPoints.Length : 0;

        if (m_wayPoints == null || nbPoint < 2) {
            return;
        }

        switch (m_type) {
        case Type.PingPong:
            for (int i = 0; i < nbPoint; i++) {
                // Yellow marks the two turning points of a PingPong route.
                if (i == 0 || i == nbPoint - 1) {
                    Gizmos.color = Color.yellow;
                } else {
                    Gizmos.color = Color.blue;
                }

                Gizmos.DrawSphere(m_wayPoints[i].position, 1.0f);

                if (i > 0) {
                    Gizmos.color = Color.green;
                    Gizmos.DrawLine(m_wayPoints[i-1].position, m_wayPoints[i].position);
                }
            }
            break;

        case Type.ClosedWay:
            for (int i = 0; i < nbPoint; i++) {
                Gizmos.color = Color.blue;

                Gizmos.DrawSphere(m_wayPoints[i].position, 1.0f);

                if (i > 0) {
                    Gizmos.color = Color.green;
                    Gizmos.DrawLine(m_wayPoints[i-1].position, m_wayPoints[i].position);

                    if (i == nbPoint - 1) {
                        // This draws the closing segment from the last point back to the first.
                        Gizmos.DrawLine(m_wayPoints[i].position, m_wayPoints[0].position);
                    }
                }
            }
            break;
        }
    }
}
