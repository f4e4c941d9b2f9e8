/*
 * Random and vector helpers sharing one static Random: draws that skip excluded values, an
 * in-place array shuffle, enum picks, a non-negative modulo and projections.
 */
using UnityEngine;
using System.Collections;

using System;
using System.Linq;

public static class GnatMisc {
    public static System.Random random = new System.Random ();

    public static int NextExcluding (this System.Random rand, int maxValue, int excluding) {
        // Draws from 0 to maxValue-2, then shifts values at or above excluding up by one; e.g.
        // maxValue 5, excluding 2: draws 0..3 map to 0,1,3,4.
        int value = rand.Next(maxValue - 1);
        if (value >= excluding) {
            value ++;
        }
        return value;
    }

    public static int NextExcluding (this System.Random rand, int maxValue, System.Collections.Generic.IEnumerable<int> excluding) {
        // The draw range shrinks by the number of excluded values. Each excluded value at or below
        // the result, in rising order, steps it up by one.
        int value = rand.Next(maxValue - excluding.Count());
        foreach (int skipped in excluding.OrderBy(e => e)) {
            if (value >= skipped) {
                value ++;
            }
        }
        return value;
    }

    public static System.Collections.Generic.IEnumerable<T> RandomPermutation<T> (System.Collections.Generic.IEnumerable<T> sequence) {
        T[] retArray = sequence.ToArray();


        for (int i = 0; i < retArray.Length - 1; i += 1) {
            
            // The partner index is always later than i, never i itself; the shuffled array itself
            // is returned, so callers can cast the result back to T[].
            int swapIndex = GnatMisc.random.Next(i + 1, retArray.Length);
            
            T temp = retArray[i];
            retArray[i] = retArray[swapIndex];
            retArray[swapIndex] = temp;
        }

        return retArray;
    }


    // picks a random value of the given enum type
    static public T RandomEnumValue<T>() {
        Array enumValues = System.Enum.GetValues(typeof(T));
        return (T)enumValues.GetValue(random.Next(enumValues.Length));
    }


    public static int mod (int x, int m) {
        int r = x%m;
        // C# % keeps the sign of x, so a negative remainder is shifted up, e.g. mod(-1, 4): -1
        // becomes 3.
        return r<0 ? r+m : r;
    }

    public static Vector3 ProjectOntoPlane(this Vector3 vec, Vector3 planeNormal) {
        // Subtracts the component along the normal; the result lies in the plane only when
        // planeNormal has unit length.
        return vec - Vector3.Dot(vec, planeNormal) * planeNormal;
    }

    public static Vector3 Project (this Vector3 vec, Vector3 targetVec) {
        return Vector3.Project(vec, targetVec);
    }
}
