/*
 * Applies a pickup's effect by type when the player touches its trigger, then destroys the pickup.
 * While the magnet is active, plain cash coins the player has passed are pulled toward the car
 * each frame. Once pulled, a coin keeps following even after the magnet ends.
 */
using UnityEngine;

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
            GameManager.instance.playerCarBehaviour.UseNitro();
            GameManager.instance.PlayPowerUp();
            break;
          case PowerUpType.magnet :
            GameManager.instance.playerCarBehaviour.UseMagnet();
            break;
          case PowerUpType.cash :
            // Plain cash scales with coinMultiplayer, while bigCash adds a flat 50.
            GameManager.instance.coins += 1 * GameManager.instance.coinMultiplayer;
            GameManager.instance.PlayCashSound();
            break;
          case PowerUpType.fuel :
            // Adds half a tank, clamped to the maximum: with a maximum of 1 and 0.7 left, fuel
            // ends at 1, not 1.2.
            GameManager.instance.playerCarBehaviour.fuel = Mathf.Clamp(GameManager.instance.playerCarBehaviour.fuel + GameManager.instance.maxFuelCapacity / 2, 0, GameManager.instance.maxFuelCapacity);
            break;
          case PowerUpType.bigCash :
            GameManager.instance.coins += 50;
            InGameMenu.instance.BigCashInfo();
            GameManager.instance.PlayBigCashSound();
            break;
          case PowerUpType.doubleCoins :
            GameManager.instance.DoubleCoins();
            break;
        }
      Destroy(this.gameObject);
    }
  }

  void Update() {
    if (this.type == PowerUpType.cash)
      if (GameManager.instance.playerCarBehaviour.magnet || finish) {
	      // Only coins behind the player's z are pulled. Z snaps to the player's while x and y
	      // ease in over about 0.2 seconds, so the trigger soon fires.
	      if(this.gameObject.transform.position.z < GameManager.instance.playerTransform.position.z) {
	        finish = true;
	        this.transform.position = new Vector3(
	            Mathf.SmoothDamp(this.transform.position.x, GameManager.instance.playerTransform.position.x, ref moveRefx, 0.2f),
	            Mathf.SmoothDamp(this.transform.position.y, GameManager.instance.playerTransform.position.y, ref moveRefy, 0.2f),
	            GameManager.instance.playerTransform.position.z);
	      }
      }
  }

}
