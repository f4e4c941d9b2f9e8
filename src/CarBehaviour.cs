/*
 * Drives the player's car through a lane-based endless run. Each frame, Update advances distance,
 * sets the speed factor from nitro and braking, fills or drains the busted meter from two side
 * sensors, burns fuel and ends the run on empty fuel or a full meter. FixedUpdate runs the jump
 * arc, ticks the magnet timer and moves the rigidbody toward the target lane and forward by speed,
 * with yaw and roll taken from strafe velocity. Trigger and collision handlers start jumps from
 * ramps and choose between a fatal head-on crash and a side scrape. The dead flag they set stops
 * both update loops.
 */
using UnityEngine;

public class CarBehaviour : MonoBehaviour {
  public Transform shadow;
  public float fuel;

  #region Energy

  public float speed;
  public float nitroTime;
  /// <summary>
  /// Fraction of nitro left, from 0 to 1: nitroTime 1.5 with maxNitroTime 3 gives 0.5. It reads 0
  /// once the timer reaches or passes zero, because Update can take it slightly negative.
  /// </summary>
  public float nitroLeft {
    get {
      return this.nitroTime > 0 ? this.nitroTime / GameManager.instance.maxNitroTime : 0;
    }
  }

  private float magnetTime;
  public bool magnet;

  public float magnetLeft {
    get {
      return this.magnetTime > 0
          ? this.magnetTime / GameManager.instance.maxMagnetTime
          : 0;
    }
  }

  #endregion

  public GameObject sparksPrefabLeft;

  public GameObject sparksPrefabRight;

  private Transform _transform;
  private Rigidbody _rigidbody;

  private float currentStrafeVelocity;
  private float previousStrafeVelocity;
  private float strafeVelocityChange;
  private float smoothedStrafeVelocityChange;
  private float smoothedStrafeVelocityChangeVelocity;
  private float xRotationVelocity;

  /// <summary>
  /// Index into StraightEndlessGenerator.generators; nothing in this class assigns it, so chunk
  /// generation uses index 0.
  /// </summary>
  private int currentGenerator;

  /// <summary>
  /// Car-local speed factor set in Update: 1.6 while nitro runs, eased toward 0.4 when braking on
  /// the ground, and toward 1 otherwise.
  /// </summary>
  [HideInInspector]
  public float speedMultipler = 1.0f;

  public float turboMultipler = 1.15f;
  public float bustedMultiplier = 1.0f;

  private bool steeringDisabled;

  private Vector3 shadowRotation;
  private Vector3 shadowStartRotation;
  private Vector3 shadowPosition;
  private Vector3 shadowStartPosition;
  private Vector3 temporaryVector;

  /// <summary>
  /// Target lane, kept within 0 to numberOfTracks - 1 by ChangeTrack and by the edge checks in
  /// FixedUpdate.
  /// </summary>
  public int currentTrack = 2;
  public float strafeSpeed = 5.5f;
  public float yRotationFactor = 2.75f;
  public float zRotationFactor = 3.5f;

  private float defaultFOV;
  private float desiredFOV;

  public bool dead;
  public bool OnMyWay = true;
  private Sensor leftPoliceSensor;
  private Sensor rightPoliceSensor;
  public float bustedProgress = 0;


  private MobBehaviour currentMobCollision;
  private PoliceBehaviour currentPoliceCollision;

  public bool godMode;

