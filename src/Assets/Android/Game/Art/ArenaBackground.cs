/*
 * Keeps the arena backdrop in step with game events: each arena change picks an ArenaInfo per
 * block of ten arenas, fires its animator trigger, puts its cubemap into four weapon materials and
 * shows its name. A major boss kill fades an overlay to black and back. A critical hit, when
 * screen shake is on, restarts a short decaying shake.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ArenaBackground : MonoBehaviour
{
	[System.Serializable]
	public class ArenaInfo
	{
		public string triggerName;
		public string name;
		public Cubemap cubemap;
		public Sprite thumbnail;
	}
	public ArenaInfo[] arenaInfos;
	public Material pistolMaterial;
	public Renderer launcherRenderer;
	Material launcherMaterial;
	public Material rocketMaterial;
	public Renderer cannonRenderer;
	Material cannonMaterial;

	public Text textArenaName;

	public Image blackOverlay;

	public Transform shakeTransform;
	IEnumerator shakeIt;

	void Awake()
	{
		animator = GetComponent<Animator>();
		// Reading .material gives these renderers their own material instances; the pistol and
		// rocket materials are edited as assigned.
		launcherMaterial = launcherRenderer.material;
		cannonMaterial = cannonRenderer.material;
	}

	void Start()
	{
		Arena.onNextArena.AddListener(OnArenaChanged);
		Arena.onPrevArena.AddListener(OnArenaChanged);

		Arena.onMajorBossDestroyed.AddListener(OnMajorBossDestroyed);

		ClickerPistol.onCriticalHit.AddListener(OnCriticalHit);

		OnArenaChanged();
	}

	Animator animator;
	void OnArenaChanged()
	{
		// Arenas 1–10 use entry 0, 11–20 entry 1, and so on; the modulo wraps, so with three
		// entries arena 35 uses floor(34 / 10) % 3 = 0.
		int index = Mathf.FloorToInt((Arena.GetCurArenaIndex() - 1) / 10f);
		index = index % arenaInfos.Length;

		animator.SetTrigger(arenaInfos[index].triggerName);

		pistolMaterial.SetTexture("_CubeMap", arenaInfos[index].cubemap);
		launcherMaterial.SetTexture("_CubeMap", arenaInfos[index].cubemap);
		rocketMaterial.SetTexture("_CubeMap", arenaInfos[index].cubemap);
		cannonMaterial.SetTexture("_CubeMap", arenaInfos[index].cubemap);

		textArenaName.text = arenaInfos[index].name;
	}

	void OnMajorBossDestroyed()
	{
		StartCoroutine(FadeOutIn());
	}

	IEnumerator FadeOutIn()
	{
		blackOverlay.enabled = true;

		// Fades over 1.5 s and stays black until 4 s in; the fade ignores time scale but
		// WaitForSeconds does not.
		blackOverlay.CrossFadeColor(new Color(0, 0, 0, 1), 1.5f, true, false);

		yield return new WaitForSeconds(4f);

		blackOverlay.CrossFadeColor(new Color(1, 1, 1, 1), 1.5f, true, false);

		yield return new WaitForSeconds(1.5f);

		blackOverlay.enabled = false;
	}

	void OnCriticalHit()
	{
		if (Settings.GetToggleValue(Settings.Setting_Toggle.ScreenShake) == false)
		{
			return;
		}

		// Stops any running shake first so two coroutines never move shakeTransform at once.
		if (shakeIt != null)
		{
			StopCoroutine(shakeIt);
			shakeIt = null;
		}

		shakeIt = ShakeIt(0.5f);
		StartCoroutine(shakeIt);
	}

	IEnumerator ShakeIt(float duration)
	{
		float progress = 1;
		float startTime = Time.time;
		float endTime = startTime + duration;

		while (progress > 0)
		{
			float noiseX = Simplex.Noise(Time.time * 10, 0, 0) - 0.5f;
			float noiseY = Simplex.Noise(0, Time.time * 10, 0) - 0.5f;
			// progress falls linearly from 1 to 0 and squaring it makes the shake die off faster:
			// halfway, the offset is scaled by 0.25.
			float fadeout = progress * progress;

			shakeTransform.localPosition = (new Vector3(noiseX, noiseY, 0) * fadeout) * 20;

			yield return 0;
			progress = (endTime - Time.time) / duration;
		}

		shakeTransform.localPosition = Vector3.zero;
	}
}
