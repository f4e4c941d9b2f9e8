/*
 * Shows HUD icons for the player's active nitro, magnet, coin multiplier and busted meter, reading
 * the car and GameManager in LateUpdate. Each icon appears while its value is positive, and its
 * child sprite's fill shows the amount left. visableUps counts the visible nitro, magnet and
 * multiplier icons so that later ones slide into a stack below the nitro icon. The busted icon is
 * left out of that count and hides half a second after its progress returns to zero.
 */
using UnityEngine;

public class PowerUpTable : SingletonBehaviour<PowerUpTable>
{
	public GameObject magnet;

	public GameObject nitro;

	public GameObject multi;

	public GameObject busted;

	/// <summary>
	/// Top-row height, taken from the nitro icon's local y in Awake; each further stacked icon sits
	/// 60 units lower.
	/// </summary>
	private float baseY = 106f;

	private UISprite nitroAmount;

	private UISprite magnetAmount;

	private UISprite multiAmount;

	private UISprite bustedAmount;

	private Vector3 tmpPos;

	/// <summary>
	/// Number of visible nitro, magnet and multiplier icons; each show adds one and each hide
	/// removes one.
	/// </summary>
	private int visableUps;

	private float bustedDelay;

	private CarBehaviour player => GameManager.instance.playerCarBehaviour;

	private void Awake()
	{
		baseY = nitro.transform.localPosition.y;
		// Each icon's first child holds its fill sprite.
		magnetAmount = magnet.transform.GetChild(0).GetComponent<UISprite>();
		nitroAmount = nitro.transform.GetChild(0).GetComponent<UISprite>();
		multiAmount = multi.transform.GetChild(0).GetComponent<UISprite>();
		bustedAmount = busted.transform.GetChild(0).GetComponent<UISprite>();
	}

	private void Start()
	{
		// Icons start hidden so that LateUpdate's count begins at zero.
		magnet.SetActive(false);
		nitro.SetActive(false);
		multi.SetActive(false);
		busted.SetActive(false);
	}

	private void LateUpdate()
	{
		if (player.nitroLeft > 0f)
		{
			if (!nitro.activeInHierarchy)
			{
				nitro.SetActive(true);
				visableUps++;
			}
			nitroAmount.fillAmount = player.nitroLeft;
		}
		else if (nitro.activeInHierarchy)
		{
			nitro.SetActive(false);
			visableUps--;
		}
		if (player.magnetLeft > 0f)
		{
			if (!magnet.activeInHierarchy)
			{
				magnet.SetActive(true);
				visableUps++;
				// A newly shown icon snaps to the top row and then eases down to its slot.
				magnet.transform.localPosition = new Vector3(magnet.transform.localPosition.x, baseY, magnet.transform.localPosition.z);
			}
			tmpPos = magnet.transform.localPosition;
			// The magnet target drops one row when another counted icon is visible; for example,
			// with nitro and magnet visible the count is 2, so it eases toward baseY - 60.
			tmpPos.y = Mathf.Lerp(magnet.transform.localPosition.y, baseY - 60 * Mathf.Clamp(visableUps - 1, 0, 1), Time.deltaTime * 4f);
			magnet.transform.localPosition = tmpPos;
			magnetAmount.fillAmount = player.magnetLeft;
		}
		else if (magnet.activeInHierarchy)
		{
			magnet.SetActive(false);
			visableUps--;
		}
		if (GameManager.instance.multiLeft > 0f)
		{
			if (!multi.activeInHierarchy)
			{
				multi.SetActive(true);
				multi.transform.localPosition = new Vector3(multi.transform.localPosition.x, baseY, multi.transform.localPosition.z);
				visableUps++;
			}
			tmpPos = multi.transform.localPosition;
			// The multiplier can drop up to two rows. With all three icons visible it targets
			// baseY - 120, and Lerp with deltaTime × 4 closes part of the gap each frame.
			tmpPos.y = Mathf.Lerp(multi.transform.localPosition.y, baseY - 60 * Mathf.Clamp(visableUps - 1, 0, 2), Time.deltaTime * 4f);
			multi.transform.localPosition = tmpPos;
			multiAmount.fillAmount = GameManager.instance.multiLeft;
		}
		else if (multi.activeInHierarchy)
		{
			multi.SetActive(false);
			visableUps--;
		}
		if (player.bustedProgress > 0f)
		{
			if (!busted.activeInHierarchy)
			{
				busted.SetActive(true);
			}
			bustedAmount.fillAmount = player.bustedProgress;
			// Any positive progress cancels a pending hide.
			bustedDelay = 0f;
		}
		else if (busted.activeInHierarchy && bustedDelay == 0f)
		{
			// Starts a 0.5 s grace period once progress reaches zero; the zero check stops the
			// timer restarting every frame.
			bustedDelay = 0.5f;
		}
		if (bustedDelay > 0f)
		{
			bustedDelay -= Time.deltaTime;
			// When the timer passes zero, the icon hides and the delay returns to 0, ready for the
			// next time.
			if (bustedDelay <= 0f)
			{
				busted.SetActive(false);
				bustedDelay = 0f;
			}
		}
	}
}
