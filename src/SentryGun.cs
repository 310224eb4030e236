/*
 * Runs a placed turret: each frame it turns the barrel toward an aim direction, picks a target by
 * mode, and starts a Shoot or Delay coroutine that holds the busy flag while it waits. Awake reads
 * persistent upgrade keys for piercing, turn speed and damage. The Team object's MonsterScript is
 * found lazily in Update and does target searches and area effects. Tesla and laser modes never
 * rotate and pick targets without aiming. The text meshes and menu must be given through the
 * setters before SetSpot, Select or Upgrade, because those call PrintStats and the menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityScript.Lang;
[Serializable]
public class SentryGun : MonoBehaviour
{
    public string myName;
    public int autoAimPrice;
    public Transform barrel;
    public Transform targ;
    public Gun gun;
    public GameObject spot;
    public bool flamethrower;
    public bool tesla;
    public bool freezer;
    public bool laser;
    private GameObject range;
    private TextMesh soldierText;
    private TextMesh soldierTextData;
    private SoldierMenu soldierMenu;
    private TeamManager team;
    private MonsterScript monsterScript;
    /// <summary>
    /// Flat, normalized direction the barrel is turning toward while move is true.
    /// </summary>
    private Vector3 dir;
    private bool move;
    /// <summary>
    /// True while a Shoot or Delay coroutine is waiting, and blocks new target searches in Update.
    /// </summary>
    private bool busy;
    private bool init;
    /// <summary>
    /// Upgrade level of the spot the turret stands on. It scales damage and lengthens freeze time.
    /// </summary>
    private int addUpgrade;
    /// <summary>
    /// Last position passed to SetTarget, used to confirm a target before turning.
    /// </summary>
    private Vector3 vtarget;
    private bool piercing;
    private int price;
    private bool autoAim;
    private float rSpeed;
    private float damageMul;
    public int type;
    /// <summary>
    /// Filled in only by GetFreezeTime, together with maxFreezeTime.
    /// </summary>
    private int freezeRange;
    private float maxFreezeTime;

    public SentryGun()
    {
        myName = "tSentryGun";
        autoAimPrice = 1000;
        price = 300;
        rSpeed = 90f;
        damageMul = 1f;
        type = 1;
    }

    public virtual void SetGunType(int t)
    {
        type = t;
    }

    public virtual int GetGunType()
    {
        return type;
    }

    public virtual void SetSpot(GameObject s)
    {
        spot = s;
        // Reads the spot's upgrade and refreshes the stat text, so the text meshes and gun must
        // already be set.
        addUpgrade = ((Spot)spot.GetComponent(typeof(Spot))).upgrade;
        PrintStats();
    }

    public virtual int GetUpgrade()
    {
        if (!autoAim)
        {
            return 0;
        }
        return 1;
    }

    /// <summary>
    /// Returns -1 when no auto-aim upgrade is on offer: the turret already has it, is tesla or
    /// laser, or key "Upgrade38" is missing.
    /// </summary>
    public virtual int GetUpgradePrice()
    {
        if (!autoAim && !tesla && !laser)
        {
            if (SaveWrapper.HasKey("Upgrade38"))
            {
                return autoAimPrice;
            }
        }
        return -1;
    }

    public virtual bool ShowRotateText()
    {
        return !tesla && !laser && !autoAim;
    }

    public virtual void Upgrade()
    {
        if (!autoAim)
        {
            autoAim = true;
        }
        // Passes -1 to hide the upgrade offer once it has been bought.
        soldierMenu.SetAccuracy(-1);
        PrintStats();
    }

    public virtual void SetPrice(int i)
    {
        price = i;
    }

    public virtual void SetSoldierText(TextMesh s)
    {
        soldierText = s;
    }

    public virtual void SetSoldierTextData(TextMesh s)
    {
        soldierTextData = s;
    }

    public virtual void SetSoldierMenu(GameObject go)
    {
        soldierMenu = (SoldierMenu)go.GetComponent(typeof(SoldierMenu));
    }

    public virtual void Awake()
    {
        // The range circle is parented to the turret and hidden until Select shows it.
        range = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("range_circle"), transform.position + Vector3.up, Quaternion.identity);
        range.transform.parent = transform;
        range.SetActive(false);
        if (SaveWrapper.HasKey("Upgrade85"))
        {
            piercing = true;
        }
        if (SaveWrapper.HasKey("Upgrade40"))
        {
            rSpeed *= 2f;
        }
        // Upgrade39 takes precedence over Upgrade86, so damageMul is 2, 1.5 or 1.
        if (SaveWrapper.HasKey("Upgrade39"))
        {
            damageMul = 2f;
        }
        else if (SaveWrapper.HasKey("Upgrade86"))
        {
            damageMul = 1.5f;
        }
    }

    public virtual void Init()
    {
        // Until an object named "Team" exists, init stays false and Update does nothing else.
        GameObject gameObject = GameObject.Find("Team");
        if (gameObject)
        {
            team = (TeamManager)gameObject.GetComponent(typeof(TeamManager));
            monsterScript = (MonsterScript)gameObject.GetComponent(typeof(MonsterScript));
            init = true;
        }
    }

    public virtual void GrenadeRange(bool v)
    {
    }

    public virtual void Select(bool v)
    {
        range.SetActive(v);
        if (v)
        {
            // Divides by the turret's scale because the circle is its child. Example: range 10
            // with scale 2 gives 5.
            float scale = gun.range / transform.localScale.x;
            range.transform.localScale = new Vector3(scale, scale, scale);
            soldierMenu.SetGrenade(0);
            soldierMenu.SetMolotov(0);
            soldierMenu.SetDynamite(0);
            soldierMenu.SetAccuracy(GetUpgradePrice());
            PrintStats();
        }
    }

    public virtual int GetSellPrice()
    {
        // Example: a price of 300 sells for 150 before the last wave and for a flat 20 during it.
        if (!MissionManager.LastWave())
        {
            return price / 2;
        }
        return 20;
    }

    public virtual void PrintStats()
    {
        soldierText.text = Trl.Get(myName) + "\n";
        if (autoAim)
        {
            soldierText.text += Trl.Get("tuAutoAiming") + "\n";
        }
        else
        {
            soldierText.text += "\n";
        }
        soldierText.text += Trl.Get("tDamage") + "\n";
        soldierText.text += Trl.Get("tRatio") + "\n";
        soldierText.text += Trl.Get("tRange");
        int value = (int)GetDamage();
        if (gun.freeze)
        {
            // GetFreezeTime runs before freezeRange is read, because that call is what fills
            // freezeRange in.
            value = (int)GetFreezeTime();
            if (freezeRange > 0)
            {
                soldierTextData.text = freezeRange + "m " + value + "s\n";
            }
            else
            {
                soldierTextData.text = value + "s\n";
            }
        }
        else if (flamethrower)
        {
            soldierTextData.text = "\n" + value + " /s\n";
        }
        else
        {
            soldierTextData.text = "\n" + value + "\n";
        }
        // Shots per minute. Example: delay 0.5 shows 120/min.
        value = (int)(60 / gun.delay);
        soldierTextData.text += value + "/min\n";
        value = (int)gun.range;
        soldierTextData.text += value + "m";
    }

    /// <summary>
    /// A target must be reported twice within a squared distance of 2 before the barrel turns. The
    /// first call only records it and returns false.
    /// </summary>
    public virtual bool SetTarget(Vector3 pos)
    {
        if (laser || tesla)
        {
            return false;
        }
        if (Vector3.SqrMagnitude(vtarget - pos) > 2)
        {
            vtarget = pos;
            return false;
        }
        dir = pos - transform.position;
        dir.y = 0;
        dir = Vector3.Normalize(dir);
        move = true;
        return true;
    }

    /// <summary>
    /// Spot level 0 gives a multiplier of 1, level 1 gives 1.5, and higher levels use the level
    /// itself. Example: damage 10, level 1, damageMul 2 gives 30.
    /// </summary>
    public virtual float GetDamage()
    {
        float spotMul;

        if (addUpgrade == 0)
        {
            spotMul = 1f;
        }
        else if (addUpgrade == 1)
        {
            spotMul = 1.5f;
        }
        else
        {
            spotMul = addUpgrade;
        }
        // Tesla uses Commander.ElectricMul instead of damageMul, and the flamethrower ignores
        // damageMul.
        if (!tesla)
        {
            if (!flamethrower)
            {
                return gun.damage * spotMul * damageMul;
            }
            return gun.damage * spotMul;
        }
        return gun.damage * spotMul * Commander.ElectricMul();
    }


    public virtual float GetAngle()
    {
        if (!(tesla || laser))
        {
            return barrel.localEulerAngles.y;
        }
        return 0;
    }

    public virtual void SetAngle(float a)
    {
        if (!(tesla || laser))
        {
            Vector3 angles = barrel.localEulerAngles;
            angles.y = a;
            barrel.localEulerAngles = angles;
        }
    }

    /// <summary>
    /// Returns without setting busy if the target is gone. Otherwise busy stays set for gun.delay
    /// seconds, which spaces the shots.
    /// </summary>
    public virtual IEnumerator Shoot(GameObject pTarget)
    {
        if (pTarget == null)
        {
            yield break;
        }
        busy = true;
        if (tesla)
        {
            monsterScript.ElectroChain(barrel.position, pTarget, 4f, gun.missileFake, GetDamage());
        }
        else if (laser)
        {
            barrel.LookAt(pTarget.transform.position + Vector3.up * 1.8f);
            // The Vector4 carries the turret's x and z position, with y zero and the damage in w.
            pTarget.SendMessage("Hit", new Vector4(transform.position.x, 0, transform.position.z, GetDamage()));
        }
        else if (freezer)
        {
            if (freezeRange > 0)
            {
                monsterScript.FreezeMonster(pTarget.transform.position, freezeRange, GetFreezeTime());
            }
            else
            {
                pTarget.SendMessage("HitFreeze", GetFreezeTime());
            }
        }
        else if (flamethrower)
        {
            monsterScript.SetFireMonsterInFrontDist(barrel.position, barrel.forward, gun.range, GetDamage());
        }
        else if (piercing)
        {
            monsterScript.HitMonsterInFrontDist(barrel.position, barrel.forward, gun.range, GetDamage());
        }
        else
        {
            pTarget.SendMessage("Hit", new Vector4(transform.position.x, 0, transform.position.z, GetDamage()));
        }

        StartCoroutine_Auto(gun.Shoot());
        yield return new WaitForSeconds(gun.delay);
        busy = false;
    }

    /// <summary>
    /// When auto-aim finds a monster, it hands it to SetTarget and returns without setting busy, so
    /// Update searches again next frame. Otherwise it idles for gun.delay, capped at 0.5 seconds.
    /// </summary>
    public virtual IEnumerator Delay()
    {
        if (autoAim)
        {
            GameObject target = monsterScript.GetMonsterSentryGun(barrel.position, gun.range);
            if (target)
            {
                SetTarget(target.transform.position);
                yield break;
            }
        }

        busy = true;
        if (gun.delay > 0.5f)
        {
            yield return new WaitForSeconds(0.5f);
        }
        else
        {
            yield return new WaitForSeconds(gun.delay);
        }
        busy = false;
    }

    public virtual void UpdateInfo()
    {
    }

    public virtual void Update()
    {
        float step;
        int steps;
        int i;
        float ahead;
        float side = default;
        if (!init)
        {
            Init();
            return;
        }
        if (move)
        {
            step = Time.deltaTime;
            // Splits the frame into substeps of at most 0.06 s. Example: deltaTime 0.1 gives 2
            // steps of 0.05 s each.
            steps = (int)(1 + step / 0.06f);
            step /= steps;
            for (i = 0; i < steps; i++)
            {
                ahead = Vector3.Dot(barrel.forward, dir);
                side = Vector3.Dot(barrel.right, dir);
                // Near the aim direction, the turn rate is proportional to the side offset and
                // stops below 0.01. Otherwise the barrel turns at rSpeed degrees per second toward
                // the side's sign.
                if (ahead >= 0 && Mathf.Abs(side) <= 0.25f)
                {
                    if (Mathf.Abs(side) > 0.01f)
                    {
                        barrel.Rotate(0, rSpeed * 4f * side * step, 0);
                    }
                    else
                    {
                        move = false;
                    }
                }
                else
                {
                    barrel.Rotate(0, rSpeed * Mathf.Sign(side) * step, 0);
                }
            }
            // side holds the offset measured before the last substep's turn. Above 0.3 the turret
            // skips firing this frame.
            if (Mathf.Abs(side) > 0.3f)
            {
                return;
            }
        }
        if (busy)
        {
            return;
        }
        GameObject target;
        // Tesla picks a monster through GetMonsterTower and laser picks the nearest boss, both in
        // range. Other modes look along the barrel's current facing.
        if (tesla)
        {
            target = monsterScript.GetMonsterTower(barrel.position, gun.range);
        }
        else if (laser)
        {
            target = monsterScript.GetNearestBoss(barrel.position, gun.range);
        }
        else
        {
            target = monsterScript.GetMonsterInFrontDist(barrel.position, barrel.forward, gun.range, flamethrower);
        }
        if (target)
        {
            StartCoroutine_Auto(Shoot(target));
        }
        else
        {
            StartCoroutine_Auto(Delay());
        }
    }

    public virtual void Sell()
    {
    }

    /// <summary>
    /// The first call fixes maxFreezeTime at 4, 7 or 10 and freezeRange at 0, 2 or 3 from upgrades
    /// 233/234 and 236/237, and later calls reuse them. Example: upgrade 233 with spot level 1
    /// gives 8.
    /// </summary>
    public virtual float GetFreezeTime()
    {
        if (maxFreezeTime < 1)
        {
            if (UpgradeManager.Has(234))
            {
                maxFreezeTime = 10;
            }
            else if (UpgradeManager.Has(233))
            {
                maxFreezeTime = 7;
            }
            else
            {
                maxFreezeTime = 4;
            }
            if (UpgradeManager.Has(237))
            {
                freezeRange = 3;
            }
            else if (UpgradeManager.Has(236))
            {
                freezeRange = 2;
            }
            else
            {
                freezeRange = 0;
            }
        }
        return maxFreezeTime + addUpgrade;
    }
}
