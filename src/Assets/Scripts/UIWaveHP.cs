/*
 * Each frame draws the current arena's remaining HP as text and as a bar 190 units wide at full
 * HP, along with the boss timer. The timer text and its scrollbar appear only in boss arenas,
 * which is rechecked whenever the arena moves forward or back.
 */
using UnityEngine;
using UnityEngine.UI;


public class UIWaveHP : MonoBehaviour
{
    public Text textArenaName;
    public Text textWaveHP;
    public Text textBossTime;
    public RectTransform rectTransformHP;
    public Scrollbar scrollbarBossTime;

    // Use this for initialization
    void Start ()
    {
        Arena.onNextArena.AddListener(OnArenaChanged);
        Arena.onPrevArena.AddListener(OnArenaChanged);

        OnArenaChanged ();
    }

    void OnArenaChanged ()
    {
        scrollbarBossTime.gameObject.SetActive (Arena.IsBossArena ());
        textBossTime.gameObject.SetActive (Arena.IsBossArena ());
    }

    // Update is called once per frame
    void Update ()
    {
        double latestRemainingHP = Arena.RemainingArenaHP();
        textWaveHP.text = ClickerUtils.FormatValue(latestRemainingHP) + " HP";

        // Zero total HP gives an empty bar rather than a division by zero. For example, 50 of 200
        // HP gives 0.25, a width of 47.5.
        double waveProgress = (Arena.TotalArenaHP() == 0.0) ? 0.0 : (latestRemainingHP / Arena.TotalArenaHP());
        rectTransformHP.sizeDelta = new Vector2((float)(waveProgress * 190.0), 5.0f);

        float bossTimeRemaining = Arena.GetBossTimeRemaining();
        textBossTime.text = ClickerUtils.FormatSeconds(bossTimeRemaining);
        // The fraction of boss time left sets the scrollbar handle size: 15 of 30 seconds gives a
        // half-size handle.
        scrollbarBossTime.size = bossTimeRemaining / Arena.GetBossTimeTotal();

    }
}
