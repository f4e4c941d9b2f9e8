/*
 * With the given probability, puts one obstacle at a random z on the chunk, in either the first or
 * the last lane with equal odds, parented to the chunk.
 */
using UnityEngine;

public class ObstacleGenerator : SingletonBehaviour<ObstacleGenerator>
{
    public GameObject obstaclePrefab;

    [Range(0f, 1f)]
    public float probability = 0.2f;


    public void Generate(Transform chunk, float chunkSize)
    {
        var rnd = Random.Range(0f, 1f);

        if (rnd <= probability)
        {

            var track = Random.Range(0, 2);

            var position = chunk.position;
            position.z += Random.Range(0f, chunkSize);
            position.x = StraightEndlessGenerator.TrackX(track == 0 ? 0 : StraightEndlessGenerator.numberOfTracks - 1);


            GameObject obstacle = (GameObject)Instantiate(obstaclePrefab, position, Quaternion.identity);
            obstacle.transform.parent = chunk;

        }
    }
}
