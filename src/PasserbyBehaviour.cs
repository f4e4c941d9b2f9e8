/*
 * Walks a pedestrian along x toward the road centre, reversing every length seconds, until a
 * non-ground collision or the T key calls Die. Die launches it with force scaled by player speed
 * and plays a random scream. The object is destroyed once it is 20 units behind the player.
 */
using UnityEngine;

public class PasserbyBehaviour : MonoBehaviour {

	private Animation anim;
	private Quaternion rotation;
	private Quaternion current;
	public ParticleSystem particle;
	public float dist;
	public bool enableRagdoll;
	private bool dead;
	public Material matt;
	private AudioSource audioS;

	public Vector3 startPosition = Vector3.zero;
	public Vector3 endPosition = Vector3.zero;
	public float length = 11;
	public bool moveLeft = true;

	void Start () {
		anim = GetComponent<Animation>();
		anim.Play("walk");
		// Pedestrians right of x = 0 head toward negative x, the rest toward positive x; the two
		// points are 200 apart so the look target stays well ahead.
		if (transform.position.x > 0) {
			moveLeft = true;
		} else {
			moveLeft = false;
		}
		if (moveLeft) {
			startPosition = transform.position;
			endPosition = startPosition;
			endPosition.x -= 200;
		} else {
			endPosition = transform.position;
			startPosition = endPosition;
			startPosition.x += 200;
		}

		GetComponentInChildren<Renderer>().material = PasserbyGenerator.instance.fatGuyMaterials[Random.Range(0, PasserbyGenerator.instance.fatGuyMaterials.Length)];
		audioS = GetComponent<AudioSource>();
	}

	void Update () {

		if (Input.GetKeyDown(KeyCode.T) && !dead) {
			Die();
		}

		if (dead) { return; }
		// Moves one unit per second along its facing, while dist counts walking seconds against
		// length.
		rigidbody.MovePosition(rigidbody.position + transform.forward * Time.deltaTime);
		dist += Time.deltaTime;
		if (!moveLeft) {
			// moveLeft picks which point to turn toward, easing the rotation at rate 3 per second.
			rotation = Quaternion.LookRotation(startPosition - transform.position);
		} else {
			rotation = Quaternion.LookRotation(endPosition - transform.position);
		}
		current = transform.localRotation;
		rigidbody.MoveRotation(Quaternion.Lerp(current, rotation, Time.deltaTime * 3));

		if (dist >= length) {
			moveLeft = !moveLeft;
			dist = 0;
		}
	}

	void LateUpdate () {
		if (transform.position.z < GameManager.instance.playerTransform.position.z - 20f) {
			Destroy(gameObject);
		}
	}

	void OnCollisionEnter (Collision collision) {
		if (collision.gameObject.layer != LayerMask.NameToLayer("Ground") && !dead) {

			if (collision.transform.CompareTag("Player")) {
				InGameMenu.instance.PasserbyHitInfo();
			}

			Die();
		}
	}

	public void Die () {
		dead = true;
		anim.Play("death forward");
		rigidbody.isKinematic = false;
		rigidbody.useGravity = true;
		particle.gameObject.SetActive(true);

		// Add Force
		Vector3 force = new Vector3(Random.Range(-25f, 25f), 50, 150);
		// Force scales with player speed over 20: at speed 40 the base (x, 50, 150) doubles to
		// (2x, 100, 300).
		force *= GameManager.instance.playerCarBehaviour.speed / 20f;
		rigidbody.AddForce(force, ForceMode.Impulse);

		// AudioS SFX
		if (GameSettings.instance != null && 
			GameSettings.instance.muteSFX == false) {
			audioS.clip = AudioSingleton.instance.sfx_Scream_Array[Random.Range(0, AudioSingleton.instance.sfx_Scream_Array.Length)];
			audioS.Play();
		}
		
	}
}
