/*
 * Drives a police car that runs on discrete lanes beside the player, moving forward at the game
 * speed times its own multiplier and easing sideways to its lane centre each physics step.
 * LateUpdate scans nearby colliders to leave a blocked lane, or to step toward the player when the
 * CheckWhereIsPlayer coroutine asks. The resulting blocked flag slows the car through
 * CalculateSpeedReference. Ramp triggers start the jump run by Jumping. Most non-ground hits, an
 * off-centre ramp or falling 80 units behind the player call Die, which unregisters the car and
 * destroys it two seconds later.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System;

public class PoliceBehaviour : MonoBehaviour {

	private Transform _transform;
	private Rigidbody _rigidbody;

	public int currentTrack = 2;
	public float strafeSpeed = 3.5f;
	public float yRotationFactor = 2.75f;
	public float zRotationFactor = 3.5f;
	public float speedMultipler = 1.0f;
	public float gravitationPower = 0.3f;

	private float currentStrafeVelocity;
	private float previousStrafeVelocity;
	private float strafeVelocityChange;
	private float smoothedStrafeVelocityChange;
	private float smoothedStrafeVelocityChangeVelocity;
	private float xRotationVelocity;
	public float speed;
	private Transform speedRefernce;
	public bool dead;

	private float yEnergy;
	private float energyMemory;
	private float zPositionMemory;
	private Vector3 jumpPosition;
	private float temporaryGravity;
	private float yPosytionMemory;
	public bool alignYPosition;
	public bool blocked;
	private Collider[] colliders;
	private int turnDirection;
	private int playerDirection;
	private bool forcedTurn;

	private Transform player {
		get { return GameManager.instance.playerTransform; }
	}

	private CarBehaviour playerBehaviour {
		get { return GameManager.instance.playerCarBehaviour; }
	}

	void Awake () {
		_transform = transform;
		_rigidbody  = rigidbody;
	}

	void Start () {
		speedRefernce = player;
		StartCoroutine(CheckWhereIsPlayer());
		rigidbody.mass = 100f;
	}

	public void ChangeTrack (int direction) {
		// Mathf.Sign returns 1 for zero, so a direction of 0 also moves one lane up; with five
		// lanes, track 4 plus +1 stays 4.
		currentTrack = Mathf.Clamp(currentTrack + (int)Mathf.Sign(direction), 0, StraightEndlessGenerator.numberOfTracks - 1);
	}

	void Jumping () {
		if (alignYPosition == false) {
			// On the ground, the jump strength comes from forward travel since the last step: 0.6
			// units gives 0.15, kept within 0.14–0.17.
			yEnergy = Mathf.Clamp((_transform.position.z - zPositionMemory) / 4f, 0.14f, 0.17f);
		}
		if (alignYPosition == true) {
			jumpPosition = _transform.position;
			jumpPosition.y = Mathf.Clamp(_transform.position.y + yEnergy, 0.0f, 1000);
			yEnergy -= Time.fixedDeltaTime * temporaryGravity * 1.3f; 
			_transform.position = jumpPosition;
			if (yEnergy>0) {
				_transform.rotation = Quaternion.Euler(-30, 0, 0);
				yPosytionMemory = this.transform.position.y;
			}

			if (yEnergy < 0) {
				// While falling, gravity grows by 2·fixedDeltaTime of itself each step, which is
				// 4% at a 0.02 s step.
				temporaryGravity += temporaryGravity * Time.fixedDeltaTime * 2f;
				// Pitch shrinks from -30 toward 0 as height drops relative to the last height
				// reached while rising.
				_transform.rotation = Quaternion.Euler(-(_transform.position.y / yPosytionMemory) * 30, 0, 0);
			}
			// Landing snaps y to 0 and makes the collider solid again.
			if (this.transform.position.y <= 0) {
				alignYPosition = false;
				_transform.position = new Vector3(this.transform.position.x, 0, this.transform.position.z);
				this.collider.isTrigger = false;
			}
		}
	}

	void FixedUpdate () {
		if (dead) { return; }

		// Jumping runs before the move, and CalculateDesiredPosition leaves y alone while
		// airborne.
		Jumping();

		_rigidbody.MovePosition(CalculateDesiredPosition());
		_rigidbody.MoveRotation(CalculateDesiredRotation());
		// Read by the next Jumping call to measure forward travel.
		zPositionMemory = transform.position.z;
	}

	void LateUpdate () {
		if (speedRefernce == null) { speedRefernce = GameManager.instance.playerTransform; }

		CalculateSpeedReference();

		// No lane decisions are made while airborne.
		if (alignYPosition) { return; }
		// Lanes are re-evaluated only within 0.2 of the lane centre, so a lane change in progress
		// is not re-decided.
		if (Mathf.Abs(_transform.position.x - StraightEndlessGenerator.TrackX(currentTrack)) <= 0.2f) {
			// Colliders within 14 units, filtered by a layer mask; the checks below count only
			// those not more than 5 units behind.
			colliders = Physics.OverlapSphere(_transform.position, 14f, 4096 + 2048);
			// if police just cross behind player, move back to player

			if (forcedTurn) {
				// A forced turn moves toward the player only if that lane is clear; the request is
				// consumed either way.
				if (colliders.Any(a => (Mathf.Abs(a.transform.position.x - StraightEndlessGenerator.TrackX(currentTrack + playerDirection)) <= 0.2f) && a.transform.position.z > _transform.position.z - 5) == false) {
					ChangeTrack(playerDirection);
					blocked = false;
				}
				forcedTurn = false;
			}

			// if is blocked
			else if (colliders.Any(a => (Mathf.Abs(a.transform.position.x - _transform.position.x) <= 0.2f) && a.transform.position.z > _transform.position.z - 5 && a.gameObject != this.gameObject)) {

				// Excluding distant tracks gives 0 for the same lane or two or more away, and ±1
				// only when the player is adjacent.
				playerDirection = PlayerDirection(true);

				// if player is on our track
				if (playerDirection == 0) {
					// Range(0, 2) yields 0 or 1, giving -1 or +1.
					turnDirection = UnityEngine.Random.Range(0, 2) * 2 - 1;

					// if next track is blocked
					if (colliders.Any(a => (Mathf.Abs(a.transform.position.x - StraightEndlessGenerator.TrackX(currentTrack + turnDirection)) <= 0.2f) && a.transform.position.z > _transform.position.z - 5) == true) {
						// change direction
						turnDirection *= -1;

						// check if other one is blocked
						if (colliders.Any(a => (Mathf.Abs(a.transform.position.x - StraightEndlessGenerator.TrackX(currentTrack + turnDirection)) <= 0.2f) && a.transform.position.z > _transform.position.z - 5) == true) {
							blocked = true;
						} else {
							blocked = false;
						}
					} else {
						blocked = false;
					}

					// if direction is out of tracks, redo
					if (currentTrack == StraightEndlessGenerator.numberOfTracks - 1 && turnDirection > 0 || currentTrack == 0 && turnDirection < 0) {
						// At an edge lane the only legal direction is inward.
						turnDirection *= -1;
						// The inner lane, the only one left, is checked too.
						blocked = colliders.Any(a => (Mathf.Abs(a.transform.position.x - StraightEndlessGenerator.TrackX(currentTrack + turnDirection)) <= 0.2f) && a.transform.position.z > _transform.position.z - 5);
					}
				}

				// check if other side is blocked
				else {
					// With the player adjacent, the car tries the lane on the far side from the
					// player.
					turnDirection = -playerDirection;

					if (currentTrack == StraightEndlessGenerator.numberOfTracks - 1 && turnDirection > 0 || currentTrack == 0 && turnDirection < 0) {
						blocked = true;
					} else if (colliders.Any(a => (Mathf.Abs(a.transform.position.x - StraightEndlessGenerator.TrackX(currentTrack + turnDirection)) <= 0.2f) && a.transform.position.z > _transform.position.z - 5) == true) {
						blocked = true;
					} else {
						blocked = false;
					}
				}

				// but only if it wont cause collision, or its blocked
				if (!blocked) {
					ChangeTrack(turnDirection);
				}
			} else {
				// A clear lane ahead lifts the slowdown in CalculateSpeedReference.
				blocked = false;
			}
		}

		// Cars left more than 80 units behind are removed.
		if (_transform.position.z < player.position.z - 80f) {
			Die();
		}
	}

	int PlayerDirection (bool exludeTracks) {
		// Player on track 4 and police on 2 gives 2, turned into 0 when excluding tracks and into
		// 1 otherwise.
		int dir = playerBehaviour.currentTrack - currentTrack;

		if (Mathf.Abs(dir) > 1 && exludeTracks) {
			dir = 0;
		} else {
			dir = Mathf.Clamp(dir, -1, 1);
		}

		return dir;
	}


	void CalculateSpeedReference () {
		if (playerBehaviour.speedMultipler < 0.9f) {
			if (blocked) {
				speedMultipler = Mathf.Lerp(speedMultipler, 0.4f, Time.deltaTime * 6f);
			} else {
				speedMultipler = Mathf.Lerp(speedMultipler, playerBehaviour.speedMultipler, Time.deltaTime * 4f);
			}
		} else if (blocked) {
			speedMultipler = Mathf.Lerp(speedMultipler, 0.6f, Time.deltaTime * 6f);
		} else {
			// Free and at normal speed, the multiplier follows the gap: 1 unit ahead of the player
			// gives 1.0, level or behind gives 1.2, and 1.4 or more ahead gives 0.6.
			speedMultipler = Mathf.Clamp(speedRefernce.position.z - transform.position.z + 2f, 0.6f, 1.2f);
		}
	}

	IEnumerator CheckWhereIsPlayer () {
		// Every 1.5–3 s, if the player is not adjacent, records the clamped direction toward them
		// and asks LateUpdate for a forced turn.
		while (!dead) {
			if (PlayerDirection(true) == 0) {
				playerDirection = PlayerDirection(false);
				forcedTurn = true;
			}
			yield return new WaitForSeconds(UnityEngine.Random.Range(1.5f, 3.0f));
		}
	}

	Vector3 CalculateDesiredPosition () {
		Vector3 rigidbodyPosition = _rigidbody.position;
		// Smooth time 1/strafeSpeed (about 0.29 s at 3.5) with at most 12.5 units per second
		// sideways.
		rigidbodyPosition.x = Mathf.SmoothDamp(_rigidbody.position.x, StraightEndlessGenerator.TrackX(currentTrack), 
			ref currentStrafeVelocity, 1/strafeSpeed, 12.5f, Time.fixedDeltaTime);
		rigidbodyPosition.z = _rigidbody.position.z + GameManager.instance.speed * speedMultipler * GameManager.instance.speedMultiplier * Time.fixedDeltaTime;

		speed = GameManager.instance.speed * speedMultipler * GameManager.instance.speedMultiplier;

		// Reduced to -1, 0 or +1: a drop in strafe velocity over 0.1 in one step gives -1, a rise
		// gives +1; it drives the roll in CalculateDesiredRotation.
		strafeVelocityChange = previousStrafeVelocity - currentStrafeVelocity;
		if (strafeVelocityChange > 0.1f) {
			strafeVelocityChange = -1f;
		} else if (strafeVelocityChange < -0.1f) {
			strafeVelocityChange = 1f;
		} else {
			strafeVelocityChange = 0f;
		}

		previousStrafeVelocity = currentStrafeVelocity;
		if (alignYPosition == false) {
			rigidbodyPosition.y = 0;
		}
		return rigidbodyPosition;
	}
	Quaternion CalculateDesiredRotation () {
		Vector3 rigidbodyEulerAngles = _rigidbody.rotation.eulerAngles;
		rigidbodyEulerAngles.x = 0f;
		// Eases pitch back to level, undoing jump pitch over time.
		rigidbodyEulerAngles = Quaternion.Slerp(_rigidbody.rotation, Quaternion.Euler(rigidbodyEulerAngles), Time.fixedDeltaTime * 2f).eulerAngles;
		// Yaw follows the sideways velocity, and roll follows the smoothed velocity change.
		rigidbodyEulerAngles.y = currentStrafeVelocity * yRotationFactor;
		smoothedStrafeVelocityChange = Mathf.SmoothDamp(smoothedStrafeVelocityChange, strafeVelocityChange, ref smoothedStrafeVelocityChangeVelocity, 0.5f/strafeSpeed);
		rigidbodyEulerAngles.z = smoothedStrafeVelocityChange * zRotationFactor;
		return Quaternion.Euler(rigidbodyEulerAngles);
	}

	void OnTriggerEnter (Collider other) {
		if (other.transform.tag == "Ramp") {
			// Only a car within half a track width of the ramp centre jumps; an off-centre car
			// dies.
			if (this.transform.position.x < other.transform.position.x + (StraightEndlessGenerator.trackWidth / 2f)) {
				if (this.transform.position.x > other.transform.position.x - (StraightEndlessGenerator.trackWidth / 2f)) {
					// Entering a ramp while still airborne restores the energy saved at the
					// previous ramp entry.
					if (alignYPosition == true) {
						yEnergy = energyMemory;
					}
					energyMemory = yEnergy;
					// The collider is a trigger during flight until Jumping lands the car.
					this.collider.isTrigger = true;
					temporaryGravity = gravitationPower;
					alignYPosition = true;
					return;
				}
			}
			Die();
		}
	}

	void OnCollisionEnter (Collision other) {
		if (other.gameObject.layer != LayerMask.NameToLayer("Ground") && dead == false) {
			// Hits from the player, passers-by (checked on the root) and fences do not kill the
			// car.
			if (!other.gameObject.CompareTag("Player") && !other.transform.root.CompareTag("Passerby") && !other.transform.CompareTag("Fence")) {
				Die();
			}
		}
	}
	public void Die () {
		dead = true;

		// Frees the body to fall under physics; dead also stops FixedUpdate and ends the coroutine
		// loop.
		rigidbody.constraints = RigidbodyConstraints.None;
		rigidbody.useGravity = true;
		transform.position = new Vector3(transform.position.x, -0.2f, transform.position.z);

		// Unregistered at once so PoliceManager no longer counts it, though the object lives two
		// more seconds.
		PoliceManager.instance.activePolice.Remove(gameObject);
		StartCoroutine(DelayedDeath());
	}

	IEnumerator DelayedDeath () {
		yield return new WaitForSeconds(2f);
		Destroy(this.gameObject);
	}

	void OnDrawGizmos () {
		if (Application.isPlaying) {
			Gizmos.DrawWireSphere(_transform.position, 3f);
		}
	}
}
