using System;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Plays the engine's part through the stand-in's Host: registers three scenes, loads "Level"
/// from "Menu" through the loader scene with a fade, then lets a waypoint follower walk its path.
/// </summary>
public class Program
{
    /// <summary>
    /// One frame at 60 frames a second; the walk below runs 180 of them, 3 s in all.
    /// </summary>
    const float FRAME = 1f / 60f;

    public static void Main()
    {
        Host.AddScene("Menu", () => new GameObject("Menu"));
        Host.AddScene("SceneLoader", () =>
        {
            GameObject fade = new GameObject("Fade");
            // Kept inactive so the fade's Awake and OnEnable run only at SetActive(true), after
            // m_duration is set; AddComponent on an active object wakes a behaviour at once.
            fade.SetActive(false);
            fade.AddComponent<CanvasGroup>();
            Host.SetField(fade.AddComponent<SceneLoaderTransitionFade>(), "m_duration", 0.5f);
            fade.SetActive(true);
            new GameObject("Loader").AddComponent<SceneLoader>();
        });
        Host.AddScene("Level", () =>
        {
            YWayPointDefiner definer = new GameObject("Path").AddComponent<YWayPointDefiner>();
            definer.type = YWayPointDefiner.Type.ClosedWay;
            definer.wayPoints = new Transform[] { WayPoint(0, 0), WayPoint(6, 0), WayPoint(6, 6) };

            GameObject follower = new GameObject("Follower");
            // Inactive for the same reason: the follower wakes only once its path, type and speed
            // are in place.
            follower.SetActive(false);
            YWayPointFollow follow = follower.AddComponent<YWayPointFollow>();
            Host.SetField(follow, "m_wayPointDefiner", definer);
            Host.SetField(follow, "m_type", YWayPointFollow.FollowType.MoveTowards);
            Host.SetField(follow, "m_speed", 2f);
            follower.SetActive(true);
        });

        Host.OpenScene("Menu");
        SceneLoader.LoadScene("Level", typeof(SceneLoaderTransitionFade));

        // Runs until SceneLoader.loading turns false and prints every 10th frame. The loader and
        // the fade may not exist on a given frame, so both are checked first.
        for (int frame = 0; SceneLoader.loading; frame++)
        {
            Host.Frame(FRAME);
            CanvasGroup fade = GameObject.FindObjectOfType<CanvasGroup>();
            if (frame % 10 == 0 && SceneLoader.hasInstance && fade != null)
                Console.WriteLine("frame {0,3}: progress {1:F2}, fade alpha {2:F2}", frame, SceneLoader.instance.progress, fade.alpha);
        }
        Console.WriteLine("active scene: " + SceneManager.GetActiveScene().name);

        Transform walker = GameObject.FindObjectOfType<YWayPointFollow>().transform;
        Console.WriteLine("0.0 s: follower at {0}", walker.position);
        // At speed 2 the follower can cover 6 units in 3 s, the length of the first leg. One line
        // is printed every 0.5 s.
        for (int frame = 1; frame <= 180; frame++)
        {
            Host.Frame(FRAME);
            if (frame % 30 == 0) Console.WriteLine("{0:F1} s: follower at {1}", frame * FRAME, walker.position);
        }
    }

    static Transform WayPoint(float x, float z)
    {
        Transform point = new GameObject("WayPoint").transform;
        point.position = new Vector3(x, 0f, z);
        return point;
    }
}
