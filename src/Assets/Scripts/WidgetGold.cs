using UnityEngine;
using UnityEngine.UI;

public class WidgetGold : MonoBehaviour
{
    public Text textGold;

    // Screen points of the HUD's gold, Time Cube and Weapon Cube counters; pickups fly to the world point
    // that far in front of the camera.
    public Vector3 goldScreenPoint = new Vector3(640f, 680f, 0f);
    public Vector3 timeCubeScreenPoint = new Vector3(1180f, 680f, 0f);
    public Vector3 weaponCubeScreenPoint = new Vector3(1180f, 620f, 0f);
    public float collectionDistance = 5f;

    static WidgetGold instance;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        GoldBank.onGoldChanged.AddListener(Refresh);
        Refresh();
    }

    void Refresh()
    {
        textGold.text = ClickerUtils.FormatValue(GoldBank.TotalGold());
    }

    public static Vector3 GetPosition()
    {
        return instance.ScreenToWorld(instance.goldScreenPoint);
    }

    public static Vector3 GetTimeCubeCollectionPoint()
    {
        return instance.ScreenToWorld(instance.timeCubeScreenPoint);
    }

    public static Vector3 GetWeaponCubeCollectionPoint()
    {
        return instance.ScreenToWorld(instance.weaponCubeScreenPoint);
    }

    Vector3 ScreenToWorld(Vector3 screenPoint)
    {
        Ray ray = Camera.main.ScreenPointToRay(screenPoint);
        return ray.origin + ray.direction * collectionDistance;
    }
}
