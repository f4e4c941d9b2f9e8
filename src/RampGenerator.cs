/*
 * With the given probability, places one ramp in a random lane within the middle 40% of the chunk.
 * It reports the ramp through rampPosition as (lane, z offset), the shape
 * CollectablesGenerator.Generate reads; with no ramp the value is left as passed in.
 */
using UnityEngine;

public class RampGenerator : SingletonBehaviour<RampGenerator>
{
    public GameObject rampPrefab;

    Vector3 position;

    public float probability = 0.5f;

    public void GenerateRamp(Transform chunk, float chunkSize, ref Vector2? rampPosition)
    {
        var rnd = Random.Range(0f, 1f);

        if (rnd <= probability)
        {
            int track = Random.Range(0, StraightEndlessGenerator.numberOfTracks);

            // Example: a chunkSize of 50 gives an offset from 15 to 35.
            float position_z = Random.Range(chunkSize * 0.3f, chunkSize - chunkSize * 0.3f);

            position = chunk.position;
            position.x = StraightEndlessGenerator.TrackX(track);
            position.y = 0f;
            position.z += position_z;

            GameObject ramp = (GameObject)Instantiate(rampPrefab, position, Quaternion.identity);
            ramp.transform.parent = chunk;

            rampPosition = new Vector2(track, position_z);
        }
    }
}