  private void Awake() {
    // Without a GameManager the component disables itself before caching anything, since every
    // later step reads GameManager.instance.
    if (GameManager.instance == null) { enabled = false; return; }

    _transform = transform;
    _rigidbody = rigidbody;

    // The shadow's start rotation and local offset are kept so FixedUpdate can hold its tilt and
    // height while it follows the car.
    if (shadow != null) {
      this.shadowStartRotation = shadow.rotation.eulerAngles;
      this.shadowStartPosition = shadow.localPosition;
    }

    this.defaultFOV = Camera.main.fieldOfView;
    this.desiredFOV = defaultFOV;

    _rigidbody.mass = 10.0f;

    // Police sensors go 2 units to each side (x - 2, then +4 gives x + 2), half a unit up and
    // forward, and are parented so they move with the car.
    temporaryVector = this.transform.position;
    temporaryVector.x -= 2;
    temporaryVector.y += 0.5f;
    temporaryVector.z += 0.5f;
    GameObject leftPoliceSensor = Instantiate(GameManager.instance.carSensor, temporaryVector, Quaternion.identity) as GameObject;
    leftPoliceSensor.transform.parent = transform;
    this.leftPoliceSensor = leftPoliceSensor.GetComponent<Sensor>();
    temporaryVector.x += 4;
    GameObject rightPoliceSensor = Instantiate(GameManager.instance.carSensor, temporaryVector, Quaternion.identity) as GameObject;
    rightPoliceSensor.transform.parent = transform;
    this.rightPoliceSensor = rightPoliceSensor.GetComponent<Sensor>();

    // Spark emitters sit 0.6 to the left and right and one unit ahead, stopped until spawnSparks
    // plays the side that was hit.
    temporaryVector = this.transform.position;
    temporaryVector.x -= 0.6f;
    temporaryVector.y += 0.5f;
    temporaryVector.z++;

    sparksPrefabLeft = (GameObject) Instantiate(GameManager.instance.sparkParticles, temporaryVector, Quaternion.identity);
    sparksPrefabLeft.particleSystem.Stop();
    sparksPrefabLeft.transform.parent = transform;

    temporaryVector.x += 1.2f;
    sparksPrefabRight = (GameObject) Instantiate(GameManager.instance.sparkParticles, temporaryVector, Quaternion.identity);
    sparksPrefabRight.particleSystem.Stop();
    sparksPrefabRight.transform.parent = transform;

    audioS = this.GetComponent<AudioSource>();
    this.speedMultipler = 1;
  }

  private void Start() {
    // Lane changes stay locked for the first 1.4 seconds of the run.
    DisableSteeringFor(1.4f);
    fuel = GameManager.instance.maxFuelCapacity;
  }

  private void Update() {
    // Nothing changes while the race is paused or frozen (pause, tutorial, continue panel).
    if (dead || GameManager.instance.pause || Time.timeScale == 0f) return;
    GameManager.instance.distance += Time.deltaTime * 10;

    if (nitroTime > 0) {
      this.speedMultipler = 1.6f;
      nitroTime -= Time.deltaTime;
    } else {
      // Braking works only at or below ground height, so it does nothing mid-jump.
      if (PlayerInput.instance.braking && nitroTime <= 0 && _transform.position.y <= 0) {
        this.speedMultipler = Mathf.Lerp(this.speedMultipler, 0.4f, Time.deltaTime * 5);
      } else if (nitroTime <= 0) {
        this.speedMultipler = Mathf.Lerp(this.speedMultipler, 1f, Time.deltaTime * 5);
        AudioSingleton.instance.PlayEngineClip();
      }
    }
    // One police car alongside fills the meter at 0.005 * uberBustedMultiplier per frame, two at
    // twice that; with none it drains 0.01 per frame. These are per frame of play, not per
    // second, so the rate depends on frame rate.
    if (rightPoliceSensor.isPolice || leftPoliceSensor.isPolice) {
      if (rightPoliceSensor.isPolice && leftPoliceSensor.isPolice) {
        this.bustedMultiplier = 2 * GameManager.instance.uberBustedMultiplier;
      } else {
        this.bustedMultiplier = GameManager.instance.uberBustedMultiplier;
      }

      // The meter can overshoot 1 by one step before it is clamped; reaching 1 ends the run in
      // this same frame through the check below.
      if (bustedProgress < 1.0f) {
        bustedProgress += 0.005f * bustedMultiplier;
      } else {
        bustedProgress = 1.0f;
      }
    } else {
      // Draining can likewise dip just below 0 for one frame before it is reset.
      if (bustedProgress > 0) {
        bustedProgress -= 0.01f;
      } else {
        bustedProgress = 0.0f;
      }
    }
    // Fuel drains a fixed amount per frame of play, not scaled by deltaTime.
    this.fuel -= 0.00045f;
    // Fuel is tested first, so when both limits are hit in one frame the reported cause is fuel.
    // Setting dead makes later Update calls return early, so GameOver is reached once from here.
    if (this.fuel <= 0 || this.bustedProgress >= 1.0f) {
      this.dead = true;
      GameManager.instance.GameOver(this.fuel <= 0
          ? GameManager.GameOverCause.fuel
          : GameManager.GameOverCause.busted);
    }
    // Nitro widens the target FOV by 30%, for example from 60 to 78 degrees, and the lerp below
    // eases the camera toward it.
    this.desiredFOV = this.nitroLeft > 0 ? this.defaultFOV * 1.3f : this.defaultFOV;
    
    ChunkGeneration();

    Camera.main.fieldOfView = Mathf.Lerp(Camera.main.fieldOfView, this.desiredFOV, Time.deltaTime * 2f);
  }

