/*
 * Exercises the camera helpers by setting the screen size, building cameras and objects with the
 * components under test, running frames through Host and checking the resulting viewport rects,
 * orthographic sizes, scales, positions and gizmo lines. Every expected number below is worked out
 * from the screen size, the camera's orthographic size or the target's position set just before
 * it. The last test checks the warnings and self-disabling when a camera or target is missing.
 */
using Melmera;
using UnityEngine;
using Xunit;

public class CameraTests : HostTest
{
    static Camera NewCamera(string name, bool orthographic = false)
    {
        Camera camera = new GameObject(name).AddComponent<Camera>();
        camera.orthographic = orthographic;
        return camera;
    }

    /// <summary>
    /// Gives a new camera a LetterBox with the given orientation and aspect on a screen of the
    /// given size, runs one frame and returns the viewport rect it ends up with.
    /// </summary>
    static Rect LetterBoxed(Orientation orientation, AspectRatio aspect, int width, int height)
    {
        Screen.width = width;
        Screen.height = height;
        Camera camera = NewCamera("camera");
        Add<LetterBox>(camera.gameObject, ("m_orientation", orientation), ("m_aspectRation", aspect));
        Host.Frame(FRAME);
        return camera.rect;
    }

    [Fact]
    public void LetterBoxFitsTheViewportToTheAspectRatio()
    {
        // On 800 by 600 (aspect 4/3), 16:9 keeps (4/3)/(16/9) = 0.75 of the height, centred at y =
        // (1 - 0.75) / 2 = 0.125; 16:10 keeps 0.8333, so y = 1/12, and 3:2 keeps (4/3)/1.5 = 8/9.
        Assert.Equal(new Rect(0, 0.125f, 1, 0.75f), LetterBoxed(Orientation.Landscape, AspectRatio.Aspect16by9, 800, 600));
        Assert.Equal(1f / 12f, LetterBoxed(Orientation.Landscape, AspectRatio.Aspect16by10, 800, 600).y, 4);
        Assert.Equal(8f / 9f, LetterBoxed(Orientation.Landscape, AspectRatio.Aspect3by2, 800, 600).height, 4);
        // Portrait on 450 by 800 has aspect 0.5625; against 10/16 that keeps 0.9 of the height,
        // and against 2/3 it keeps 0.84375.
        Assert.Equal(0.9f, LetterBoxed(Orientation.Portrait, AspectRatio.Aspect16by10, 450, 800).height, 4);
        Assert.Equal(0.84375f, LetterBoxed(Orientation.Portrait, AspectRatio.Aspect3by2, 450, 800).height, 4);
        // At 1200 by 600 the screen (aspect 2) is wider than 3:2, so the width is cut instead: 1.5
        // / 2 = 0.75, centred at x = 0.125.
        Assert.Equal(new Rect(0.125f, 0, 0.75f, 1), LetterBoxed(Orientation.Landscape, AspectRatio.Aspect3by2, 1200, 600));

        // The LetterBox here sits on an object with no Camera, yet the camera named main is
        // expected to get the 16:9 height of 0.75.
        Host.Reset();
        Screen.width = 800;
        Screen.height = 600;
        Camera main = NewCamera("main");
        Add<LetterBox>(new GameObject("box"), ("m_orientation", Orientation.Landscape), ("m_aspectRation", AspectRatio.Aspect16by9));
        Host.Frame(FRAME);
        Assert.Equal(0.75f, main.rect.height, 4);
    }

    [Fact]
    public void PixelPerfectCameraScalesToTheScreenByHeightOrWidth()
    {
        Screen.width = 960;
        Screen.height = 720;
        Camera camera = NewCamera("camera", true);
        PixelPerfectCamera2D pixels = Add<PixelPerfectCamera2D>(camera.gameObject, ("m_pixelsToUnits", 16f));

        // The component is expected to make itself the static main as it is added.
        Assert.Same(pixels, PixelPerfectCamera2D.main);
        Assert.Equal(4.5f, pixels.scale);
        // Based on height, half the 720-pixel screen over pixelsToUnits gives the orthographic
        // size.
        Assert.Equal(360f / pixels.pixelsToUnits, camera.orthographicSize, 4);

        pixels.basedOn = PixelPerfectCamera2D.BasedOn.width;
        pixels.Resize();
        Assert.Equal(4f, pixels.scale);
        // Based on width, half the 960-pixel width over 16 * 4 = 64 gives 7.5 units, and dividing
        // by the 4/3 aspect turns it into the vertical size 5.625.
        Assert.Equal(480f / 64f / (960f / 720f), camera.orthographicSize, 4);
    }

    [Fact]
    public void TiledBackgroundTakesTheTileCountsForTheScreen()
    {
        Screen.width = 960;
        Screen.height = 640;
        Add<PixelPerfectCamera2D>(NewCamera("camera", true).gameObject);
        GameObject background = new GameObject("background");
        Renderer renderer = background.AddComponent<Renderer>();
        Add<TiledBg2D>(background, ("m_scaleHor", true), ("m_scaleVer", true));
        Host.Frame(FRAME);

        // The scale and the texture tiling agree: 256 / 8 = 160 / 5 = 32 units per tile on both
        // axes.
        Assert.Equal(new Vector3(256, 160, 1), background.transform.localScale);
        Assert.Equal((8f, 5f), (renderer.sharedMaterial.mainTextureScale.x, renderer.sharedMaterial.mainTextureScale.y));
    }

