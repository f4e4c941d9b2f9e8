using UnityEngine;

/// <summary>
/// Pickup applied on contact with the Player tag, then destroyed. Cash coins are also pulled toward
/// the car by the magnet.
/// </summary>
public class CollectableBehaviour : MonoBehaviour {


  public enum PowerUpType {
    cash,
    bigCash,
    nitro,
    magnet,
    fuel,
    doubleCoins
  }

  public PowerUpType type;
  public int track;

  float moveRefx;
  float moveRefy;

  bool finish = false;

  void OnTriggerEnter(Collider other) {
    if (other.tag == "Player") {
      switch (this.type) {
          case PowerUpType.nitro :
            SingletonBehaviour<GameManager>.instance.playerCarBehaviour.UseNitro();
            SingletonBehaviour<GameManager>.instance.PlayPowerUp();
            break;
          case PowerUpType.magnet :
            SingletonBehaviour<GameManager>.instance.playerCarBehaviour.UseMagnet();
            break;
          case PowerUpType.cash :
            // Single coins are scaled by coinMultiplayer; bigCash adds a flat 50.
            SingletonBehaviour<GameManager>.instance.coins += 1 * SingletonBehaviour<GameManager>.instance.coinMultiplayer;
            SingletonBehaviour<GameManager>.instance.PlayCashSound();
            break;
          case PowerUpType.fuel :
            // Adds half the tank, capped at full, e.g. 0.8 of a 1.0 tank becomes 1.0.
            SingletonBehaviour<GameManager>.instance.playerCarBehaviour.fuel = Mathf.Clamp(SingletonBehaviour<GameManager>.instance.playerCarBehaviour.fuel + SingletonBehaviour<GameManager>.instance.maxFuelCapacity / 2, 0, SingletonBehaviour<GameManager>.instance.maxFuelCapacity);
            break;
          case PowerUpType.bigCash :
            SingletonBehaviour<GameManager>.instance.coins += 50;
            SingletonBehaviour<InGameMenu>.instance.BigCashInfo();
            SingletonBehaviour<GameManager>.instance.PlayBigCashSound();
            break;
          case PowerUpType.doubleCoins :
            SingletonBehaviour<GameManager>.instance.DoubleCoins();
            break;
        }
      Destroy(this.gameObject);
    }
  }

  void Update() {
    if (this.type == PowerUpType.cash)
      if (SingletonBehaviour<GameManager>.instance.playerCarBehaviour.magnet || finish) {
	      if(this.gameObject.transform.position.z < SingletonBehaviour<GameManager>.instance.playerTransform.position.z) {
	        finish = true;
	        this.transform.position = new Vector3(
	            Mathf.SmoothDamp(this.transform.position.x, SingletonBehaviour<GameManager>.instance.playerTransform.position.x, ref moveRefx, 0.2f),
	            Mathf.SmoothDamp(this.transform.position.y, SingletonBehaviour<GameManager>.instance.playerTransform.position.y, ref moveRefy, 0.2f),
	            SingletonBehaviour<GameManager>.instance.playerTransform.position.z);
	      }
      }
  }

}