  private void FixedUpdate() {
    // Pausing or dying silences the engine and halts movement, jumping and magnet timing.
    if (GameManager.instance.pause || dead) {
      AudioSingleton.instance.StopEngineSound();
      return;
    }

    AudioSingleton.instance.PlayEngineSound();

    Jumping();

    if (this.magnet) {
      if (this.magnetTime > 0) {
        this.magnetTime -= Time.fixedDeltaTime;
      } else {
        this.magnet = false;
      }
    }

    // The target keeps y from the current position, so height comes only from Jumping.
    _rigidbody.MovePosition(CalculateDesiredPosition2());
    _rigidbody.MoveRotation(CalculateDesiredRotation());

    // The shadow keeps only the car's yaw, holding its start x and z tilt. It follows the car plus
    // its start offset at a fixed height, so it stays on the ground during jumps.
    if (shadow != null) {
      shadowRotation = shadow.rotation.eulerAngles;
      shadowRotation.x = shadowStartRotation.x;
      shadowRotation.z = shadowStartRotation.z;
      shadow.rotation = Quaternion.Euler(shadowRotation);

      shadowPosition = _transform.position + shadowStartPosition;
      shadowPosition.y = shadowStartPosition.y;
      shadow.position = shadowPosition;
    }
    // If the car's actual x lies beyond the outer lanes, the target lane is pulled back to the
    // nearest edge.
    if (StraightEndlessGenerator.XTrack(this.transform.position.x) < 0) {
      this.currentTrack = 0;
    }
    if (StraightEndlessGenerator.XTrack(this.transform.position.x) > StraightEndlessGenerator.numberOfTracks - 1) {
      this.currentTrack = StraightEndlessGenerator.numberOfTracks - 1;
    }
    // Jumping compares against this z on the next physics step to measure forward travel per step.
    this.zPositionMemory = this.transform.position.z;
  }

  /// <summary>
  /// Restarting the coroutine replaces any running lock. Calling with 1.4, then with 0.5 one second
  /// later, unlocks at 1.5 seconds, not 1.4.
  /// </summary>
  public void DisableSteeringFor(float time) {
    StopCoroutine("DisableSteeringFor_");
    StartCoroutine("DisableSteeringFor_", time);
  }

  System.Collections.IEnumerator DisableSteeringFor_(float time) {
    steeringDisabled = true;
    yield return new WaitForSeconds(time);
    steeringDisabled = false;
  }

  public void ChangeTrack(int direction, bool ignoreDisable = false) {
    // Only the sign of direction counts, so any value moves one lane; ignoreDisable bypasses the
    // lock. From lane 0, a direction of -3 gives -1, which clamps back to 0.
    if ((steeringDisabled && !ignoreDisable) || direction == 0) return;
    currentTrack = Mathf.Clamp(
        currentTrack + (int) Mathf.Sign(direction), 0,
        StraightEndlessGenerator.numberOfTracks - 1);
  }


