/*
 * Exercises standalone game parts through the GameTest harness: blueprint layouts spawning their
 * objects, the editor camera, small random and vector helpers, the store test scene, lane
 * arithmetic and the road's rolling pieces. Each test builds its own objects or finds scene ones
 * by name, advances frames through Runner and checks results on transforms, Engine.log or scene
 * listings. The lane test changes the static track count and sets it back to 4 at its end, so
 * later tests see the default again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Obj = BlueprintGenerator.obj;

public class PartsTests : GameTest
{
    [Fact]
    public void BlueprintsBuildOnTheLaneAndQuarterTheyName()
    {
        Race();
        BlueprintGenerator blueprints = BlueprintGenerator.instance;
        // No layout of the game has a ramp or a multiplier, so one more layout covers them.
        BlueprintGenerator.listOfObjects extra = new BlueprintGenerator.listOfObjects();
        extra.setObj(1, 3, Obj.RAMP);
        extra.setObj(2, 1, Obj.MULTI);
        extra.setObj(3, 2, Obj.FUEL, true);
        List<BlueprintGenerator.listOfObjects> layouts = blueprints.BlueprintList.Concat(new[] { extra }).ToList();
        // The game's own list supplies 8 layouts; the appended one makes 9, so this count fails if
        // the built-in list changes size.
        Assert.Equal(9, layouts.Count);
        for (int i = 0; i < layouts.Count; i++)
        {
            Transform chunk = new GameObject("Chunk" + i).transform;
            // Each layout gets its own chunk 1000 units further along z, so objects from different
            // layouts can never be matched against each other's expected positions.
            chunk.position = new Vector3(0, 1, 1000 * (i + 1));
            List<GameObject> before = Engine.SceneObjects();
            layouts[i].Generate(chunk, 100);
            // Only objects that appeared during this Generate call count, and only those parented
            // to the chunk or left at the root, so children inside prefabs are not mistaken for
            // placed objects.
            List<GameObject> made = Engine.SceneObjects().Except(before)
                .Where(g => g.transform.parent == chunk || g.transform.parent == null).ToList();
            foreach (BlueprintGenerator.singleObject o in layouts[i].li)
            {
                // Pickups are the enum values from CASH to MAGNES inclusive, minus MULTI, which is
                // lifted but gets no rotation and no copies.
                bool pickup = o.myType >= Obj.CASH && o.myType <= Obj.MAGNES && o.myType != Obj.MULTI;
                // Expected spot: the lane's x, the chunk's y of 1, and rows 25 units long centred
                // 12.5 in; for example row y = 2 in chunk 1 gives z = 1000 + 12.5 + 50 = 1062.5.
                Vector3 at = new Vector3(StraightEndlessGenerator.TrackX(o.x), 1, chunk.position.z + 12.5f + 25 * o.y);
                if (pickup || o.myType == Obj.MULTI) at.y += 0.2f;
                if (o.myType == Obj.RAMP) at.z -= 3;
                // A pickup with extraValue set becomes a line of 8 copies spaced 1 unit apart in
                // z; every other object is placed once.
                int copies = pickup && o.extraValue ? 8 : 1;
                for (int p = 0; p < copies; p++)
                {
                    string name = blueprints.objPrefabs[(int)o.myType].name + "(Clone)";
                    Vector3 where = at + Vector3.forward * p;
                    GameObject copy = made.FirstOrDefault(g => g.name == name && g.transform.position == where);
                    Assert.True(copy != null, "layout " + i + ": no " + name + " at " + where);
                    // FATGUY objects are the only ones left unparented; everything else must sit
                    // under the chunk.
                    Assert.Equal(o.myType != Obj.FATGUY, copy.transform.parent == chunk);
                    // Pickups are tilted -90 degrees about x, so their forward axis must match
                    // that rotation applied to world forward.
                    if (pickup) Assert.Equal(Quaternion.Euler(-90, 0, 0) * Vector3.forward, copy.transform.forward);
                    // Removing each match stops two expected objects at the same spot from both
                    // claiming one instance.
                    made.Remove(copy);
                }
            }
            // Anything left over was spawned without being described by the layout.
            Assert.Empty(made);
        }
    }

    [Fact]
    public void EditorCameraStaysAboveItsTargetLookingDown()
    {
        Transform target = new GameObject("Target").transform;
        target.position = new Vector3(3, 0, 40);
        GameObject cameraObject = new GameObject("EditorCamera");
        EditorPlayerCamera follow = cameraObject.AddComponent<EditorPlayerCamera>();
        follow.target = target;
        Runner.Frames(1);
        // After one frame the camera sits 12 units above the target and faces straight down; the
        // second move checks that it keeps following rather than staying where it was placed.
        Assert.Equal(new Vector3(3, 12, 40), cameraObject.transform.position);
        Assert.Equal(-Vector3.up, cameraObject.transform.forward);
        target.position = new Vector3(-2, 1, 55);
        Runner.Frames(1);
        Assert.Equal(new Vector3(-2, 13, 55), cameraObject.transform.position);
        Assert.Equal(-Vector3.up, cameraObject.transform.forward);
    }

    [Fact]
    public void MiscHelpers()
    {
        System.Random draws = new System.Random(1);
        // Over 100 draws NextExcluding(3, 0) must produce exactly the values 1 and 2, meaning the
        // range is [0, 3) with 0 never returned.
        Assert.Equal(new[] { 1, 2 }, Enumerable.Range(0, 100).Select(_ => draws.NextExcluding(3, 0)).Distinct().OrderBy(v => v));
        // The array overload excludes several values at once: [0, 4) without 2 and 0 leaves {1,
        // 3}.
        Assert.Equal(new[] { 1, 3 }, Enumerable.Range(0, 100).Select(_ => draws.NextExcluding(4, new[] { 2, 0 })).Distinct().OrderBy(v => v));
        System.Random seeded = new System.Random(5), same = new System.Random(5);
        // Two generators with the same seed must give the same sequence, so the exclusion adds no
        // randomness of its own.
        Assert.Equal(Enumerable.Range(0, 20).Select(_ => seeded.NextExcluding(9, 4)).ToArray(), Enumerable.Range(0, 20).Select(_ => same.NextExcluding(9, 4)).ToArray());
        // mod keeps the result non-negative: -1 mod 4 is 3, where C#'s % would give -1.
        Assert.Equal(3, GnatMisc.mod(-1, 4));
        Assert.Equal(1, GnatMisc.mod(5, 4));
        HashSet<GameSettings.GameModes> drawn = new HashSet<GameSettings.GameModes>();
        for (int i = 0; i < 200; i++) drawn.Add(GnatMisc.RandomEnumValue<GameSettings.GameModes>());
        // 200 draws are expected to reach every value of the enum at least once.
        Assert.Equal(Enum.GetValues(typeof(GameSettings.GameModes)).Length, drawn.Count);
        // Projecting onto the plane removes the component along the normal; projecting onto
        // (0,5,0) keeps only the y part, whatever the length of the axis.
        Assert.Equal(new Vector3(1, 0, 3), new Vector3(1, 2, 3).ProjectOntoPlane(Vector3.up));
        Assert.Equal(new Vector3(0, 2, 0), new Vector3(1, 2, 3).Project(new Vector3(0, 5, 0)));
    }

    [Fact]
    public void OnlyViewAppOpensTheStorePage()
    {
        GameObject scene = new GameObject("StoreTest");
        AppstoreTestScene store = scene.AddComponent<AppstoreTestScene>();
        Ok(Runner.Call("StoreTest", "OnButtonClick", "RateApp"));
        // RateApp must not log a store page line; only ViewApp opens it.
        Assert.DoesNotContain(Engine.log, line => line.StartsWith("Store page"));
        Ok(Runner.Call("StoreTest", "OnButtonClick", "ViewApp"));
        // Exactly one line equal to this text may appear, carrying the Android app id.
        Assert.Single(Engine.log, "Store page: " + store.m_appID_Android);
    }

    [Fact]
    public void LanesAreSymmetricAndXTrackRoundsToTheNearest()
    {
        float w = StraightEndlessGenerator.trackWidth;
        // With 4 lanes, lane 0 lies 1.5 lane widths left of centre, so the lanes are centred on x
        // = 0.
        Assert.Equal(-1.5f * w, StraightEndlessGenerator.TrackX(0), 4);
        for (int lane = 0; lane < 4; lane++)
        {
            float x = StraightEndlessGenerator.TrackX(lane);
            Assert.Equal(-StraightEndlessGenerator.TrackX(3 - lane), x, 4);
            // XTrack rounds to the nearest lane: 0.45 of a width either side still maps back to
            // the same lane.
            Assert.Equal(lane, StraightEndlessGenerator.XTrack(x - 0.45f * w));
            Assert.Equal(lane, StraightEndlessGenerator.XTrack(x + 0.45f * w));
        }
        // Past the halfway point, 0.55 of a width right of lane 1, it maps to lane 2.
        Assert.Equal(2, StraightEndlessGenerator.XTrack(StraightEndlessGenerator.TrackX(1) + 0.55f * w));
        // numberOfTracks is static; with 3 lanes the middle lane sits at 0, and it must be
        // restored to 4 for the other tests.
        StraightEndlessGenerator.numberOfTracks = 3;
        Assert.Equal(new[] { -w, 0, w }, Enumerable.Range(0, 3).Select(StraightEndlessGenerator.TrackX));
        Assert.Equal(new[] { 0, 1, 2 }, new[] { -w, 0, w }.Select(StraightEndlessGenerator.XTrack));
        StraightEndlessGenerator.numberOfTracks = 4;
    }

    [Fact]
    public void RoadAddsAPieceAheadAndDropsTheOldest()
    {
        Transform road = Runner.Find("Road").transform;
        List<Transform> pieces = road.Cast<Transform>().ToList();
        // The road keeps one piece fewer than generateAhead as children, each 100 units after the
        // previous one.
        Assert.Equal(StraightEndlessGenerator.generateAhead - 1, pieces.Count);
        for (int i = 1; i < pieces.Count; i++) Assert.Equal(pieces[i - 1].position.z + 100, pieces[i].position.z);
        float secondEnd = pieces[1].position.z + 100;
        // MoveToNextSegment destroys the oldest piece and appends one; the destroy only takes
        // effect after the frame.
        road.GetComponent<StraightEndlessGenerator>().MoveToNextSegment();
        Runner.Frames(1);
        List<Transform> now = road.Cast<Transform>().ToList();
        // Unity's overloaded equality makes a destroyed Transform compare equal to null.
        Assert.True(pieces[0] == null);
        Assert.Equal(pieces.Skip(1), now.Take(pieces.Count - 1));
        Assert.Equal(pieces.Count, now.Count);
        Assert.Equal(pieces.Last().position.z + 100, now.Last().position.z);
        // currentNodePosition advances to the end of what was the second piece, the new first one.
        Assert.Equal(secondEnd, StraightEndlessGenerator.currentNodePosition);
    }
}
