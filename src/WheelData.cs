/*
 * Holds a wheel's transform and last skidmark value, starting at -1.
 */
using UnityEngine;
using System;

public class WheelData
{
  public Transform position;
  public Int32 lastSkidmark = -1;
}