  /// <summary>
  /// Jump state: yEnergy is the rise per physics step, energyMemory the launch value of the current
  /// jump, temporaryGravity the fall rate, yPosytionMemory the peak height and alignYPosition marks
  /// a jump in progress.
  /// </summary>
  private float yEnergy;
  private float energyMemory;
  private float zPositionMemory;
  private Vector3 jumpPosition;
  private float temporaryGravity;
  private float yPosytionMemory;
  public float gravitationPower = 0.3f;
  public bool alignYPosition;

  void Jumping() {
    // On the ground, the launch energy follows forward travel per step divided by 4, clamped to
    // 0.14 to 0.17: moving 0.6 units per step gives 0.15.
    if (!this.alignYPosition) {
      this.yEnergy = Mathf.Clamp(
          (this.transform.position.z - this.zPositionMemory) / 4f,
          0.14f,
          0.17f);
    }
    // Each step lifts the car by yEnergy, then yEnergy shrinks by fixedDeltaTime *
    // temporaryGravity * 1.3. With 0.15, gravity 0.3 and a 0.02 step, it drops 0.0078 per step and
    // turns negative after about 19 steps.
    if (this.alignYPosition) {
      this.jumpPosition = this._transform.position;
      this.jumpPosition.y = this._transform.position.y + yEnergy;

      this.yEnergy -= Time.fixedDeltaTime * temporaryGravity * 1.3f;
      this._transform.position = jumpPosition;

      // While rising, the nose is held 30 degrees up and the height is recorded, so the last
      // rising step leaves the peak in yPosytionMemory.
      if (yEnergy > 0) {
        this._transform.rotation = Quaternion.Euler(-30, 0, 0);
        this.yPosytionMemory = this.transform.position.y;
      }
      // While falling, gravity compounds by 2 * fixedDeltaTime of itself each step, and pitch
      // scales with height over peak, so the nose levels as the car nears the ground.
      if (yEnergy < 0) {
        this.temporaryGravity += this.temporaryGravity * Time.fixedDeltaTime * 2f;
        this._transform.rotation = Quaternion.Euler(-(this._transform.position.y / yPosytionMemory * 30), 0, 0);
      }
      // Landing snaps the height to exactly 0, shakes the camera and ends the jump, so braking and
      // the ground launch estimate resume.
      if (this.transform.position.y <= 0) {
        StraightEndlessCamera.instance.Shake(0.2f);
        this.alignYPosition = false;
        this._transform.position = new Vector3(this.transform.position.x, 0, this.transform.position.z);
      }
    }
  }

  private void ChunkGeneration() {
    // Once the car is more than 10 units past the current node, the generator advances one
    // segment, at most once per frame.
    if (StraightEndlessGenerator.currentNodePosition + 10.0f
        < _transform.position.z) {
      StraightEndlessGenerator.generators[currentGenerator]
                    .MoveToNextSegment();
    }
  }

  private Vector3 CalculateDesiredPosition() {
    Vector3 desiredPosition = _rigidbody.position;

    desiredPosition.x = Mathf.SmoothDamp(_rigidbody.position.x,
                                         StraightEndlessGenerator.TrackX(currentTrack),
                                         ref currentStrafeVelocity,
                                         1.0f / strafeSpeed,
                                         12.5f,
                                         Time.fixedDeltaTime);
    desiredPosition.z = _rigidbody.position.z
        + (GameManager.instance.speed * this.speedMultipler * GameManager.instance.speedMultiplier)
        * Time.fixedDeltaTime;
    this.speed = GameManager.instance.speed * this.speedMultipler * GameManager.instance.speedMultiplier;
    strafeVelocityChange =
        previousStrafeVelocity - currentStrafeVelocity;
    if (strafeVelocityChange > 0.1f) {
      strafeVelocityChange = -1f;
    }
    else if (strafeVelocityChange < -0.1f) {
      strafeVelocityChange = 1f;
    }
    else {
      strafeVelocityChange = 0.0f;
    }

    previousStrafeVelocity = currentStrafeVelocity;

    return desiredPosition;
  }

