/*
 * Stores weapon definitions set in the Unity inspector and returns one by using the weapon type's
 * enum value as an array index.
 */
using UnityEngine;

public class HeroWeapons : MonoBehaviour {
    public Weapon[] weapons;

    
    [System.Serializable]
    public class Weapon {
        public WeaponType weaponType;
        public Color color;
        public Sprite sprite;
        public string description;
        public Sprite weaponSprite;                         
    }

    public enum WeaponType {
        Pistol,
        FlakCannon,
        SpreadRifle,
        RocketLauncher,
        ParticleBall
    }

    /// <summary>
    /// The enum value is the index, so RocketLauncher (3) returns weapons[3]; entries must follow
    /// enum order, and a missing index throws IndexOutOfRangeException.
    /// </summary>
    public Weapon GetWeapon( WeaponType weaponType ) {
        return weapons[ (int) weaponType ];
    }
}
