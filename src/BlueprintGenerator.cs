/*
 * Holds hand-built layouts of pickups and hazards and instantiates one layout onto a chunk when
 * asked. Each layout is a list of entries giving a lane, a row and a type. Awake caches the lane x
 * positions and fills BlueprintList. listOfObjects.Generate reads those cached lanes through
 * BlueprintGenerator.instance, so layouts can only be generated after this singleton's Awake has
 * run.
 */
using System.Collections.Generic;
using UnityEngine;

public class BlueprintGenerator : SingletonBehaviour<BlueprintGenerator>
{
    /// <summary>
    /// Each value is cast to int to index objPrefabs, so the prefab array must follow this order.
    /// </summary>
    public enum obj { RAMP,CASH,BIG_CASH,FUEL,NITRO, MULTI,MAGNES,FATGUY,BARRCAD,OBSTACLE};
    public GameObject[] objPrefabs;
    /// <summary>
    /// One layout entry: x is a lane index into tracksX and y is a row of the chunk, which Generate
    /// divides into four; extraValue asks for a line of extra copies of pickup types.
    /// </summary>
    public class singleObject
    {
        public obj myType;
        public int x, y;
        public bool extraValue;
        public singleObject(int sX, int sY, obj sType, bool sVal)
        {
            x = sX;
            y = sY;
            myType = sType;
            extraValue = sVal;
        }
    }
    public class listOfObjects
    {
        public List<singleObject> li = new List<singleObject>();
        Vector3 ubPosition = Vector3.zero;
        Quaternion ubRotation = Quaternion.identity;
        public void setObj(int x,int y, obj oType, bool val)
        {
            li.Add(new singleObject(x, y, oType,val));
        }
        public void setObj(int x, int y, obj oType)
        {
            setObj(x, y, oType, false);
        }
        public void printValues()
        {
            
        }
        public void Generate(Transform chunk,float chunksize)
        {
            // An entry sits in the middle of its row. Example: a chunksize of 40 gives rows of 10,
            // so y = 2 lands 5 + 20 = 25 units into the chunk.
            float singleLength = chunksize / 4;
            GameObject OB;
            foreach (singleObject O in li)
            {
                ubPosition.x = BlueprintGenerator.instance.tracksX[O.x];
                ubPosition.y = chunk.position.y;
                ubPosition.z = chunk.position.z + (singleLength / 2) + (singleLength * O.y);
                // ubPosition and ubRotation are fields reused across entries, so the rotation is
                // reset here and each position axis is rewritten above.
                ubRotation = Quaternion.identity;
                switch (O.myType)
                {
                    case (obj.CASH):
                    case (obj.BIG_CASH):
                    case (obj.FUEL):
                    case (obj.NITRO):
                    case (obj.MAGNES):
                        ubPosition.y += 0.2f;
                        ubRotation = Quaternion.Euler(-90, 0, 0);
                        // With extraValue the pickup gets seven more copies 1 to 7 units further
                        // along z, which makes a line of eight together with the one placed after
                        // the switch.
                        if (O.extraValue)
                        {
                            Vector3 chnk=ubPosition;
                            for(int p=1;p<8;p++)
                            {
                                chnk.z = ubPosition.z + p;
                                OB = (GameObject)Instantiate(BlueprintGenerator.instance.objPrefabs[(int)O.myType], chnk, ubRotation);
                                OB.transform.parent = chunk;
                            }
                        }
                        break;
                    case (obj.MULTI):
                        ubPosition.y += 0.2f;
                        break;
                    case (obj.RAMP):
                        // Ramps are pulled 3 units back from the row centre.
                        ubPosition.z -= 3;
                        break;
                    default:
                        break;
                }
                OB = (GameObject)Instantiate(BlueprintGenerator.instance.objPrefabs[(int)O.myType], ubPosition, ubRotation);
                // FATGUY objects are left at the scene root instead of under the chunk, so they do
                // not follow the chunk's transform.
                if (O.myType != obj.FATGUY)
                {
                    OB.transform.parent = chunk;
                }
            }
        }
    }
    /// <summary>
    /// Lane x positions cached in Awake; the field is private, but the nested listOfObjects reads
    /// it through instance.
    /// </summary>
    float[] tracksX;
    /// <summary>
    /// Layouts stay in the order Awake adds them, so a given index always picks the same layout.
    /// </summary>
    public List<listOfObjects> BlueprintList = new List<listOfObjects>();
    private void Awake()
    {
        tracksX = new float[StraightEndlessGenerator.numberOfTracks];
        for (int i = 0; i < StraightEndlessGenerator.numberOfTracks; i++)
        {
            tracksX[i] = StraightEndlessGenerator.TrackX(i);
        }

        BlueprintList.Add(new listOfObjects());//0
        //składane poprzez x,y oraz to co generujemy
        BlueprintList[BlueprintList.Count - 1].setObj(0, 1, obj.OBSTACLE);
        BlueprintList[BlueprintList.Count - 1].setObj(3, 3, obj.OBSTACLE);

        BlueprintList.Add(new listOfObjects());//1
        BlueprintList[BlueprintList.Count - 1].setObj(2, 2, obj.NITRO);
        BlueprintList[BlueprintList.Count - 1].setObj(3, 0, obj.OBSTACLE);

        BlueprintList.Add(new listOfObjects());//2
        BlueprintList[BlueprintList.Count - 1].setObj(0, 2, obj.NITRO);
        BlueprintList[BlueprintList.Count - 1].setObj(2, 0, obj.OBSTACLE);

        BlueprintList.Add(new listOfObjects());//3
        BlueprintList[BlueprintList.Count - 1].setObj(0, 2, obj.CASH,true);
        BlueprintList[BlueprintList.Count - 1].setObj(2, 0, obj.CASH,true);

        BlueprintList.Add(new listOfObjects());//4
        BlueprintList[BlueprintList.Count - 1].setObj(0, 0, obj.CASH, true);

        BlueprintList.Add(new listOfObjects());//5
        BlueprintList[BlueprintList.Count - 1].setObj(3, 0, obj.CASH, true);
        // Layout 5 pairs a line of cash in lane 3 with a fat guy two rows further along the same
        // lane.
        BlueprintList[BlueprintList.Count - 1].setObj(3, 2, obj.FATGUY); 

        BlueprintList.Add(new listOfObjects());//6
        BlueprintList[BlueprintList.Count - 1].setObj(0, 1, obj.CASH);
        BlueprintList[BlueprintList.Count - 1].setObj(1, 1, obj.CASH);
        BlueprintList[BlueprintList.Count - 1].setObj(2, 1, obj.BIG_CASH);
        BlueprintList[BlueprintList.Count - 1].setObj(3, 1, obj.CASH);
        BlueprintList[BlueprintList.Count - 1].setObj(0, 2, obj.FATGUY);

        BlueprintList.Add(new listOfObjects());//7
        BlueprintList[BlueprintList.Count - 1].setObj(0, 1, obj.CASH);
        BlueprintList[BlueprintList.Count - 1].setObj(1, 1, obj.BIG_CASH);
        BlueprintList[BlueprintList.Count - 1].setObj(2, 1, obj.CASH);
        BlueprintList[BlueprintList.Count - 1].setObj(3, 1, obj.CASH);
        BlueprintList[BlueprintList.Count - 1].setObj(3, 2, obj.FATGUY);

       
    }
    private void Start()
    {
    }
	private void Update ()
    {
	}
}
