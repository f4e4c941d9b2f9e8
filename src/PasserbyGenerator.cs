/*
 * With the given probability, spawns one passerby at a random z on the chunk, 5 units right of the
 * chunk's x when moveLeft is set and 5 units left otherwise, and returns whether it did so.
 */
using UnityEngine;

public class PasserbyGenerator : SingletonBehaviour<PasserbyGenerator>
{
    public PasserbyBehaviour passerbyPrefab;
    public Material[] fatGuyMaterials;

    Vector3 position;

    public float probability = 0.1f;

    public bool Generate(Transform chunk, float chunkSize)
    {
        var rnd = Random.Range(0f, 1f);

        if (rnd <= probability)
        {
            bool moveLeftDir = Random.Range(0f, 1f) > 0.5;
            position = chunk.position;

            if (moveLeftDir)
            {
                position.x += 5f;
            }
            else
            {
                position.x -= 5f;
            }

            position.z += Random.Range(0f, chunkSize);

            // The flag is written on the prefab itself before Instantiate, so the clone copies it;
            // the passerby is not parented to the chunk.
            passerbyPrefab.moveLeft = moveLeftDir;

            Instantiate(passerbyPrefab.gameObject, position, Quaternion.identity);
            return true;
        }
        return false;
    }
}
