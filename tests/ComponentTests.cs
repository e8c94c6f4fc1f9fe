/*
 * Builds single components on fresh GameObjects, sets their fields directly the way a prefab
 * would, advances frames or physics steps, and checks the resulting transforms, meshes, materials,
 * registries and logs against numbers worked out by hand. Helpers create named objects (Go),
 * Standard-shader materials (Mat), set private serialized fields by reflection (Set), and compare
 * vectors and rotations within a tolerance (Near). Expected values count physics steps of 0.02 s
 * and frames of 1/60 s. Only the last test boots to the menu, because it needs the player's data.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Characters;
using Lanretor.Events;
using Lanretor.Recycler;
using Lanretor.UI;
using Lanretor.Util;
using UniversalEvents;
using UnityEngine;
using UnityEngine.UI;
using Scenes;
using Xunit;

/// <summary>
/// Components built with a prefab's field values, run through frames (a 0.02 s physics step in 5 of 6).
/// </summary>
public class ComponentTests : GameTest
{
    /// <summary>
    /// Parenting with worldPositionStays false comes before the position is set, so position is
    /// always applied in world space, even under a parent.
    /// </summary>
    static GameObject Go(string name, Vector3 position = default, Transform parent = null)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.position = position;
        return go;
    }

    static Material Mat() => new Material(Shader.Find("Standard"));

    /// <summary>Sets a private serialized field, as the inspector would.</summary>
    static void Set(object target, string field, object value)
    {
        // GetField looks only at the runtime type's own non-public instance fields. An integer
        // given for an enum field, such as clampX = 1, is converted with Enum.ToObject first,
        // because SetValue would reject a boxed int.
        var f = target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance);
        f.SetValue(target, f.FieldType.IsEnum ? Enum.ToObject(f.FieldType, value) : value);
    }

    /// <summary>
    /// Passes when the two rotations differ by less than 0.01 degrees.
    /// </summary>
    static void Near(Quaternion expected, Quaternion actual) => Assert.True(Quaternion.Angle(expected, actual) < 0.01f);

    /// <summary>
    /// Passes within 0.001 units; on failure the message shows both vectors.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 1e-3f, expected + " != " + actual);

    [Fact]
    public void J46_TestMover_PushesOnlyWhenGrounded_AndKeepsHeadingInsideTheCone()
    {
        // With the fixed step equal to the frame time, every frame is one physics step, so 5
        // frames are 5 pushes.
        Time.fixedDeltaTime = Player.FrameTime;
        GameObject boat = Go("Boat");
        Rigidbody body = boat.AddComponent<Rigidbody>();
        body.useGravity = false;
        boat.AddComponent<BoxCollider>();
        var look = boat.AddComponent<MeshRenderer>();
        look.sharedMaterial = Mat();
        var mover = boat.AddComponent<TestMover>();
        mover.body = body;
        mover.forwardForce = 100;
        mover.groundedRenderer = look;

        Driver.Key(KeyCode.W);
        Driver.Key(KeyCode.Space);
        Player.Frames(2);
        // No push happens before the boat is grounded, even with W and Space held.
        Assert.Equal(Vector3.zero, body.velocity);
        Near(Vector3.forward, mover.boatDirection);

        // The trigger box at the origin overlaps the boat's collider, so one step marks the boat
        // grounded and turns its renderer blue.
        Go("Ground").AddComponent<BoxCollider>().isTrigger = true;
        Player.Step();
        Assert.True(mover.isGrounded);
        Assert.Equal(Color.blue, look.material.color);
        Player.Frames(5);
        // Each step adds forward × 100 × dt as an acceleration over dt.
        Assert.Equal(5 * 100f / 3600f, body.velocity.z, 4);

        Driver.Key(KeyCode.RightArrow);
        // The right arrow turns the heading by 6°. TurnBy clamps to a ±75° cone: 6 + 80 = 86
        // becomes 75, and 75 − 160 = −85 becomes −75.
        Assert.Equal(6f, Vector3.SignedAngle(Vector3.forward, mover.boatDirection, Vector3.up), 2);
        mover.TurnBy(80);
        Assert.Equal(75f, Vector3.SignedAngle(Vector3.forward, mover.boatDirection, Vector3.up), 2);
        mover.TurnBy(-160);
        Assert.Equal(-75f, Vector3.SignedAngle(Vector3.forward, mover.boatDirection, Vector3.up), 2);

        Driver.Key(KeyCode.Space);
        // A jump while grounded sets the vertical velocity to 300 directly instead of adding force
        // over time.
        Assert.Equal(300f, body.velocity.y, 3);
    }

    [Fact]
    public void J46_TestPingpongAndRotator_WrapForwardAndTurnAboutWorldAxes()
    {
        // Starts 0.05 short of the end of its range, so four frames of 6 × 1/60 = 0.1 each wrap it
        // past 1.
        GameObject ping = Go("Ping", new Vector3(0, 0, 0.95f));
        var pingpong = ping.AddComponent<TestPingpong>();
        pingpong.speed = 6;
        pingpong.zRange = 1;
        pingpong.update = true;
        GameObject rot = Go("Rot");
        // The object starts rolled 90° about z, so the check below can tell a turn about world y
        // from a turn about the local axis.
        rot.transform.rotation = Quaternion.Euler(0, 0, 90);
        var rotator = rot.AddComponent<TestRotator>();
        rotator.rigidBody = rot.AddComponent<Rigidbody>();
        rotator.rigidBody.isKinematic = true;
        rotator.applyRot = true;
        rotator.rot = new Vector3(0, 90, 0);

        Player.Frames(4);
        // z: 0.95 + 4 × 0.1 wrapped into [0, 1); x sways with the fixed time (3 steps = 0.06 s).
        Near(new Vector3(2 * Mathf.Sin(0.06f), 0, 0.35f), ping.transform.position);
        Player.Frames(2);
        // 5 steps of 90°/s × 0.02 s = 9° about world y, applied on top of the roll.
        Near(Quaternion.Euler(0, 9, 0) * Quaternion.Euler(0, 0, 90), rot.transform.rotation);
    }

    [Fact]
    public void J46_TestFloor_MarkerFollowsThePathUntilHitThenThePlayer()
    {
        GameObject player = Go("Player", new Vector3(10, 3, 10));
        var path = Go("Path").AddComponent<ChaserPath>();
        path.points = new List<Transform> { Go("P0").transform, Go("P1", new Vector3(0, 0, 20)).transform };
        GameObject floorObject = Go("Floor", new Vector3(0, 100, 0));
        floorObject.AddComponent<Rigidbody>().useGravity = false;
        floorObject.AddComponent<BoxCollider>();
        var floor = floorObject.AddComponent<TestFloor>();
        floor.playerObject = player;
        floor.path = path;
        floor.pathMarker = Go("PathMarker").transform;
        floor.playerMarker = Go("PlayerMarker").transform;
        floor.moveMarker = Go("MoveMarker", new Vector3(5, 0, 0)).transform;
        floor.test = Go("Chaser", new Vector3(50, 0, 0)).AddComponent<TestChaser>();
        floor.chaseProgress = 0.5f;
        floor.backDistanceRange = new Vector2(2, 6);

        // A single step is enough for all three markers and for the chaser's target to be set.
        Player.Step();
        // 4 behind the player on the ground, nearest path point (0, 0, 6); the marker moves 10/60 toward it.
        Near(new Vector3(10, 0, 6), floor.playerMarker.position);
        Near(new Vector3(0, 0, 6), floor.pathMarker.position);
        Near(new Vector3(5 - 10f / 60, 0, 6), floor.moveMarker.position);
        Assert.Same(floor.moveMarker, floor.test.target);

        // A rock collider overlapping the floor at y = 100 sets isHit. After that, the move marker
        // heads away from its first-step x.
        Go("Rock", new Vector3(0, 100, 0)).AddComponent<BoxCollider>();
        Player.Frames(2);
        Assert.True(floor.isHit);
        Assert.True(floor.moveMarker.position.x > 5 - 10f / 60);
    }

    [Fact]
    public void PositionCopiers_CopyTheChosenAxesOrWhileStarted_AndStopWithoutATarget()
    {
        GameObject source = Go("Source", new Vector3(1, 2, 3));
        GameObject target = Go("Target");
        var copier = source.AddComponent<PositionCopier>();
        copier.target = target.transform;
        // An empty tag means no lookup by tag, so this copier uses the target it was given.
        copier.tag = "";
        Go("Tagged").tag = "Player";
        var byTag = Go("ByTag", new Vector3(4, 5, 6)).AddComponent<PositionCopier>();
        byTag.tag = "Player";
        // A PositionCopier with neither a tag nor a target deactivates itself, while the
        // fixed-step copier below stays active in the same case.
        var lonely = Go("Lonely").AddComponent<PositionCopier>();
        lonely.tag = "";
        var fixedCopier = Go("Fixed", new Vector3(7, 7, 7)).AddComponent<PositionCopierFixed>();
        fixedCopier.target = Go("FixedTarget").transform;
        var lonelyFixed = Go("LonelyFixed").AddComponent<PositionCopierFixed>();
        lonelyFixed.tag = "";
        var untagged = Go("Untagged").AddComponent<PositionCopier>();
        // No object carries "Respawn", so all three copiers search by that tag and find nothing.
        untagged.tag = Go("UntaggedFixed").AddComponent<PositionCopierFixed>().tag = Go("UntaggedTo").AddComponent<PositionCopierToCoroutine>().copyTag = "Respawn";
        // Copies only x and z from the source at (1, 2, 3), so y keeps its own 9; the fixed
        // variant copies only y onto a zero position.
        var xz = Go("XZ", new Vector3(9, 9, 9)).AddComponent<PositionCopierXYZ>();
        xz.x = xz.z = true;
        xz.targetTransform = source.transform;
        var fixedY = Go("FixedY").AddComponent<PositionCopierFixedXYZ>();
        fixedY.y = true;
        fixedY.targetTransform = source.transform;

        Player.Frames(2);
        Near(new Vector3(1, 2, 3), target.transform.position);
        Near(new Vector3(4, 5, 6), GameObject.FindGameObjectWithTag("Player").transform.position);
        Assert.False(lonely.gameObject.activeSelf);
        Near(new Vector3(7, 7, 7), fixedCopier.target.position);
        Assert.True(lonelyFixed.gameObject.activeSelf);
        // No object carries the tag: the copiers find no target, without an exception.
        Assert.False(untagged.gameObject.activeSelf);
        Assert.Empty(Errors);
        Near(new Vector3(1, 9, 3), xz.transform.position);
        Near(new Vector3(0, 2, 0), fixedY.transform.position);

        var copyTo = Go("CopyTo", new Vector3(8, 0, 0)).AddComponent<PositionCopierToCoroutine>();
        copyTo.target = Go("CopyTarget").transform;
        // StartCopy copies immediately, before any frame runs, and then again each step.
        copyTo.StartCopy();
        Near(new Vector3(8, 0, 0), copyTo.target.position);
        copyTo.transform.position = new Vector3(9, 0, 0);
        Player.Step();
        Near(new Vector3(9, 0, 0), copyTo.target.position);
        copyTo.StopCopy();
        copyTo.transform.position = Vector3.zero;
        // After StopCopy the target keeps its last copied position. The XZ copier keeps its last
        // values without error once its source is destroyed.
        UnityEngine.Object.Destroy(source);
        Player.Step();
        Near(new Vector3(9, 0, 0), copyTo.target.position);
        Near(new Vector3(1, 9, 3), xz.transform.position);
    }

    [Fact]
    public void TransformSetter_SnapsToASide_OrEasesThereEachFrame()
    {
        GameObject face = Go("Face", new Vector3(2, 0, 0));
        var setter = face.AddComponent<TransformSetter>();
        setter.leftDirection = new TransformSetter.FaceDirection { position = new Vector3(-1, 1, 0), rotation = new Vector3(0, 180, 0), scale = Vector3.one * 0.5f };
        setter.rightDirection = new TransformSetter.FaceDirection { position = new Vector3(0, 0, 2), rotation = new Vector3(0, 90, 0), scale = Vector3.one * 2 };
        setter.isLeft = true;
        // SetTransform snaps straight to the chosen side's position, scale and rotation.
        setter.SetTransform();
        Near(new Vector3(-1, 1, 0), face.transform.position);
        Near(Vector3.one * 0.5f, face.transform.localScale);
        Near(Quaternion.Euler(0, 180, 0), face.transform.rotation);

        face.transform.position = new Vector3(2, 0, 0);
        setter.isLeft = false;
        setter.SetTransformAnimated(0.5f);
        // Half the remaining arc around the origin at once, then each frame: 45°, 22.5°, ... 2.8° left.
        Near(new Vector3(Mathf.Sqrt(2), 0, Mathf.Sqrt(2)), face.transform.position);
        Player.Frames(4);
        // The 45° left after the first move halves each frame to 22.5°, 11.25°, 5.625° and
        // 2.8125°. On the radius-2 arc, 2.8125° is a chord of 2·2·sin(1.406°) ≈ 0.098.
        Assert.InRange(Vector3.Distance(face.transform.position, new Vector3(0, 0, 2)), 0.09f, 0.1f);
        Player.Step();
        // The next frame ends exactly on the side's position, scale and rotation.
        Near(new Vector3(0, 0, 2), face.transform.position);
        Near(Vector3.one * 2, face.transform.localScale);
        Near(Quaternion.Euler(0, 90, 0), face.transform.rotation);
    }

    [Fact]
    public void MoveWithDurationAndTimeScaler_MoveOverTimeInPhysicsSteps()
    {
        var move = Go("Log", new Vector3(5, 0, 0)).AddComponent<MoveWithDuration>();
        move.delay = 0.03f;
        move.endRange = new Vector3(0, 0, 10);
        move.duration = 1;

        // 5 physics steps: 2 wait out the delay, 3 move 0.02 s each.
        Player.Frames(6);
        // Two steps pass the 0.03 s delay, three steps move 0.02 s each: 0.06 of a one-second move
        // along endRange (0, 0, 10) gives z = 0.6.
        Near(new Vector3(5, 0, 0.6f), move.transform.position);
        Player.Wait(1.5f);
        // After the duration, the log rests at start + endRange and goes no further.
        Near(new Vector3(5, 0, 10), move.transform.position);

        var scaler = Go("Scaler").AddComponent<TimeScaler>();
        scaler.timeScale = 0.5f;
        // Halving the time scale halves the fixed step from 0.02 to 0.01 as well, so physics keeps
        // the same number of steps per game second.
        scaler.ApplyTime();
        Assert.Equal(0.5f, Time.timeScale);
        Assert.Equal(0.01f, Time.fixedDeltaTime, 6);
    }

    [Fact]
    public void J46_LengthSmartPlacer_PicksOnlyPlacersThatFit()
    {
        var placer = Go("Placer").AddComponent<LengthSmartPlacer>();
        placer.placers = new List<LengthPlacer>
        {
            new LengthPlacer { prefabKey = "long", length = 8 },
            new LengthPlacer { prefabKey = "mid", length = 4 },
            new LengthPlacer { prefabKey = "short", length = 2 },
        };

        // Picks the longest placer whose length fits: 4 ≤ 5, so "mid". Nothing fits under 1, so
        // both lookups return null.
        Assert.Equal("mid", placer.MaximumChildBelowLength(5).prefabKey);
        Assert.Null(placer.MaximumChildBelowLength(1));
        Assert.Null(placer.RandomChildBelowLength(1));
        var picked = new HashSet<string>();
        for (int i = 0; i < 40; i++)
        {
            // Forty draws under 5 return both fitting placers and never the 8-long one.
            picked.Add(placer.RandomChildBelowLength(5).prefabKey);
        }
        Assert.Equal(new HashSet<string> { "mid", "short" }, picked);
    }

    [Fact]
    public void J46_TreeSmartPlacer_FillsTheGridFromPoolPrefabs_WithWeightedMaterialsOnTheGround()
    {
        var ground = Go("Ground").AddComponent<BoxCollider>();
        // The ground box is 2 tall at the origin, so its top is at y = 1. The aligner's
        // heightOffset 0.5 lifts each tree to y = 1.5.
        ground.size = new Vector3(100, 2, 100);
        GameObject pine = Go("pine");
        var bark = Mat();
        var paint = pine.AddComponent<WeightedMaterialPlacer>();
        paint.meshRenderer = pine.AddComponent<MeshRenderer>();
        // The zero-weight material is never chosen, so every placed pine gets the bark material.
        paint.materials = new List<WeightedMaterialPlacer.WeightedMaterial>
        {
            new WeightedMaterialPlacer.WeightedMaterial { item = Mat(), weight = 0 },
            new WeightedMaterialPlacer.WeightedMaterial { item = bark, weight = 1 },
        };
        pine.AddComponent<EditModeAligner>().heightOffset = 0.5f;
        GameObject pool = Go("Recycler");
        pool.tag = "ObjectRecycler";
        pool.AddComponent<ObjectRecycler>().prefabs.Add(pine);
        var placer = Go("Trees", new Vector3(10, 5, 0)).AddComponent<TreeSmartPlacer>();
        placer.treeKeys = new List<TreeSmartPlacer.TreeItem> { new TreeSmartPlacer.TreeItem { item = "pine", weight = 1 } };
        placer.length = 4;
        placer.xRange = new Vector2(0, 2);
        placer.spacing = new Vector3(1, 0, 2);
        placer.oddRowOffset = new Vector3(0.5f, 0, 0);

        // Calling it twice must still leave nine children, so each update replaces the previous
        // trees instead of adding more.
        placer.UpdateLength();
        placer.UpdateLength();

        // Rows z = 0, 2, 4, columns x = 0, 1, 2; rows 0 and 2 shifted.
        Assert.Equal(9, placer.transform.childCount);
        // Children go row by row. Child 3 is the unshifted first tree of the middle row at x = 10,
        // and child 8 is the last tree of the third row at 10 + 2 + 0.5 = 12.5.
        Transform first = placer.transform.GetChild(0);
        Near(new Vector3(10.5f, 1.5f, 0), first.position);
        Near(new Vector3(10, 1.5f, 2), placer.transform.GetChild(3).position);
        Near(new Vector3(12.5f, 1.5f, 4), placer.transform.GetChild(8).position);
        Assert.Same(bark, first.GetComponent<MeshRenderer>().sharedMaterial);

        // A zero spacing (the default) places nothing instead of looping forever.
        placer.spacing = Vector3.zero;
        // Runs off the main thread with a 2 s limit, so a placer that never returns fails the test
        // instead of hanging it.
        Assert.True(System.Threading.Tasks.Task.Run(placer.UpdateLength).Wait(2000));
        Assert.Equal(0, placer.transform.childCount);
    }

    [Fact]
    public void J46_WakeMaker_KeepsTheLatestSamplesAsStripRows()
    {
        GameObject boat = Go("Boat");
        GameObject wakeObject = Go("Wake");
        var wake = wakeObject.AddComponent<WakeMaker>();
        wake.meshFilter = wakeObject.AddComponent<MeshFilter>();
        wake.target = boat.transform;
        // With spacing 0, each step records a row, and only the latest three rows are kept.
        wake.maxRows = 3;
        wake.spacing = 0;
        wake.waveWidth = 0.5f;

        Player.Step();
        foreach (float z in new[] { 0f, 2f, 4f, 6f })
        {
            boat.transform.position = new Vector3(1, 0, z);
            Player.Step();
        }

        Mesh mesh = wake.mesh.mesh;
        // Two triangles bridge each pair of neighbouring rows; with three rows that is 2 gaps × 2
        // triangles = 12 indices.
        Assert.Equal(new[] { 0, 2, 1, 2, 3, 1, 2, 4, 3, 4, 5, 3 }, mesh.triangles);
        // Newest first, oldest (z = 0) dropped; edges half a width each side at water height.
        Near(new Vector3(1.5f, 0.1f, 6), mesh.vertices[0]);
        // Each row has two vertices: the first at x + 0.5, the second at x − 0.5. Vertex 5 is the
        // second edge of the oldest row kept, at z = 2.
        Near(new Vector3(0.5f, 0.1f, 6), mesh.vertices[1]);
        Near(new Vector3(0.5f, 0.1f, 2), mesh.vertices[5]);
        Assert.Equal(1 / 3f, mesh.uv[5].y, 5);
        Assert.Equal(1f, mesh.uv[5].x);
    }

    [Fact]
    public void J46_CornerMesh_ExtrudesTwoStripsIntoOneMesh_AndRebuildsEachFrame()
    {
        GameObject bank = Go("Bank");
        var filter = Go("Mesh", default, bank.transform).AddComponent<MeshFilter>();
        var maker = bank.AddComponent<CornerMeshMaker>();
        // Both curves are held at 1, so each strip extrudes by exactly one unit and the vertex
        // positions are plain integers.
        maker.verticalCurve = maker.horizontalCurve = AnimationCurve.Linear(0, 1, 1, 1);
        maker.Reset();

        Mesh mesh = maker.mesh;
        Assert.Same(mesh, filter.sharedMesh);
        // Twelve vertices form two strips, with the vertical strip's vertices following the
        // horizontal strip's six.
        Assert.Equal(12, mesh.vertices.Length);
        Near(new Vector3(1, 0, 2), mesh.vertices[3]);
        Near(new Vector3(0, 1, 3), mesh.vertices[11]);
        // Horizontal strip wound flipped, the vertical one not, offset past the horizontal vertices.
        Assert.Equal(new[] { 0, 2, 1, 2, 3, 1, 2, 4, 3, 4, 5, 3, 6, 7, 8, 7, 9, 8, 8, 9, 10, 9, 11, 10 }, mesh.triangles);
        Assert.Equal(new Vector2(1, 0), mesh.uv[5]);
        Assert.Equal(new Vector2(0, 1), mesh.uv[7]);

        maker.AddAtEnd();
        maker.RemovePoint(0);
        // Point edits show up only after the next step, when the mesh is rebuilt with 16 vertices.
        Player.Step();
        Assert.Equal(16, maker.mesh.vertices.Length);
        Near(new Vector3(0, 1, 4), maker.mesh.vertices[15]);

        // Extrusions 0, 0.625, 2, 3.375 along x: u follows the extruded edge's lengths 1.18, 1.70, 1.70.
        maker.horizontalCurve = AnimationCurve.EaseInOut(0, 0, 1, 4);
        Player.Step();
        // The edge lengths sum to 1.18 + 1.70 + 1.70 = 4.58, so the first interior u is 1.18/4.58
        // ≈ 0.26, and the strip's end reaches 1.
        Assert.Equal(1.18f / 4.58f, maker.mesh.uv[2].x, 2);
        Assert.Equal(1f, maker.mesh.uv[6].x, 4);
    }

    [Fact]
    public void J46_CustomLUT_TurnsTheLookupStripInto3DTable_AndRejectsBadSizesOnce()
    {
        GameObject cam = Go("Camera");
        // The camera stays inactive until both textures are assigned, so the component's enable
        // step sees them.
        cam.SetActive(false);
        cam.AddComponent<Camera>();
        var lut = cam.AddComponent<CustomLUT>();
        lut.Shader = Shader.Find("Hidden/LUT");
        lut.lutMaterial1 = new LUTMaterial();
        lut.lutMaterial2 = new LUTMaterial();
        var strip = new Texture2D(256, 16, TextureFormat.RGBA32, false);
        for (int x = 0; x < 256; x++)
        {
            for (int y = 0; y < 16; y++)
            {
                strip.SetPixel(x, y, new Color(x / 255f, y / 15f, 0, 1));
            }
        }
        lut.LookupTexture1 = strip;
        // A 256 × 15 strip has the wrong dimensions. This material keeps the identity table, whose
        // pixel 15, the last of the first row, is full red.
        lut.LookupTexture2 = new Texture2D(256, 15, TextureFormat.RGBA32, false);
        cam.SetActive(true);
        var probe = new Material(lut.Shader);
        lut.lutMaterial2.Apply("_Identity", probe);
        Assert.Equal(new Color(1, 0, 0, 1), ((Texture3D)probe.GetTexture("_Identity")).GetPixels()[15]);

        Player.Frames(3);

        lut.lutMaterial1.Apply("_Lut", probe);
        var table = (Texture3D)probe.GetTexture("_Lut");
        // Slice 2 (blue), column 5 (red), row 3 from the top (green 12) of the strip.
        Assert.Equal(strip.GetPixel(37, 3), table.GetPixels()[5 + 12 * 16 + 2 * 256]);
        Assert.False(lut.lutMaterial2.IsLoaded());
        // Over three frames, the bad size logs its dimensions error only once.
        Assert.Single(Errors, e => e.Contains("dimensions"));
    }

    [Fact]
    public void J46_UVAnimator_ScrollsAllMaterials_AndResetsThemOnDisable()
    {
        GameObject river = Go("River");
        river.SetActive(false);
        var animator = river.AddComponent<UVAnimator>();
        Material a = Mat(), b = Mat();
        Set(animator, "materials", new[] { a, b });
        Set(animator, "direction", new Vector2(12, 0));
        Set(animator, "range", new Vector2(0.5f, 0));
        Set(animator, "clampX", 1);
        river.SetActive(true);

        Player.Frames(3);
        // 0.2 a frame: 0.6 passes 0.5 and comes back to 0.1.
        Assert.Equal(0.1f, a.GetTextureOffset("_MainTex").x, 4);
        Assert.Equal(a.GetTextureOffset("_MainTex"), b.GetTextureOffset("_MainTex"));
        river.SetActive(false);
        // Disabling the object puts every material's offset back to zero.
        Assert.Equal(Vector2.zero, a.GetTextureOffset("_MainTex"));
    }

    [Fact]
    public void J46_Detachable_DetachFreesTheRagdollAndReattachPutsItBack()
    {
        GameObject boat = Go("Boat", new Vector3(5, 0, 0));
        GameObject arm = Go("LUpperArm", default, boat.transform);
        arm.transform.localPosition = new Vector3(1, 2, 0);
        Rigidbody armBody = arm.AddComponent<Rigidbody>();
        armBody.mass = 2;
        armBody.isKinematic = true;
        var armBox = arm.AddComponent<BoxCollider>();
        armBox.enabled = false;
        var hull = boat.AddComponent<BoxCollider>();
        var animator = boat.AddComponent<Animator>();
        var detachable = boat.AddComponent<Detachable>();
        detachable.group = boat.AddComponent<RigidbodyGroup>();
        detachable.onAttachGroup = boat.AddComponent<ToggleBehaviourGroup>();
        detachable.onAttachGroup.AddBehaviour(animator);
        detachable.onAttachColliderGroup = boat.AddComponent<ToggleColliderGroup>();
        detachable.onAttachColliderGroup.colliders = new List<Collider> { hull };
        detachable.AddParentRemover(arm.AddComponent<ParentRemover>());

        detachable.Detach();
        Assert.Null(arm.transform.parent);
        // The arm at local (1, 2, 0) under the boat at (5, 0, 0) keeps its world position (6, 2,
        // 0) when unparented.
        Near(new Vector3(6, 2, 0), arm.transform.position);
        Assert.True(armBox.enabled && !armBody.isKinematic && armBody.useGravity);
        Assert.False(animator.enabled || hull.enabled);
        Player.Frames(6);
        // With gravity on and kinematic off, six frames are enough for the arm to fall below its
        // start.
        Assert.True(arm.transform.position.y < 2);

        detachable.Reattach();
        Assert.Same(boat.transform, arm.transform.parent);
        Near(new Vector3(1, 2, 0), arm.transform.localPosition);
        // Reattaching restores the parent and local position, disables the box, makes the body
        // kinematic again, and leaves its mass at 0.
        Assert.True(!armBox.enabled && armBody.isKinematic && armBody.mass == 0);
        Assert.True(animator.enabled && hull.enabled);

        // The ragdoll finds its bones by name under the model.
        Go("Rowan_body", default, boat.transform).AddComponent<SkinnedMeshRenderer>();
        Go("Head_end", default, arm.transform);
        var info = new RagdollBodyInfo();
        info.LoadGameObject(boat);
        // The skinned renderer's object becomes the root, "LUpperArm" is found as the left arm,
        // and "Head_end" as the head. No right-arm bone is present, so that part has no
        // attachment.
        Assert.Equal("Rowan_body", info.root.transform.name);
        Assert.Same(arm.transform, info.leftArm.transform);
        Assert.Equal("Head_end", info.head.transform.name);
        Assert.False(info.rightArm.HasAttachment());

        // A limb given its boat in the inspector is freed when that boat dies.
        Boat owner = Go("Hull").AddComponent<Boat>();
        var limb = Go("Limb").AddComponent<Lanretor.RowanMcPaddles.RagdollBodyPart>();
        Set(limb, "_boat", owner);
        // One step runs before the death, so the limb is already tied to its boat when Die is
        // called.
        Player.Step();
        owner.Die();
        Assert.True(limb.IsFlailing);
    }

    [Fact]
    public void J46_CharacterFaceSwitcher_ShowsTheFaceOfItsState()
    {
        GameObject rowan = Go("Rowan");
        rowan.SetActive(false);
        var look = rowan.AddComponent<MeshRenderer>();
        look.sharedMaterials = new[] { Mat(), Mat() };
        var face = rowan.AddComponent<CharacterFaceSwitcher>();
        rowan.SetActive(true);
        Func<Vector2> shown = () => look.materials[1].mainTextureOffset;
        // The face sheet is a 2 × 2 atlas, so each face covers half of each axis and is picked by
        // its offset in the second material slot.
        Assert.Equal(new Vector2(0.5f, 0.5f), look.materials[1].mainTextureScale);
        Assert.Equal(Vector2.zero, shown());

        face.Hurt();
        face.Happy();
        // Happy during Hurt is ignored: the hurt face at (0.5, 0) stays for about 30 frames, still
        // after 29 and back to neutral after 31.
        Assert.Equal(new Vector2(0.5f, 0), shown());
        Player.Frames(29);
        Assert.Equal(new Vector2(0.5f, 0), shown());
        Player.Frames(2);
        Assert.Equal(Vector2.zero, shown());

        face.Happy();
        Assert.Equal(new Vector2(0, 0.5f), shown());
        face.Die();
        face.Hurt();
        Player.Frames(70);
        // Once dead, neither Hurt nor 70 frames bring back another face. Only ResetFSM returns the
        // face to neutral.
        Assert.Equal(new Vector2(0.5f, 0.5f), shown());
        face.ResetFSM();
        Assert.Equal(Vector2.zero, shown());
    }

    [Fact]
    public void J46_CharacterSkinPlacer_PutsSkinMaterialsAndAccessoriesOnItsPoints_AndTintsThem()
    {
        GameObject rowan = Go("Rowan");
        GameObject body = Go("Body", default, rowan.transform);
        var bodyLook = body.AddComponent<MeshRenderer>();
        bodyLook.sharedMaterials = new[] { Mat(), Mat() };
        body.AddComponent<TexturePoint>().texLocation = TextureLocation.Body;
        GameObject head = Go("Head", default, rowan.transform);
        head.AddComponent<AccessoryPoint>().accessoryLocation = AccessoryLocation.Head;
        var placer = rowan.AddComponent<CharacterSkinPlacer>();
        GameObject hat = Go("Hat");
        hat.AddComponent<MeshRenderer>().sharedMaterial = Mat();
        Material pirate = Mat();
        var skin = ScriptableObject.CreateInstance<CharacterSkin>();
        skin.AddTextureTarget(new TextureTarget(TextureLocation.Body, pirate, 1));
        skin.AddObjectTarget(new ObjectTarget(AccessoryLocation.Head) { prefab = hat });
        skin.AddObjectTarget(new ObjectTarget(AccessoryLocation.Back) { prefab = hat });

        // The Body point's material slot 1 takes the pirate material and the Head point gets a
        // copy of the hat. With no Back point, that target has nowhere to go and is skipped.
        placer.PlaceCharacterSkin(skin);
        Assert.Same(pirate, bodyLook.sharedMaterials[1]);
        Assert.Equal(1, head.transform.childCount);

        placer.SetTint(0.5f);
        Assert.Equal(0.5f, bodyLook.materials[1].GetFloat("_Tint"));
        Assert.Equal(0.5f, head.transform.GetChild(0).GetComponent<Renderer>().material.GetFloat("_Tint"));
        // Tinting reaches only the placed hat's own material, not the shared material of the hat
        // it was copied from.
        Assert.Equal(0f, hat.GetComponent<Renderer>().sharedMaterial.GetFloat("_Tint"));

        placer.ClearCharacterSkin();
        // The accessory is gone only after a step, because Unity destroys objects at the end of
        // the frame.
        Player.Step();
        Assert.Equal(0, head.transform.childCount);
    }

    [Fact]
    public void J46_DebugTools_FlashTapsToggleTheirPanelsAndLookUpSkins()
    {
        var tapper = Go("TapTester").AddComponent<TapTester>();
        tapper.image = Go("Image").AddComponent<Image>();
        tapper.tapSpacing = 0.2f;
        tapper.StartRoutine();
        // The image starts green, is red after 7 frames, and is green again after 14 more. Once
        // the routine stops, it stays green.
        Assert.Equal(Color.green, tapper.image.color);
        Player.Frames(7);
        Assert.Equal(Color.red, tapper.image.color);
        Player.Frames(14);
        Assert.Equal(Color.green, tapper.image.color);
        tapper.StopRoutine();
        Player.Frames(20);
        Assert.Equal(Color.green, tapper.image.color);

        var hud = Go("HUD").AddComponent<BoatStatsHUD>();
        GameObject panel = Go("Panel");
        Set(hud, "panel", panel);
        var gacha = Go("Gacha").AddComponent<GachaTester>();
        gacha.root = Go("GachaPanel");
        Driver.Key(KeyCode.X);
        Driver.Key(KeyCode.V);
        // Pressing X and V alone leaves both debug panels hidden; X pressed while R is held still
        // leaves the HUD panel hidden.
        Assert.False(panel.activeSelf);
        Assert.False(gacha.root.activeSelf);
        Player.Key(KeyCode.R);
        Driver.Key(KeyCode.X);
        Assert.False(panel.activeSelf);

        var mapper = ScriptableObject.CreateInstance<SkinIndexMapper>();
        var rowan = new SkinIndexGroup("rowan");
        rowan.SetSkinIndexItems(new[] { new SkinIndexItem("default", 0), new SkinIndexItem("pirate", 3) });
        mapper.SetSkinIndexGroups(new[] { rowan });
        mapper.RepopulateDictionary();
        var skins = Go("Skins").AddComponent<SkinMapperTester>();
        Set(skins, "mapper", mapper);
        skins.characterKey = "rowan";
        skins._key = "pirate";
        skins.TestKeyToIndex();
        skins.TextIndexToKey();
        skins.characterKey = "nobody";
        skins.TestKeyToIndex();
        List<string> logs = Log.FindAll(m => m.StartsWith("TRIED"));
        // The log lines come in call order: "pirate" for "rowan" maps to 3, the index lookup gives
        // "default", and the unknown character gives −1.
        Assert.EndsWith("RESULT IS: 3", logs[0]);
        Assert.EndsWith("RESULT IS: default", logs[1]);
        Assert.EndsWith("RESULT IS: -1", logs[2]);
    }

    [Fact]
    public void CalvoniaButton_KeepsTheFirstButtonOfAKey_AndSendsItsPressUnlessLocked()
    {
        var events = Go("EventManager").AddComponent<EventManager>();
        var pressed = new List<string>();
        events.AddListener<ButtonPressEvent>(e => pressed.Add(e.key));
        Func<string, CalvoniaButton> button = name =>
        {
            GameObject go = Go(name);
            go.SetActive(false);
            var b = go.AddComponent<CalvoniaButton>();
            b.buttonKey = "shop";
            go.SetActive(true);
            return b;
        };
        CalvoniaButton first = button("Shop"), copy = button("ShopCopy");
        Assert.Same(first, CalvoniaButton.ButtonForKey("shop"));

        first.Press();
        first.UpdateLockCount(1);
        first.Press();
        // Only the unlocked press sends "did_press_" + key. While the lock count is 1, the press
        // is dropped; back at 0, presses go through again.
        Assert.Equal(new[] { "did_press_shop" }, pressed);
        first.UpdateLockCount(-1);
        first.Press();
        Assert.Equal(2, pressed.Count);

        copy.gameObject.SetActive(false);
        Assert.Same(first, CalvoniaButton.ButtonForKey("shop"));
        first.gameObject.SetActive(false);
        // Disabling the copy leaves the first button registered. Disabling the first clears the
        // key, and no inactive copy takes its place.
        Assert.Null(CalvoniaButton.ButtonForKey("shop"));
    }

    [Fact]
    public void CalvoniaItemAndScrollRect_ADisabledDuplicateKeepsTheFirstRegistered()
    {
        GameObject first = Go("First"), copy = Go("Copy");
        first.SetActive(false);
        copy.SetActive(false);
        CalvoniaItem item = first.AddComponent<CalvoniaItem>();
        CalvoniaScrollRect scroll = first.AddComponent<CalvoniaScrollRect>();
        // Both objects start inactive, so each component already has the shared key "shop" when it
        // registers on enable.
        item.itemKey = copy.AddComponent<CalvoniaItem>().itemKey = scroll.scrollKey = copy.AddComponent<CalvoniaScrollRect>().scrollKey = "shop";
        first.SetActive(true);
        copy.SetActive(true);
        copy.SetActive(false);
        Assert.Same(item, CalvoniaItem.ItemForKey("shop"));
        Assert.Same(scroll, CalvoniaScrollRect.ScrollForKey("shop"));
    }

    [Fact]
    public void AnimatedToggle_AppliesAValueSetBeforeStart()
    {
        GameObject go = Go("Music");
        var animator = go.AddComponent<Animator>();
        var toggle = go.AddComponent<Toggle>();
        toggle.isOn = true;
        var changes = new List<bool>();
        toggle.onValueChanged.AddListener(changes.Add);
        var animated = go.AddComponent<AnimatedToggle>();

        // The value is set before Start has run; after one step, the animator's Toggle bool and a
        // single onValueChanged(false) show it was applied.
        animated.SetToggled(false);
        Player.Step();
        Assert.False(animator.GetBool("Toggle"));
        Assert.Equal(new[] { false }, changes);
    }

    [Fact]
    public void TimedRecycle_ReturnsToThePoolAfterItsLifetime_AndAManualReturnCancelsTheTimer()
    {
        var recycler = Go("Recycler").AddComponent<ObjectRecycler>();
        GameObject fx = Go("fx");
        fx.SetActive(false);
        fx.AddComponent<Recyclable>();
        fx.AddComponent<TimedRecycle>().lifeTime = 0.5f;
        recycler.prefabs.Add(fx);

        GameObject splash = recycler.Spawn("fx");
        // The lifetime of 0.5 s is 30 frames, so the effect is still active after 27 frames and
        // back in the pool by frame 33.
        Player.Frames(27);
        Assert.True(splash.activeSelf);
        Player.Frames(6);
        Assert.False(splash.activeSelf);

        // Spawning again reuses the same pooled object.
        Assert.Same(splash, recycler.Spawn("fx"));
        Player.Frames(12);
        recycler.Despawn(splash);
        // A despawn 12 frames in, followed by a respawn, restarts the full lifetime. The effect is
        // still active 27 frames later, well past where the first timer would have ended.
        recycler.Spawn("fx");
        Player.Frames(27);
        Assert.True(splash.activeSelf);
        Player.Frames(6);
        Assert.False(splash.activeSelf);
    }

    [Fact]
    public void CoinSpawnerGachaTesterScreenshotPlacer_WorkOnThePlayersData()
    {
        BootToMenu();
        PlayerDataManager data = SingletonBehaviour<PlayerDataManager>.Instance;
        double coins = data.GetCoins();
        Transform coinFrame = GameObject.FindGameObjectWithTag("CoinFrame").transform;
        var spawner = Go("Spawner").AddComponent<CoinSpawner>();
        spawner.coinPrefab = Go("Coin");
        spawner.SpawnCoin(25, new Vector3(0, -500, 0));
        Transform coin = coinFrame.GetChild(coinFrame.childCount - 1);
        // Halfway through the flight the coin is shrinking and no coins are credited yet. The 25
        // coins arrive with it, about a second after spawning, and the coin object is then
        // destroyed.
        Player.Wait(0.5f);
        Assert.InRange(coin.localScale.x, 0.2f, 0.75f);
        Assert.Equal(coins, data.GetCoins());
        Player.Wait(0.55f);
        Assert.Equal(coins + 25, data.GetCoins());
        Assert.True(coin == null);

        var gacha = Go("Gacha").AddComponent<GachaTester>();
        gacha.text = Go("T1").AddComponent<Text>();
        gacha.text2 = Go("T2").AddComponent<Text>();
        gacha.text3 = Go("T3").AddComponent<Text>();
        gacha.text4 = Go("T4").AddComponent<Text>();
        Set(gacha, "randomizer", Data.Load<RandomizedOddsList>("RandomizedOddsList.json"));
        // Rolling with the loaded odds list writes the result to the third text and the odds table
        // to the second.
        gacha.Roll(2);
        Assert.StartsWith("ROLLED: ", gacha.text3.text);
        Assert.StartsWith("GACHA ODDS:", gacha.text2.text);

        var shot = Go("shot");
        shot.SetActive(false);
        var pool = ObjectRecycler.Instance ?? Go("Pool").AddComponent<ObjectRecycler>();
        pool.prefabs.Add(shot);
        data.SaveData.TrialInfo.IsTrying = true;
        var placer = Go("Placer").AddComponent<ScreenshotPlacer>();
        placer.key = "shot";
        // While the player is trying something, Start places no screenshot. Replace places one
        // under the placer once trying is off.
        Player.Step();
        Assert.Null(placer.instance);
        data.SaveData.TrialInfo.IsTrying = false;
        placer.Replace();
        GameObject placed = placer.instance;
        Assert.Same(placer.transform, placed.transform.parent);
        data.SaveData.TrialInfo.IsTrying = true;
        // A game start while trying is on removes the placed screenshot and leaves it inactive.
        SingletonBehaviour<EventManager>.Instance.TriggerEvent(new GameDidStartEvent());
        Assert.Null(placer.instance);
        Assert.False(placed.activeSelf);
    }
}
