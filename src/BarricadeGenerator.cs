/*
 * Places a police roadblock on a chunk at most once per cooldown: two cars on a near row and two
 * on a far row, so each of the four lanes gets exactly one car, plus fences before and beyond
 * them. Generate returns true only when it placed a roadblock, and every piece is parented to the
 * chunk.
 */
using System.Linq;
using UnityEngine;

public class BarricadeGenerator : SingletonBehaviour<BarricadeGenerator>
{
    public GameObject policePrefab;
    public GameObject[] fencePrefab;
    Vector3 position;
    public float gap = 20;
    public float fenceGap = 10;
    Vector3 fencePosition;
    Quaternion rotation;

    Collider[] colliders;

    float lastTime;
    float timeOffset = 5f;

    public bool Generate(Transform chunk, float chunkSize)//ALL LANES
    {
        // lastTime starts at 0 and timeOffset at 5, so the first roadblock can come after 5
        // seconds of game time.
        if (lastTime + timeOffset <= Time.time)
        {
            lastTime = Time.time;
            // Integer Random.Range excludes the top, so the next wait is 30 to 44 seconds.
            timeOffset = Random.Range(30, 45);
            int[] tracs = new int[] { 0, 1, 2, 3 };
            // Lane values equal their indices, so this draws a lane to drop. Example: dropping 1
            // leaves {0,2,3}, index 2 then removes 3, giving a first row of {0,2} and a second row
            // of {1,3}.
            int randomTrack = Random.Range(0, tracs.Length);
            int[] firstRowTracks = tracs.Where(a => a != randomTrack).ToArray();
            randomTrack = Random.Range(0, firstRowTracks.Length);
            firstRowTracks = firstRowTracks.Where(a => a != firstRowTracks[randomTrack]).ToArray();
            int[] secondRowTracks = tracs.Where(u => !firstRowTracks.Any(i => i == u)).ToArray();

            // Destroys objects on layer 11 within 40 units of position, which at this point still
            // holds the last car placed by the previous roadblock, or the origin on the first run.
            colliders = Physics.OverlapSphere(position, 40, 1 << 11);
            foreach (Collider col in colliders)
            {
                Destroy(col.gameObject);
            }

            for (int i = 0; i < tracs.Length; i++)
            {
                position = chunk.position;
                // First-row cars sit 4 units into the chunk, second-row cars gap + 4, which is 24
                // with the default gap.
                position.z += (i < 2 ? 4 : gap + 4);
                if (i < 2)
                {
                    position.x = StraightEndlessGenerator.TrackX(firstRowTracks[i % 2]);
                    rotation = firstRowTracks[i % 2] % 2 == 1 ? Quaternion.Euler(0, -110, 0) : Quaternion.Euler(0, 110, 0);
                    fencePosition = position;
                    // With the defaults this fence lands at chunk z - 10; fencePrefab needs at
                    // least two entries because index 0 or 1 is drawn.
                    fencePosition.z -= (fenceGap + 4);
                    GameObject fenceObject = (GameObject)Instantiate(fencePrefab[Random.Range(0, 2)], fencePosition, fencePrefab[0].transform.rotation);
                    fenceObject.transform.parent = chunk;

                }
                else
                {
                    position.x = StraightEndlessGenerator.TrackX(secondRowTracks[i % 2]);
                    rotation = secondRowTracks[i % 2] % 2 == 1 ? Quaternion.Euler(0, -110, 0) : Quaternion.Euler(0, 110, 0);
                }
                GameObject obj = (GameObject)Instantiate(policePrefab, position, rotation);
                obj.transform.parent = chunk;
            }

            // Runs for i = 0 and 2, each with a 70% chance of fencing lanes 0 and 1, then 2 and 3,
            // at 6 units up and 4 + fenceGap past the last second-row car (chunk z + 38 with the
            // defaults).
            for (int i = 0; i < 3; i += 2)
            {
                if (Random.Range(0f, 1f) < 0.7f)
                {
                    fencePosition = position;
                    fencePosition.y = 6;
                    fencePosition.z += (4 + fenceGap);
                    fencePosition.x = StraightEndlessGenerator.TrackX(i);
                    GameObject fenceObject = (GameObject)Instantiate(fencePrefab[Random.Range(0, 2)], fencePosition, fencePrefab[0].transform.rotation);
                    fenceObject.transform.parent = chunk;
                    fencePosition.x = StraightEndlessGenerator.TrackX(i + 1);
                    GameObject fenceObject2 = (GameObject)Instantiate(fencePrefab[Random.Range(0, 2)], fencePosition, fencePrefab[0].transform.rotation);
                    fenceObject2.transform.parent = chunk;
                }
            }
            return true;
        }
        else
        {
            return false;
        }
    }
}
