/*
 * Maps the first touch to car controls: a sideways drag moves the player's car one track, a fast
 * downward drag brakes, and each touch acts once.
 */
using UnityEngine;

public class PlayerInput : SingletonBehaviour<PlayerInput>
{
    /// <summary>
    /// Latch that allows one action per touch, until that touch ends.
    /// </summary>
    private bool trackChanged = false;
    public bool braking = false;

    private CarBehaviour carBehaviour
    {
        get { return GameManager.instance.playerCarBehaviour; }
    }

    private void Update()
    {
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).deltaPosition.y < -20f && !this.braking)
            {
                this.braking = true;
                // Also blocks the sideways check below, so a brake swipe never changes track.
                this.trackChanged = true;
            }
            if (!this.trackChanged)
            {
                if (Input.GetTouch(0).deltaPosition.x > 0f)
                {
                    this.carBehaviour.ChangeTrack(1, false);
                    this.trackChanged = true;
                }
                else if (Input.GetTouch(0).deltaPosition.x < -0f)
                {
                    this.carBehaviour.ChangeTrack(-1, false);
                    this.trackChanged = true;
                }
            }
        }

        if (Input.touchCount > 0)
        {
            // Braking lasts only while the finger stays down.
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                this.trackChanged = false;
                this.braking = false;
            }
        }
    }
}
