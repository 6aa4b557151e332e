/*
 * Tests parts below the game flow directly: how path nodes link around the level's wall, what the
 * path finder gives for a reachable target, an enclosed target and an enclosed start, and where
 * GUI lines and outlines are drawn. Each test starts with Engine.Reset, since engine, GUI and
 * physics state are static and shared between tests.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PathAndLineTests
{
    /// <summary>
    /// Finds the node standing exactly at (x, 1, z); null when none is there.
    /// </summary>
    static AiPathNode Node(float x, float z)
    {
        foreach (AiPathNode n in (AiPathNode[]) Object.FindObjectsOfType(typeof(AiPathNode)))
            if (n.transform.position == new Vector3(x, 1, z)) return n;
        return null;
    }

    /// <summary>
    /// Runs up to 10 frames while the search is still Searching, then collects waypoints: the first
    /// equals the finder's own position and is kept, and the finder giving its position again marks
    /// the end.
    /// </summary>
    static List<Vector3> Search(AiPathFinder finder, Vector3 dest)
    {
        finder.FindPathTo(dest);
        for (int i = 0; i < 10 && finder.GetState() == AiSearchState.Searching; i++)
            Engine.Frame();
        Assert.Equal(AiSearchState.Success, finder.GetState());
        List<Vector3> path = new List<Vector3>();
        for (Vector3 p = finder.GetNextWaypoint(); p != finder.transform.position || path.Count == 0; p = finder.GetNextWaypoint())
            path.Add(p);
        return path;
    }

    // The level's wall spans x -3 to 3 at z 0; its nodes stand at x ±5, z ±3; the enemy at (0, 6).
    [Fact]
    public void NodesLinkPastTheWallAndTheSearchGoesAroundIt()
    {
        Engine.Reset();
        Scenes.Register();
        Engine.Load(1);
        Engine.Frame();
        // Links avoid the wall: (-5, 3) reaches (-5, -3) and (5, 3), but not (5, -3), whose
        // straight line would cross the wall at the origin.
        Assert.Equal(new[] { Node(-5, -3), Node(5, 3) }, Node(-5, 3).GetConnections().ToArray());
        Assert.Equal(new[] { Node(-5, 3), Node(5, -3) }, Node(-5, -3).GetConnections().ToArray());

        GameObject e = Engine.objects.First(g => g.name == "Enemy");
        // Activated by hand so its path finder can run without a Begin click.
        e.active = true;
        AiPathFinder finder = (AiPathFinder) e.GetComponent(typeof(AiPathFinder));
        List<Vector3> path = Search(finder, new Vector3(0, 1, -8));
        // From (0, 6) the path goes round the wall's left end at (-5, 3) and then straight to (0,
        // -8).
        Assert.Equal(new[] { new Vector3(0, 1, 6), new Vector3(-5, 1, 3), new Vector3(0, 1, -8) }, path.ToArray());

        // Walled in on all sides: the path ends at the node nearest the target.
        foreach (Vector3 c in new[] { new Vector3(8, 1, -9), new Vector3(12, 1, -9), new Vector3(10, 1, -7), new Vector3(10, 1, -11) })
        {
            GameObject box = new GameObject("Box");
            box.transform.position = c;
            ((BoxCollider) box.AddComponent(typeof(BoxCollider))).size = c.x == 10 ? new Vector3(5, 2, 1) : new Vector3(1, 2, 5);
        }
        path = Search(finder, new Vector3(10, 1, -9));
        // An unreachable target is not added; the path stops at (5, -3).
        Assert.Equal(new[] { new Vector3(0, 1, 6), new Vector3(5, 1, 3), new Vector3(5, 1, -3) }, path.ToArray());

        // From inside the walls no step can be taken at all.
        e.transform.position = new Vector3(10, 1, -9);
        finder.FindPathTo(new Vector3(0, 1, -8));
        // Two frames are enough for the search to report Failure.
        Engine.Frame();
        Engine.Frame();
        Assert.Equal(AiSearchState.Failure, finder.GetState());
    }

    /// <summary>
    /// Maps a point given relative to a drawn record's rect through that record's matrix; for a
    /// line, (0, 0.5) and (1, 0.5) are the middles of the unit texture's start and end edges.
    /// </summary>
    static Vector3 Map(GUI.Record r, float x, float y) { return r.matrix.MultiplyPoint(new Vector3(r.rect.x + x, r.rect.y + y, 0)); }

    static void AssertNear(Vector2 expected, Vector3 actual)
    {
        // Tolerance is 0.001; the expected 2D point is compared with z taken as 0.
        Assert.True(Vector3.Distance(expected, actual) < 1e-3f, "expected " + (Vector3) expected + ", got " + actual);
    }

    [Fact]
    public void LinesStretchAUnitTextureFromTheFirstPointToTheSecond()
    {
        Engine.Reset();
        GUI.matrix = Matrix4x4.identity;
        GUI.color = Color.white;
        GUIExtras.DrawLine(new Vector2(10, 20), new Vector2(40, 60), new Color(1, 0, 0, 0.5f), 3);
        GUI.Record line = GUI.drawn[0];
        // From (10, 20) to (40, 60) the unit width must map onto the whole (30, 40) offset, and
        // the unit height onto the thickness of 3.
        AssertNear(new Vector2(30, 40), Map(line, 1, 0.5f) - Map(line, 0, 0.5f));
        Assert.Equal(3, Vector3.Distance(Map(line, 0, 0), Map(line, 0, 1)), 3);
        Assert.Equal(0.5f, line.color.a);
        // DrawLine must leave GUI.color and GUI.matrix as they were before the call.
        Assert.Equal(Color.white, GUI.color);
        Assert.Equal(new Vector3(7, 8, 0), GUI.matrix.MultiplyPoint(new Vector3(7, 8, 0)));

        // The outline goes around the corners in order, up and left as well as down and right.
        GUI.drawn.Clear();
        GUIExtras.DrawRectOutline(new Rect(100, 50, 200, 80));
        Vector2[] corners = { new Vector2(100, 50), new Vector2(300, 50), new Vector2(300, 130), new Vector2(100, 130), new Vector2(100, 50) };
        // Drawn segment i must run from corner i to corner i + 1, closing back at (100, 50).
        for (int i = 0; i < 4; i++)
        {
            AssertNear(corners[i], Map(GUI.drawn[i], 0, 0));
            AssertNear(corners[i + 1], Map(GUI.drawn[i], 1, 0));
        }
    }
}
