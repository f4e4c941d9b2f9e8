/*
 * Moves the menu camera. In intro mode it travels forward along the road and asks the endless
 * generator to move on once it passes 15 units beyond the current node. Otherwise it eases toward
 * a view of the selected car, changes the selection on a horizontal swipe and slowly swings the
 * field of view. SetRelativePosition, EnterPaints and LeavePaints set targetPosition and
 * targetRotation, which Update moves toward. SwitchToIntro returns to the saved intro spot.
 */
using UnityEngine;

public class MenuCamera : MonoBehaviour {

	public float speed = 3f;
	public bool intro = true;
	public UILabel carName;
	public UILabel carMultiplayer;

	private Vector3 position;
	private Vector3 introPosition;
	/// <summary>
	/// A swipe must cover 5% of the screen width, for example 54 px on a 1080-pixel-wide screen.
	/// </summary>
	private float minSwipeDelta = Screen.width * 0.05f;
	private Vector2 startPosition;
	/// <summary>
	/// -1 means no touch is being tracked.
	/// </summary>
	private int fingerId = -1;
	private bool readyToSwitch = false;

	void Start(){
		baseFov = Camera.main.fieldOfView;
		position = transform.position;
		position.z = StraightEndlessGenerator.currentNodePosition;

		transform.position = position;
		transform.forward = Vector3.forward;
		introPosition = position;
	}

	private Vector3 targetPosition = Vector3.zero;
	private Vector3 positionVelocity = Vector3.zero;
	private Quaternion targetRotation = Quaternion.identity;
	private Quaternion carSelectRotation = Quaternion.identity;
	private bool rotationSet = false;
	private float baseFov = 60;
	private float currentFov = 60;
	private float desiredFov = 67;
	private bool incrementingFov = true;
	private bool disableSwipe = false;

	void Update(){
		if(intro){
			position.z += Time.deltaTime * speed;
			position.y = 1.4f;

			transform.position = position;

			if(StraightEndlessGenerator.currentNodePosition+15f < transform.position.z){
				StraightEndlessGenerator.GetFirstGenerator().MoveToNextSegment();
			}
		} else {
			#region SWIPES
			if(!disableSwipe){
				if(Input.touchCount > 0){
					// Only the first touch to begin is tracked, and it can change the car once,
					// since readyToSwitch is cleared after a switch. A right swipe gives +1. A
					// selection outside the car list is ignored.
					foreach(Touch touch in Input.touches){
						if(touch.phase == TouchPhase.Began){
							if(fingerId == -1){
								fingerId = touch.fingerId;
								startPosition = touch.position;
								readyToSwitch = true;
							}
						}

						if(touch.fingerId == fingerId && readyToSwitch){
							if(Mathf.Abs(touch.position.x - startPosition.x) >= minSwipeDelta){
								int delta = (int)Mathf.Sign(touch.position.x - startPosition.x);
								int selection = GameSettings.instance.selectedCar + delta;
								if(selection >= 0 && selection < MenuController.instance.cars.Length){
									readyToSwitch = false;
									SelectCar(selection);
									SetRelativePosition(selection);
								}
							}
						}

						if(touch.fingerId == fingerId){
							if(touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended){
								fingerId = -1;
								readyToSwitch = false;
							}
						}
					}
				}
			}
			#endregion

			// The smoothing time is tied to deltaTime, so it scales with the frame time.
			transform.position = Vector3.SmoothDamp(transform.position, targetPosition, ref positionVelocity, Time.deltaTime * 10);
			transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, Time.deltaTime * 4);

			// The FOV swings between bounds: with base 60 it rises toward 72, turns at 67, falls
			// toward 48 and turns at 53. The extra ±5 in the target lets each bound be reached.
			if(incrementingFov && currentFov >= desiredFov){
				desiredFov = baseFov - 7;
				incrementingFov = false;
			}
			if(!incrementingFov && currentFov <= desiredFov){
				desiredFov = baseFov + 7;
				incrementingFov = true;
			}
			currentFov = Mathf.Lerp(currentFov , desiredFov + (incrementingFov ? 5 : -5), Time.deltaTime * 0.1f);

			Camera.main.fieldOfView = currentFov;
		}
	}

	/// <summary>
	/// Saves the selection in GameSettings, updates the name and multiplier labels and shows or
	/// hides the lock.
	/// </summary>
	private void SelectCar(int selection){
		GameSettings.instance.selectedCar = selection;
		carName.text = MenuController.instance.cars[selection].name;
		carMultiplayer.text = "Multiplier x " + MenuController.instance.cars[selection].multiplier;
		
		if(MenuController.instance.cars[selection].isLocked){
			MenuController.instance.ShowLock();
		} else {
			MenuController.instance.HideLock();
		}
	}

	public void SwitchToIntro(){
		intro = true;
		rotationSet = false;
		transform.position = introPosition;
		transform.forward = Vector3.forward;
	}

	public void SaveIntroPosition(){
		introPosition = transform.position;
	}

	/// <summary>
	/// Frames the car from 2.9 units behind, 3 to the left and 1 up. The rotation and FOV are set
	/// only once until SwitchToIntro clears rotationSet, so later swipes keep the same rotation.
	/// </summary>
	public void SetRelativePosition(int carIdx, bool instantly = false){
		targetPosition = MenuController.instance.cars[carIdx].car.position - MenuController.instance.cars[carIdx].car.forward * 2.9f - MenuController.instance.cars[carIdx].car.right * 3 + Vector3.up;
		if(instantly){
			SelectCar(carIdx);
			transform.position = targetPosition;
		}
		if(!rotationSet){
			Camera.main.fieldOfView = baseFov;
			desiredFov = baseFov + 7;
			incrementingFov = true;
			rotationSet = true;
			transform.LookAt(MenuController.instance.cars[carIdx].car.position + MenuController.instance.cars[carIdx].car.forward*0.6f);
			targetRotation = transform.rotation;
		}
	}

	/// <summary>
	/// Turns off swipes and saves the car-select rotation for LeavePaints, then moves 1.2 units
	/// ahead and 2.8 to the left of the car.
	/// </summary>
	public void EnterPaints(){
		disableSwipe = true;
		fingerId = -1;
		carSelectRotation = transform.rotation;
		targetRotation = transform.rotation * Quaternion.Euler(10, 65, -10);
		targetPosition = MenuController.instance.cars[GameSettings.instance.selectedCar].car.position + MenuController.instance.cars[GameSettings.instance.selectedCar].car.forward * 1.2f - MenuController.instance.cars[GameSettings.instance.selectedCar].car.right * 2.8f + Vector3.up;
	}

	public void LeavePaints(){
		disableSwipe = false;
		targetPosition = MenuController.instance.cars[GameSettings.instance.selectedCar].car.position - MenuController.instance.cars[GameSettings.instance.selectedCar].car.forward * 2.9f - MenuController.instance.cars[GameSettings.instance.selectedCar].car.right * 3 + Vector3.up;
		targetRotation = carSelectRotation;
	}
}
