using UnityEngine;

public class RainbowBall : MonoBehaviour
{
	public Stats stats;
	public GameObject rainbowBall;		// child named "RainbowBall", its collider on the hitbox layer 11

	Stats.Stat totalRainbowBallKills;
	float nextRainbowBallTime;

	void Awake()
	{
		totalRainbowBallKills = stats.GetStat("Total Rainbow Ball Kills");
		rainbowBall.SetActive(false);
	}

	void Start()
	{
		nextRainbowBallTime = Time.time + Artifacts.GetTimeUntilNextRainbowBall();
	}

	void Update()
	{
		if (!rainbowBall.activeSelf && Time.time >= nextRainbowBallTime)
			Appear();
	}

	void Appear()
	{
		// Somewhere in view, between the camera and the blocks
		Ray ray = Camera.main.ScreenPointToRay(new Vector3(Random.Range(0.3f, 0.7f) * Screen.width, Random.Range(0.4f, 0.8f) * Screen.height, 0));
		float distance = Vector3.Distance(ray.origin, transform.position) * 0.5f;
		rainbowBall.transform.position = ray.origin + ray.direction * distance;
		rainbowBall.SetActive(true);
	}

	public void OnRainbowBallClicked()
	{
		totalRainbowBallKills.value++;

		// Maximum Damage only helps once abilities are bought, otherwise it is gold
		if (ActiveAbilities.GetPurchasedAbilityTotal() == 0 || Random.value < 0.5f)
			GoldBank.AddGold(Arena.GetRainbowBallGold() * Artifacts.GetRainbowBallGoldMinutes());
		else
			ActiveAbilities.RainbowMaximumDamage();

		rainbowBall.SetActive(false);
		nextRainbowBallTime = Time.time + Artifacts.GetTimeUntilNextRainbowBall();
	}
}