  Vector3 tempPosition;

  /// <summary>
  /// X eases toward the lane centre with smooth time 1 / strafeSpeed (about 0.18 s at 5.5) and a
  /// 12.5 speed cap. Z advances by the combined speed for one fixed step.
  /// </summary>
  private Vector3 CalculateDesiredPosition2() {
    this.tempPosition = _rigidbody.position;

    this.tempPosition.x = Mathf.SmoothDamp(_rigidbody.position.x,
                                         StraightEndlessGenerator.TrackX(currentTrack),
                                         ref currentStrafeVelocity,
                                         1.0f / strafeSpeed,
                                         12.5f,
                                         Time.fixedDeltaTime);
    this.tempPosition.z = _rigidbody.position.z
        + (GameManager.instance.speed * this.speedMultipler * GameManager.instance.speedMultiplier)
        * Time.fixedDeltaTime;
    this.speed = GameManager.instance.speed * this.speedMultipler * GameManager.instance.speedMultiplier;
	// Classifies this step's change in strafe velocity: +1 if it rose by more than 0.1, -1 if it
	// fell by more than 0.1, else 0. CalculateDesiredRotation smooths this into roll.
	strafeVelocityChange =
		previousStrafeVelocity - currentStrafeVelocity;
	if (strafeVelocityChange > 0.1f) {
		strafeVelocityChange = -1f;
	}
	else if (strafeVelocityChange < -0.1f) {
		strafeVelocityChange = 1f;
	}
	else {
		strafeVelocityChange = 0.0f;
	}

    previousStrafeVelocity = currentStrafeVelocity;

    return this.tempPosition;
  }

  private Quaternion CalculateDesiredRotation() {
    // Pitch is slerped toward level at rate 2 per second, undoing the jump tilt gradually; yaw and
    // roll are then replaced outright.
    Vector3 desiredRotation = _rigidbody.rotation.eulerAngles;
    desiredRotation.x = 0f;
    desiredRotation = Quaternion.Slerp(_rigidbody.rotation, Quaternion.Euler(desiredRotation), Time.fixedDeltaTime * 2f).eulerAngles;

    // Strafing at 4 units per second with factor 2.75 turns the car 11 degrees.
    desiredRotation.y = currentStrafeVelocity * yRotationFactor;

    // With no explicit delta, SmoothDamp uses Time.deltaTime, which inside FixedUpdate equals the
    // fixed step.
    smoothedStrafeVelocityChange = Mathf.SmoothDamp(
        smoothedStrafeVelocityChange, strafeVelocityChange,
        ref smoothedStrafeVelocityChangeVelocity,
        0.5f / strafeSpeed);
    desiredRotation.z = smoothedStrafeVelocityChange * zRotationFactor;

    return Quaternion.Euler(desiredRotation);
  }


  private void OnTriggerEnter(Collider other) {
    if (other.transform.tag == "Ramp") {
      // A ramp counts as a jump when nitro is active, when the car is less than 1.1 units past the
      // ramp's z, or while blinking is set; otherwise it is a fatal crash.
      if (nitroTime > 0
          || (this._transform.position.z - other.transform.position.z) < 1.1f
          || GameManager.instance.blinking) {
        InGameMenu.instance.JumpInfo();
        // Hitting a ramp mid-jump restarts from the current jump's launch energy rather than the
        // decayed value, and resetting gravity drops any compounding.
        if (this.alignYPosition) {
          this.yEnergy = this.energyMemory;
        }
       
        this.energyMemory = this.yEnergy;

        this.temporaryGravity = this.gravitationPower;
        this.alignYPosition = true;
        GameManager.instance.PlayJump();
      } else {
		// This path ends the run directly, without Die's crashProtection check, shadow hiding or
		// height drop.
		rigidbody.constraints = RigidbodyConstraints.None;
		rigidbody.useGravity = true;
		this.dead = true;
		GameManager.instance.GameOver(GameManager.GameOverCause.crash);
      }
    }
  }

