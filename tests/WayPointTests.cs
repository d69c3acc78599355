/*
 * Tests for path enumeration, path following and gizmo drawing of waypoint paths. Definer builds a
 * path from given positions and Follower attaches a follower with speed 4 and goal distance 0.3.
 * Visits and Take turn motion or an enumerator into lists of waypoint indices that can be compared
 * with expected sequences. Frames are assumed to be 1/60 s long.
 */
using System.Collections.Generic;
using Melmera;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class WayPointTests : HostTest
{
    static YWayPointDefiner Definer(YWayPointDefiner.Type type, params Vector3[] points)
    {
        YWayPointDefiner definer = new GameObject("path").AddComponent<YWayPointDefiner>();
        definer.type = type;
        // Each point gets its own GameObject, because the path holds Transforms rather than
        // positions.
        definer.wayPoints = new Transform[points.Length];
        for (int i = 0; i < points.Length; i++)
        {
            definer.wayPoints[i] = new GameObject("point" + i).transform;
            definer.wayPoints[i].position = points[i];
        }
        return definer;
    }

    static YWayPointFollow Follower(YWayPointDefiner definer, YWayPointFollow.FollowType type, GameObject go = null, bool fixedUpdate = false)
    {
        // Settings are written into the private fields through Add's name-value pairs, not through
        // public setters.
        return Add<YWayPointFollow>(go ?? new GameObject("follower"), ("m_wayPointDefiner", definer), ("m_type", type),
            ("m_speed", 4f), ("m_minGoalDistance", 0.3f), ("m_fixedUpdate", fixedUpdate));
    }

    /// <summary>The first five waypoints come within reach of, in order, within ten seconds.</summary>
    static List<int> Visits(YWayPointDefiner definer, Transform walker)
    {
        List<int> visits = new List<int>();
        // 600 frames at 1/60 s is ten seconds. The loop stops early once five visits are recorded.
        for (int f = 0; f < 600 && visits.Count < 5; f++)
        {
            for (int i = 0; i < definer.wayPoints.Length; i++)
                if (Vector3.Magnitude(walker.position - definer.wayPoints[i].position) < 0.35f && (visits.Count == 0 || visits[visits.Count - 1] != i))
                    visits.Add(i);
            Host.Frame(FRAME);
        }
        return visits;
    }

    static int[] Take(IEnumerator<Transform> path, Transform[] points, int count)
    {
        int[] indices = new int[count];
        // A transform that is not in points becomes -1. If the enumerator ends early, the slots
        // left over keep 0.
        for (int i = 0; i < count && path.MoveNext(); i++) indices[i] = System.Array.IndexOf(points, path.Current);
        return indices;
    }

    [Fact]
    public void PathRunsPingPongOrClosedFromTheStartIndex()
    {
        YWayPointDefiner definer = Definer(YWayPointDefiner.Type.PingPong, new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(2, 0, 0), new Vector3(3, 0, 0));
        Assert.Equal(new[] { 0, 1, 2, 3, 2, 1, 0, 1 }, Take(definer.GetPathEnumerator(), definer.wayPoints, 8));
        // Starting at index 2 still bounces at the end: 2, 3, then back down to 0.
        Assert.Equal(new[] { 2, 3, 2, 1, 0 }, Take(definer.GetPathEnumerator(2), definer.wayPoints, 5));

        definer.type = YWayPointDefiner.Type.ClosedWay;
        Assert.Equal(new[] { 0, 1, 2, 3, 0, 1 }, Take(definer.GetPathEnumerator(), definer.wayPoints, 6));

        definer.wayPoints = new[] { definer.wayPoints[0] };
        // A path with a single point produces no steps at all.
        Assert.False(definer.GetPathEnumerator().MoveNext());
    }

    [Fact]
    public void FollowerVisitsThePathInOrderWithEachWayOfMoving()
    {
        Vector3[] points = { new Vector3(0, 0, 0), new Vector3(3, 0, 0), new Vector3(3, 0, 3) };
        foreach (YWayPointFollow.FollowType type in new[] { YWayPointFollow.FollowType.MoveTowards, YWayPointFollow.FollowType.Lerp,
            YWayPointFollow.FollowType.SimpleRigid, YWayPointFollow.FollowType.SimpleNavMesh })
        {
            // The host is cleared on each pass, so objects from one follow type do not affect the
            // next.
            Host.Reset();
            YWayPointDefiner definer = Definer(YWayPointDefiner.Type.ClosedWay, points);
            GameObject go = new GameObject("walker");
            if (type == YWayPointFollow.FollowType.SimpleRigid) go.AddComponent<Rigidbody>();
            if (type == YWayPointFollow.FollowType.SimpleNavMesh) go.AddComponent<NavMeshAgent>();
            // Only MoveTowards is run in fixed update, so that branch is covered too.
            YWayPointFollow follow = Follower(definer, type, go, type == YWayPointFollow.FollowType.MoveTowards);

            // Adding the follower places it on the first waypoint at once.
            Assert.Equal(points[0], go.transform.position);
            Assert.Equal(new List<int> { 0, 1, 2, 0, 1 }, Visits(definer, go.transform));
        }
    }

    [Fact]
    public void ChangeFollowTypeSwitchesFromFixedStepsToAFractionOfTheGap()
    {
        YWayPointDefiner definer = Definer(YWayPointDefiner.Type.PingPong, new Vector3(0, 0, 0), new Vector3(3, 0, 0));
        YWayPointFollow follow = Follower(definer, YWayPointFollow.FollowType.MoveTowards);
        Transform walker = follow.transform;
        Frames(3);
        // Over three frames the expected value counts two steps of speed × 1/60 s.
        Assert.Equal(2 * 4f / 60f, walker.position.x, 4);

        follow.ChangeFollowType(YWayPointFollow.FollowType.Lerp);
        float before = walker.position.x;
        Host.Frame(FRAME);
        // Lerp closes 4/60 of the remaining gap to x = 3 in each frame.
        Assert.Equal(before + (3f - before) * 4f / 60f, walker.position.x, 4);
    }

    [Fact]
    public void GizmosDrawEachPointAndTheLinesBetweenThem()
    {
        Vector3[] points = { new Vector3(0, 0, 0), new Vector3(3, 0, 0), new Vector3(3, 0, 3) };
        YWayPointDefiner definer = Definer(YWayPointDefiner.Type.PingPong, points);

        var drawn = Host.DrawGizmos();
        // In ping-pong the two end points are yellow and the inner point is blue.
        Assert.Equal(new[] { Color.yellow, Color.blue, Color.yellow }, drawn.FindAll(d => d.shape == "sphere").ConvertAll(d => d.color));
        Assert.Equal(points, drawn.FindAll(d => d.shape == "sphere").ConvertAll(d => d.from));
        Assert.Equal(new[] { (points[0], points[1]), (points[1], points[2]) }, drawn.FindAll(d => d.shape == "line").ConvertAll(d => (d.from, d.to)));
        Assert.All(drawn.FindAll(d => d.shape == "line"), d => Assert.Equal(Color.green, d.color));

        definer.type = YWayPointDefiner.Type.ClosedWay;
        drawn = Host.DrawGizmos();
        Assert.All(drawn.FindAll(d => d.shape == "sphere"), d => Assert.Equal(Color.blue, d.color));
        // A closed path adds the line from the last point back to the first, and all of its points
        // are blue.
        Assert.Equal(new[] { (points[0], points[1]), (points[1], points[2]), (points[2], points[0]) },
            drawn.FindAll(d => d.shape == "line").ConvertAll(d => (d.from, d.to)));
    }

    [Fact]
    public void WithoutAPathNothingMovesAndAMissingComponentWarns()
    {
        GameObject lone = new GameObject("lone");
        lone.transform.position = new Vector3(5, 5, 5);
        Follower(null, YWayPointFollow.FollowType.MoveTowards, lone);
        GameObject single = new GameObject("single");
        single.transform.position = new Vector3(5, 5, 5);
        Follower(Definer(YWayPointDefiner.Type.ClosedWay, new Vector3(0, 0, 0)), YWayPointFollow.FollowType.MoveTowards, single);
        Frames(10);
        // Neither a missing path nor a single-point path moves the follower, and neither logs an
        // error.
        Assert.Equal(new Vector3(5, 5, 5), lone.transform.position);
        Assert.Equal(new Vector3(5, 5, 5), single.transform.position);
        Assert.DoesNotContain("Error", console);

        DebugU.logLevel = DebugU.LogLevel.ALL;
        Follower(Definer(YWayPointDefiner.Type.ClosedWay, new Vector3(0, 0, 0), new Vector3(3, 0, 0)), YWayPointFollow.FollowType.SimpleRigid);
        // No frame has run yet, so the warning comes from adding SimpleRigid to an object without
        // a Rigidbody.
        Assert.Contains("requires a Transform and a Rigidbody", console);
    }
}
