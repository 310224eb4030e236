/*
 * Holds a soldier type's look, cost, weapon, throwables, flags and prefabs with defaults. GetHP
 * scales the base HP by the best owned health upgrade.
 */
using System;
using UnityEngine;
[Serializable]
public class SetupSoldier : MonoBehaviour
{
    public string myName;
    public Material body;
    public Material helmet;
    public Material button;
    public float speed;
    public int price;
    public GameObject gun;
    public int grenades;
    public int molotov;
    public int dynamite;
    public int acidGrenades;
    public int freezeGrenades;
    public int HP;
    public GameObject missile;
    public bool sentryGun;
    public bool decoy;
    public bool civil;
    public bool hero;
    public CommanderType commander;
    public GameObject sentryGunPrefab;
    public bool birdHunter;
    public GameObject grenadePrefab;
    public float grenadeDelay;
    public bool immuneToThrowers;
    public bool piercing;
    public GameObject shieldPrefab;

    public SetupSoldier()
    {
        speed = 3f;
        price = 100;
        HP = 100;
        commander = CommanderType.none;
        grenadeDelay = 5;
    }

    /// <summary>
    /// The keys are checked from strongest to weakest, so only the first one found applies: 229
    /// gives 2.5, 228 gives 2.2, 206 gives 2 and 205 gives 1.5. The result is truncated, so HP 45
    /// with 2.5 gives 112.
    /// </summary>
    public virtual int GetHP()
    {
        float mul = 1f;
        if (SaveWrapper.HasKey("Upgrade229"))
        {
            mul = 2.5f;
        }
        else if (SaveWrapper.HasKey("Upgrade228"))
        {
            mul = 2.2f;
        }
        else if (SaveWrapper.HasKey("Upgrade206"))
        {
            mul = 2f;
        }
        else if (SaveWrapper.HasKey("Upgrade205"))
        {
            mul = 1.5f;
        }
        return (int)(HP * mul);
    }
}
