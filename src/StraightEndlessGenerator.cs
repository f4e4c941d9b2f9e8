/*
 * Builds an endless straight road by instantiating segment prefabs end to end along +Z from a
 * static cursor and destroying the oldest once the queue fills. All generator instances share
 * static state: the segment queue, the cursor, the player's segment and the node counter. Only the
 * instance flagged as starting resets that state in Awake and pre-spawns the road; others just
 * shuffle their own list. Each new segment is handed to the barricade, passerby, obstacle, ramp
 * and collectable generators as this instance's flags allow. TrackX and XTrack convert between
 * lane index and X.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class StraightEndlessGenerator : MonoBehaviour {
    /// <summary>
    /// Holds a prefab or, once spawned, its instance, with its length along Z; the constructor
    /// leaves rotation at zero.
    /// </summary>
    [Serializable]
    public class Segment {
        public GameObject gameObject;
        public Vector3 rotation;
        public float size = 20;

        public Segment (GameObject prefab, float size) {
            this.gameObject = prefab;
            this.size = size;
        }
    }
    public bool isStartingGenerator = false;

    public string generatorName = "default";
    public bool randomizedGeneration = true;
    public bool generateCollectables = true;
    public bool generateBarricades = true;
    public bool generateRamps = true;
    public bool generateObstacles = true;
    public bool generatePasserby = true;

    public Segment[] segmentPrefabList; //List of segments (roads, curves etc)

    public static event Action OnSegmentChange;
    public static event Action OnGenerationListEOL;

    public static int numberOfTracks = 4;
    public static float trackWidth = 2.301332f;

    //Index of the frontier segment - roads off screen to wait
    public static int currentNode = 0;

    /// <summary>
    /// Used both as the pre-spawn count in Awake and as the queue cap: reaching it dequeues one, so
    /// at most generateAhead-1 segments stay alive after each move.
    /// </summary>
    public static int generateAhead = 6;
    public static float startingGenerationZ = -5100f;
    public static StraightEndlessGenerator[] generators;
    /// <summary>
    /// Front is the oldest segment; created only by ResetGenerators, which must run before any
    /// spawn.
    /// </summary>
    static Queue<Segment> activeSegments; //active road segments

    /// <summary>
    /// Counts spawns without wrapping and is taken modulo the list length; starting at 0, the first
    /// spawn uses index 1, so a list of 3 gives 1,2,0,1,...
    /// </summary>
    int previousSegmentIdx; //index of previously spawned segment
    Segment[] shuffledSegmentList;

    static float currentSegmentPosition;
    static Segment lastGeneratedSeg;
    static Segment currentPlayerSegment;
    
    static float currentGenerationZ = 0;

    void Awake() {
        if (isStartingGenerator) {
            ResetGenerators();
        }

        ShuffleSegments(); //Create a ramom queue of segments

        if (isStartingGenerator) {
            currentNode = 0;
        } else {
            return;
        }
        
        // Runs generateAhead+1 times; with 6, queue counts go 1..5, then 6 drops back to 5 twice.
        for (int i = -1; i < generateAhead; i++) {
            MoveToNextSegment();
        }
    }

    void ShuffleSegments () {
        // The cast works because RandomPermutation returns its array.
        shuffledSegmentList = GnatMisc.RandomPermutation(segmentPrefabList) as Segment[];
    }

    #region PublicMethods

    public static StraightEndlessGenerator GetGeneratorByName (string name) {
        return generators.Where(g => g.generatorName == name).FirstOrDefault(g => g.GetComponent<StraightEndlessGenerator>());
    }

    public static StraightEndlessGenerator GetFirstGenerator () {

        return generators.Where(g => g.isStartingGenerator == true).FirstOrDefault(g => g.GetComponent<StraightEndlessGenerator>());
    }

    void SpawnSegment (int index) { //function for spawning segments
       

        Segment segment;

        if (randomizedGeneration) {
            segment = shuffledSegmentList[index];
        } else {
            segment = segmentPrefabList[index];
        }
        //create a segment in front of previous one
        GameObject newGenerationGameObject = Instantiate(segment.gameObject, Vector3.forward*currentGenerationZ, Quaternion.Euler(segment.rotation)) as GameObject;

        Segment newGenerationSegment = new Segment(newGenerationGameObject, segment.size);

        //add new segment to generation queue
        activeSegments.Enqueue (newGenerationSegment);
        //set parent to be this generator
        newGenerationGameObject.transform.parent = transform;

        //set name for new segment
        newGenerationGameObject.name = currentNode.ToString() + generatorName + "_" + segment.gameObject.name;

        //increment current frontier node
        currentNode++;

        lastGeneratedSeg = newGenerationSegment;

        // Advances the cursor by the prefab's length, e.g. -5100 with size 20 gives -5080 for the
        // next one.
        currentGenerationZ += segment.size;

        bool generateObstacle = false;

        if (generateBarricades) {
            // When a barricade is placed, passersby, obstacles, ramps and collectables are all
            // skipped for this segment.
            generateObstacle = BarricadeGenerator.instance.Generate(newGenerationGameObject.transform, segment.size);    
        }
        
        int passerbyCount = 4;

        for (int i = 0; i < passerbyCount; i++) {
            if (generatePasserby && !generateObstacle) {
                PasserbyGenerator.instance.Generate(newGenerationGameObject.transform, segment.size);
            }
        }
       
        if (generateObstacles && !generateObstacle) {
            ObstacleGenerator.instance.Generate(newGenerationGameObject.transform, segment.size);
        }

        if (generateCollectables || generateRamps) {
            if (!generateObstacle) {
                Vector2? rampCoordinates = null;
                // currentNode was already incremented, so ramps start from the third segment
                // spawned since the last reset.
                if (generateRamps && currentNode > 2) {
                    // Passed by ref so the collectables below learn where the ramp went; stays
                    // null when no ramp is made.
                    RampGenerator.instance.GenerateRamp(newGenerationGameObject.transform, segment.size, ref rampCoordinates);
                }
                if (generateCollectables) {
                    CollectablesGenerator.instance.Generate(segment.size, newGenerationGameObject.transform, rampCoordinates);
                }
            }
        }
    }
    #endregion

    #region Properties
    public static Segment lastGeneratedSegment {
        get {
            return lastGeneratedSeg;
        }
    }

    /// <summary>
    /// Returns the queue's second entry picked at the last move, not the front.
    /// </summary>
    public static Segment oldestAliveSegment {
        get {
            return currentPlayerSegment;
        }
    }

    public static float currentNodePosition {
        get {
            return currentSegmentPosition;
        }
    }
    #endregion

    #region PublicMethods
    public static void ResetGenerators () {
        activeSegments = new Queue<Segment>();
        generators = FindObjectsOfType(typeof(StraightEndlessGenerator)) as StraightEndlessGenerator[];
        currentSegmentPosition = startingGenerationZ;
        currentGenerationZ = startingGenerationZ;

    }
    public void MoveToNextSegment() {
        
        if (activeSegments.Count > 1) {
            // Needs at least two live segments; position is that segment's start Z plus its size,
            // its far end, e.g. -5080 with size 20 gives -5060.
            currentPlayerSegment = activeSegments.ElementAt(1);
            currentSegmentPosition = currentPlayerSegment.gameObject.transform.position.z + currentPlayerSegment.size;
        }
        SpawnSegment ((previousSegmentIdx + 1)%segmentPrefabList.Length);
        previousSegmentIdx++;

        //if end of generation list reached
        if ((previousSegmentIdx + 1) % segmentPrefabList.Length == 0) {
            if (OnGenerationListEOL != null) {
                OnGenerationListEOL();
            }
            // A new order is drawn for the next pass through the list.
            if (randomizedGeneration) {
                ShuffleSegments();
            }
        }

        // Checked after spawning, so the new segment counts toward the cap.
        if (activeSegments.Count >= generateAhead) {
            var deadSegment = activeSegments.Dequeue();
            Destroy(deadSegment.gameObject);
        }
        
        if (OnSegmentChange != null)
                OnSegmentChange();
    }

    public static float TrackX (int track) {
        if (numberOfTracks%2 == 0) {
            // Centres the lanes on X = 0: with 4 tracks, track 0 is -1.5 widths and track 3 is
            // +1.5; with 3, track 1 is 0.
            return -trackWidth*numberOfTracks/2 + trackWidth/2 + trackWidth*track;
        } else {
            return trackWidth*track - trackWidth*Mathf.FloorToInt(numberOfTracks/2f);            
        }
    }

    public static int XTrack (float x) {
        // Inverse of TrackX rounded to the nearest lane, e.g. -1.5 widths with 4 tracks gives 0;
        // results are not clamped to the track range.
        return Mathf.RoundToInt(x/trackWidth + (numberOfTracks - 1) / 2f);
    }
    #endregion
    
}