  void OnCollisionEnter(Collision col) {
    if (!dead) {
      if (col.transform.CompareTag("Mob")) {               
        currentMobCollision = col.gameObject.GetComponent<MobBehaviour>();
        if (currentMobCollision.killed) return;


        // A normal with x between -0.8 and 0.8 points mostly along z or y, meaning a front or rear
        // hit, which is fatal without nitro. Side hits, or any hit under nitro, only throw sparks.
        // Either way the mob is killed afterwards.
        if (col.contacts[0].normal.x > -0.8f
            && col.contacts[0].normal.x < 0.8f
            && nitroLeft <=0) {
            spawnExplosion();
            Die();
        } else {
          spawnSparks(col);
        }
        
        InGameMenu.instance.CarHitInfo();
        
        currentMobCollision.Die();
      }

      if (col.transform.CompareTag("Police")) {
        currentPoliceCollision = col.gameObject.GetComponent<PoliceBehaviour>();
        if (currentPoliceCollision.dead) return;
        
        
        if (col.contacts[0].normal.x > -0.8f
            && col.contacts[0].normal.x < 0.8f
            && nitroLeft <=0) {
            spawnExplosion();
            Die();
            
        } else {
          spawnSparks(col);
        }
        
 
        InGameMenu.instance.PoliceHitInfo();
        currentPoliceCollision.Die();
      }
      if (col.transform.CompareTag("PoliceBaricade")) {
        // Under nitro, a barricade is pushed 0.5 units down instead of ending the run.
        if (nitroLeft <= 0) {
          spawnExplosion();
          Die();
        } else {
          col.transform.position = new Vector3(
              col.transform.position.x,
              col.transform.position.y
              - 0.5f,
              col.transform.position.z);
        }
      }
    }
  }

  public void Die() {
    // With crashProtection on, nothing happens here, though callers have already spawned the
    // explosion.
    if (GameManager.instance.crashProtection) return;
    if (shadow != null) this.shadow.gameObject.SetActive(false);
    rigidbody.constraints = RigidbodyConstraints.None;
    rigidbody.useGravity = true;
    this.transform.position =
        new Vector3(this.transform.position.x, -0.5f, this.transform.position.z);
    this.dead = true;
    GameManager.instance.GameOver(GameManager.GameOverCause.crash);
  }


  /// <summary>
  /// A pickup resets the timer to its full length rather than adding to it; UseMagnet does the
  /// same.
  /// </summary>
  public void UseNitro() {
    this.nitroTime = GameManager.instance.maxNitroTime;
    AudioSingleton.instance.PlayNitroClip();
  }

  public void UseMagnet() {
    this.magnet = true;
    this.magnetTime = GameManager.instance.maxMagnetTime;
  }

  public void spawnExplosion() {
    Vector3 explosPos = this.transform.position;
    // Random.Range with int bounds excludes the upper bound, so every index in the clip array can
    // be picked.
    explosPos.z++;
    Instantiate(GameManager.instance.explosionParticles, explosPos, Quaternion.identity);
    if (GameSettings.instance != null) {
      if (GameSettings.instance.muteSFX == false) {
        audioS.clip = AudioSingleton.instance.sfx_Crash_Array[Random.Range(
            0, AudioSingleton.instance.sfx_Crash_Array.Length)];
        audioS.Play();
      }
    }
  }

  AudioSource audioS;

  void spawnSparks(Collision _col) {
    // A contact exactly at the car's x plays both emitters.
    if (_col.contacts[0].point.x <= this.transform.position.x) {
      sparksPrefabLeft.particleSystem.Play();
    }
    if (_col.contacts[0].point.x >= this.transform.position.x) {
      sparksPrefabRight.particleSystem.Play();
    }
    if (GameSettings.instance != null) {
      if (GameSettings.instance.muteSFX == false) {
        audioS.clip = AudioSingleton.instance.sfx_SideHitCrash_Array[Random.Range(
            0, AudioSingleton.instance.sfx_SideHitCrash_Array.Length)];
        audioS.Play();
      }
    }
  }
}
