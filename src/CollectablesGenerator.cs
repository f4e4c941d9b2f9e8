/*
 * Spawns collectables onto a chunk. For each configured Collectable it rolls against the
 * probability, picks a count between minOnChunk and maxOnChunk, and spreads that count over the
 * lanes, either as evenly spaced lines or at random z. When a ramp position is passed, items in
 * the ramp's lane and z range are raised to follow its slope. Awake caches the lane x positions
 * that Generate reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Collectable
{
    public GameObject prefab;

    /// <summary>
    /// A roll above this value skips the collectable for the chunk, so 1 always lets it spawn.
    /// </summary>
    [Range(0f, 1f)]
    public float probability;
    public int minOnChunk;
    public int maxOnChunk = 1;

    public bool generate = true;
    public string name = string.Empty;

    /// <summary>
    /// When set, each lane's share is laid out as a line spaced 2 units apart instead of at random
    /// z.
    /// </summary>
    public bool inRow;

    private Collectable()
    {
        if (minOnChunk > maxOnChunk)
        {
            minOnChunk = maxOnChunk;
        }
    }
}

public class CollectablesGenerator : SingletonBehaviour<CollectablesGenerator>
{
    public List<Collectable> collectables = new List<Collectable>();

    public int tracksCount = 4;
    private float[] tracksX;
    private Vector3 position;


    private int counter;
    private int spawnAmount;
    private int spawnCnt;

    private void Awake()
    {
        tracksX = new float[tracksCount];
        for (int i = 0; i < tracksCount; i++)
        {
            tracksX[i] = StraightEndlessGenerator.TrackX(i);
        }
    }

    public void Generate(float size, Transform parent, Vector2? rampPosition = null)
    {
        foreach (var collectable in collectables)
        {
            var rnd = UnityEngine.Random.Range(0f, 1f);

            if (!collectable.generate || rnd > collectable.probability)
            {

                continue;
            }

            // Integer Range with max + 1, so the count runs from minOnChunk to maxOnChunk
            // inclusive.
            spawnAmount = UnityEngine.Random.Range(collectable.minOnChunk, collectable.maxOnChunk + 1);

            if (spawnAmount == 0)
            {
                continue;
            }

            counter = 0;

            for (int i = 0; i < tracksCount; i++)
            {
                position = parent.position;
                position.x = tracksX[i];
                position.y = 0.3f;

                // The last lane takes whatever is left; earlier lanes may use up the whole count,
                // and then the loop ends before the later lanes.
                if (i == tracksCount - 1)
                {
                    spawnCnt = spawnAmount - counter;
                }
                else
                {
                    // With spawnAmount 12 a lane takes 3 to 4; with 6 it takes 1 to 6, never more
                    // than is left, and the loop stops once counter reaches spawnAmount.
                    spawnCnt = Mathf.Min(spawnAmount - counter, UnityEngine.Random.Range(spawnAmount / tracksCount, (spawnAmount>10? spawnAmount / 3 : spawnAmount) + 1));
                }

                if (collectable.inRow)
                {
                    // The line starts in the first half of the chunk and needs spawnCnt * 2 units.
                    var firstZPosition = UnityEngine.Random.Range(0f, size / 2f);

                    // An overflowing line is first moved back by half the excess, then shortened
                    // by half of what still overflows, in integer steps. Example: size 40, start
                    // 15.7 and 15 items: the start moves back 2 to 13.7, the line is still 3.7
                    // over, so spawnCnt drops to 14 and the line ends at 39.7. Trimmed items are
                    // not added to counter, so a later lane can take them.
                    if (firstZPosition + spawnCnt * 2 > size)
                    {
                        firstZPosition -= ((spawnCnt * 2 + (int)firstZPosition - (int)size) / 2) ;
                        if (firstZPosition < 0)
                        {
                            firstZPosition = 0;
                        }
                        if (firstZPosition+spawnCnt*2 > size)
                        {
                            spawnCnt -= ((spawnCnt * 2 + (int)firstZPosition - (int)size) / 2);
                        }
                    }

                    for (int j = 0; j < spawnCnt; j++)
                    {
                        var ramp = firstZPosition + j*2;
                        position.z = parent.position.z + ramp;
                        if (rampPosition.HasValue)
                        {
                            // rampPosition holds the ramp's lane in x and its z offset from the
                            // chunk start in y. Items from that offset to 10 units past it are
                            // lifted to |offset - rampY + 5| / 6, from about 0.83 at the ramp
                            // start to 2.5 at its end; all others stay at 0.3.
                            if (i == (int)rampPosition.Value.x && ramp <= rampPosition.Value.y + 10 && ramp >= rampPosition.Value.y)
                            {
                                position.y = Mathf.Abs(ramp - rampPosition.Value.y + 5) / 6f;
                            }
                            else
                            {
                                position.y =  0.3f;
                            }

                        }
                        GameObject collectableObject = (GameObject)Instantiate(collectable.prefab, position, collectable.prefab.transform.rotation);
                        collectableObject.transform.parent = parent;
                        // The prefab must carry a CollectableBehaviour, which is given its lane
                        // here.
                        collectableObject.GetComponent<CollectableBehaviour>().track = i;
                       

                        if (position.z > (parent.position.z + size))
                        {
                            Debug.Log("WAT?");
                        }
                        if (position.z < (parent.position.z))
                        {
                            Debug.Log("IMPOSIBRRUUU");
                        }
                    }
                }
                else
                {
                    for (int j = 0; j < spawnCnt; j++)
                    {
                        // Random z anywhere along the chunk, so items in the same lane may
                        // overlap.
                        var ramp = UnityEngine.Random.Range(0f, size);
                        position.z = parent.position.z + ramp;
                        if (rampPosition.HasValue)
                        {
                            if (i == (int)rampPosition.Value.x && ramp <= rampPosition.Value.y+10 && ramp >= rampPosition.Value.y)
                            {
                                position.y = Mathf.Abs(ramp - rampPosition.Value.y+5) / 6f;
                            }
                            else
                            {
                                position.y =  0.3f;
                            }

                        }
                        GameObject collectableObject = (GameObject)Instantiate(collectable.prefab, position, collectable.prefab.transform.rotation);
                        collectableObject.transform.parent = parent;
                        collectableObject.GetComponent<CollectableBehaviour>().track = i;

                        if (position.z > (parent.position.z + size))
                        {
                            Debug.Log("WAT2?");
                        }
                    }
                }

                counter += spawnCnt;
                if (counter >= spawnAmount)
                {
                    break;
                }
            }
        }
    }
}
