/*
 * Keeps police cars around the player. Start places one car 15 units ahead, and a coroutine then
 * adds further cars 80 units ahead. Each car goes into a lane other than the player's, is recorded
 * in activePolice, and has its collider off for about 1.78 seconds after it spawns.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PoliceManager : SingletonBehaviour<PoliceManager>
{
    public GameObject[] policePrafabs;

    public List<GameObject> activePolice = new List<GameObject>();

    /// <summary>
    /// Spawner adds no car while activePolice holds this many.
    /// </summary>
    public int maxPolice = 3;

    void Start()
    {
        SpawnPolice(true);
        StartCoroutine(Spawner());

    }

    private void SpawnPolice(bool startSpawn)
    {
        var position = GameManager.instance.playerTransform.position;

        int[] tracs = new int[] { 0, 1, 2, 3 };
        bool upDn = false;
        // Filtering out the player's lane leaves three lanes, and Range(0, 3) picks one of them.
        int randomTrack = tracs.Where(a => a != GameManager.instance.playerCarBehaviour.currentTrack).ToArray()[Random.Range(0, tracs.Length-1)];

        position.x = StraightEndlessGenerator.TrackX(randomTrack);

        if (startSpawn)
        {
            position.z += 15f;
        }
        else
        {
            upDn = Random.Range(0, 2) == 0;
            position.z += 80f;
        }
        position.y = 0f;

         GameObject obj = (GameObject)Instantiate(policePrafabs[Random.Range(0, policePrafabs.Length)], position, Quaternion.identity);

        obj.GetComponent<PoliceBehaviour>().currentTrack = randomTrack;
        activePolice.Add(obj);
        
        // The collider stays off until ReEnableCollider turns it back on, so a new car cannot
        // collide straight away.
        obj.collider.enabled = false;
        StartCoroutine(ReEnableCollider(obj));
    }

    private IEnumerator Spawner()
    {
        while (true)
        {
            // Waits 3 to 6 seconds between attempts and adds a car only while fewer than maxPolice
            // are active and the player is alive, so the chase goes on after a respawn.
            yield return new WaitForSeconds(Random.Range(3f, 6f));
            if (activePolice.Count < maxPolice && !GameManager.instance.playerCarBehaviour.dead)
            {
                SpawnPolice(false);
            }
        }
    }

    private IEnumerator ReEnableCollider(GameObject police)
    {
        yield return new WaitForSeconds(1.7777f);
        police.collider.enabled = true;
    }
}