    [Fact]
    public void SmoothFollowClosesInBehindAndAboveTheTargetAndLooksAtIt()
    {
        Transform target = new GameObject("target").transform;
        target.position = new Vector3(0, 0, 10);
        target.eulerAngles = new Vector3(0, 90, 0);
        Transform camera = new GameObject("camera").transform;
        Add<SmoothFollow>(camera.gameObject, ("m_target", target));
        // The target faces +x after the 90 degree yaw, so 4 units behind it is x = -4, and 8 above
        // is y = 8.
        Vector3 wanted = new Vector3(-4, 8, 10);

        Frames(10);
        float gap = Vector3.Magnitude(camera.position - wanted);
        // The camera starts at the origin, |wanted| away, so this range means it has moved part of
        // the way but not arrived.
        Assert.InRange(gap, 0.5f, Vector3.Magnitude(wanted) - 0.5f);
        Frames(600);
        Assert.InRange(Vector3.Magnitude(camera.position - wanted), 0f, 0.01f);
        Vector3 toTarget = (target.position - camera.position) / Vector3.Magnitude(target.position - camera.position);
        Assert.InRange(Vector3.Magnitude(camera.forward - toTarget), 0f, 0.001f);
    }

    [Fact]
    public void SmoothFollow2DMovesPastTheMarginSnapsOrStaysInsideItsLimit()
    {
        Transform target = new GameObject("target").transform;
        target.position = new Vector3(5, 0.5f, 0);
        GameObject go = new GameObject("camera");
        go.transform.position = new Vector3(0, 0, -10);
        SmoothFollow2D follow = Add<SmoothFollow2D>(go, ("m_target", target));

        Host.Frame(FRAME);
        // One frame moves 4/60 of the 5-unit x gap, while y stays put because the target's 0.5
        // offset is within the margin.
        Assert.Equal(new Vector3(5f * 4f / 60f, 0, -10), go.transform.position);
        follow.isFollowing = false;
        Host.Frame(FRAME);
        Assert.Equal(5f * 4f / 60f, go.transform.position.x, 5);
        follow.isFollowing = true;
        // With smoothing off the camera is expected to jump straight onto the target.
        Host.SetField(follow, "m_smooth", false);
        Host.Frame(FRAME);
        Assert.Equal(new Vector3(5, 0.5f, -10), go.transform.position);

        Screen.width = 800;
        Screen.height = 600;
        Camera camera = NewCamera("limited", true);
        camera.orthographicSize = 2f;
        BoxCollider2D limit = new GameObject("limit").AddComponent<BoxCollider2D>();
        limit.size = new Vector2(10, 6);
        target.position = new Vector3(5, 4, 0);
        Add<SmoothFollow2D>(camera.gameObject, ("m_target", target), ("m_smooth", false), ("m_camera", camera), ("m_cameraLimit", limit));
        Host.Frame(FRAME);
        // Orthographic size 2 on 800 by 600 gives half extents of 8/3 by 2; the 10 by 6 limit has
        // half extents 5 by 3, so x clamps to 5 - 8/3 and y to 3 - 2 = 1.
        Assert.Equal(new Vector3(5f - 8f / 3f, 1, 0), camera.transform.position);

        BoxCollider2D wider = new GameObject("wider").AddComponent<BoxCollider2D>();
        wider.size = new Vector2(20, 10);
        camera.GetComponent<SmoothFollow2D>().SetCameraLimit(wider);
        Host.Frame(FRAME);
        // The 20 by 10 limit allows x up to 10 - 8/3 and y up to 5 - 2 = 3, so x reaches the
        // target's 5 but y stops at 3.
        Assert.Equal(new Vector3(5, 3, 0), camera.transform.position);
    }

    [Fact]
    public void BorderGizmoDrawsTheViewRectangleInTheCamerasTransform()
    {
        Screen.width = 800;
        Screen.height = 500;
        Camera camera = NewCamera("camera", true);
        camera.transform.position = new Vector3(1, 2, 0);
        camera.gameObject.AddComponent<CameraDrawBorder2D>();

        // The lines from the second call are the ones checked.
        Host.DrawGizmos();
        var drawn = Host.DrawGizmos();
        // With the expected half height of 5 and the 800/500 aspect, the half width is 8, so x
        // spans 1 ± 8 and y spans 2 ± 5 around the camera.
        Vector3 topLeft = new Vector3(9, 7, 0), bottomLeft = new Vector3(9, -3, 0), bottomRight = new Vector3(-7, -3, 0), topRight = new Vector3(-7, 7, 0);
        Assert.Equal(new[] { (topLeft, bottomLeft), (bottomLeft, bottomRight), (bottomRight, topRight), (topRight, topLeft) },
            drawn.ConvertAll(d => (d.from, d.to)));
        Assert.All(drawn, d => Assert.Equal(new Color(0.8f, 0.5f, 0.2f), d.color));
    }

    [Fact]
    public void WithoutACameraOrTargetTheHelpersWarnAndStandDown()
    {
        DebugU.logLevel = DebugU.LogLevel.ALL;
        LetterBox box = new GameObject("box").AddComponent<LetterBox>();
        GameObject background = new GameObject("background");
        background.AddComponent<Renderer>();
        background.AddComponent<TiledBg2D>();
        SmoothFollow follow = new GameObject("follow").AddComponent<SmoothFollow>();
        Host.Frame(FRAME);

        // Without a camera the LetterBox is expected to destroy itself rather than throw.
        Assert.True(box == null);
        Assert.Contains("No camare has been found.", console);
        Assert.Equal(Vector3.one, background.transform.localScale);
        Assert.Contains("[TiledBg2D] No PixelPerfectCamera2D instantiated;", console);
        Assert.False(follow.enabled);
        Assert.Contains("There is no target to SmoothFollow", console);
        Assert.DoesNotContain("Error", console);

        // Assigning a target is expected to re-enable the SmoothFollow that switched itself off.
        follow.target = new GameObject("target").transform;
        Assert.True(follow.enabled);
    }
}
