/*
 * Holds a weapon's stats and adjusts them once in Awake from owned upgrades: a damage multiplier,
 * a range bonus or fixed melee range, and extra rounds, before filling the magazine. The Shoot
 * coroutine plays the shot sound, spawns muzzle particles, spends a round and hides missileFake
 * for two seconds. For chainsaws, Shoot raises volume and pitch and Update decays them, spinning
 * any blade and stopping the sound once it fades. Reload refills rounds to maxRounds.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Gun : MonoBehaviour
{
    public string gunName = "Pistol";
    public float delay = 0.9f;
    public float damage = 50;
    public float range = 15;
    public float accuracy;
    public int maxRounds = 6;
    public GameObject fire;
    public GameObject prt;
    public GameObject fire2;
    public float shootDelay;
    public bool chainsaw;
    public bool melee;
    public bool shotgun;
    public bool electro;
    public bool napalm;
    public bool freeze;
    public bool piercing;
    public bool bossFirst;
    public GameObject missileFake;
    public GameObject blade;

    public float hitRange;

    public float myVolume = 1;

    public int rounds = 6;
    
    private float volume = 1;
    private float pitch = 1;

    public static float DamMul()
    {
        float mul = 1;

        // Upgrades are checked highest first here and in the other helpers, so only the best owned
        // tier counts.
        if (UpgradeManager.Has(161))
            mul = 2.0f;
        else if (UpgradeManager.Has(158))
            mul = 1.7f;
        else if (UpgradeManager.Has(54))
            mul = 1.5f;
        else if (UpgradeManager.Has(53))
            mul = 1.35f;
        else if (UpgradeManager.Has(52))
            mul = 1.2f;
        else if (UpgradeManager.Has(51))
            mul = 1.1f;

        return mul;
    }

    public static float DamMulFlamethrower()
    {
        float mul = 1;

        if (UpgradeManager.Has(154))
            mul = 5;
        else if (UpgradeManager.Has(153))
            mul = 4;
        else if (UpgradeManager.Has(152))
            mul = 3;
        else if (UpgradeManager.Has(151))
            mul = 2;

        return mul;
    }

    public static int RangeAdd()
    {
        int add = 0;
        if (UpgradeManager.Has(64))
            add = 4;
        else if (UpgradeManager.Has(63))
            add = 3;
        else if (UpgradeManager.Has(62))
            add = 2;
        else if (UpgradeManager.Has(61))
            add = 1;
        return add;
    }
    public static float RangeChainsaw()
    {
        if (UpgradeManager.Has(20))
            return 3;
        return 2.2f;
    }


    public void Awake()
    {
        if (fire)
            fire.SetActive(false);
        if (audio)
            myVolume = audio.volume;

        // Applied once per Awake, to the inspector value.
        damage *= DamMul();

        // Blade wins over chainsaw; melee guns without either keep their inspector range.
        if( blade)
            range = 4;
        else if (chainsaw)
            range = RangeChainsaw();
		else if(!melee)
            range += RangeAdd();

        // A maxRounds of zero or less means no magazine, and Shoot then never spends rounds.
        if (maxRounds > 0)
        {
            if (UpgradeManager.Has(227))
                maxRounds += 3;
            else if (UpgradeManager.Has(226))
                maxRounds += 2;
            else if (UpgradeManager.Has(225))
                maxRounds ++;
        }
        Reload();
    }

    public IEnumerator Shoot()
    {
        if (chainsaw)
        {
            // Each chainsaw shot pumps volume and pitch back up for Update to decay; a shot while
            // the sound plays only refreshes them.
            volume = 1.5f;
            pitch = 1.2f;

            if (blade)
                pitch = 1.5f;

            if (audio && !audio.isPlaying)
            {
                audio.volume = MUI_data.GetFloat(1);
                if (MUI_data.Get(1))
                    audio.Play();
            }
        }
        else
        {
            if (MUI_data.Get(1) && audio)
            {
                audio.volume = MUI_data.GetFloat(1) * myVolume;
                audio.Play();
            }
        }

        if (fire && prt)
        {
            Instantiate(prt, fire.transform.position, fire.transform.rotation);
            if (fire2)
                Instantiate(prt, fire2.transform.position, fire2.transform.rotation);
        }

		if( (maxRounds > 0) && (rounds > 0) )
			rounds --;

        if (missileFake)
            missileFake.SetActive(false);

        // missileFake stays hidden for 2 seconds after each shot.
        yield return new WaitForSeconds(2);

        if (missileFake)
            missileFake.SetActive(true);
    }
    
    public void Reload()
    {
        rounds = maxRounds;
    }
    
    public void Update()
    {
        if (chainsaw && audio && audio.isPlaying)
        {
            if (blade)
            {
                // The blade spins at 3000 times volume degrees per second, slowing as the sound
                // fades.
                float y = blade.transform.localEulerAngles.y - Time.deltaTime * 3000 * volume;
                Vector3 v = blade.transform.localEulerAngles;
                v.y = y;
                blade.transform.localEulerAngles = v;
                volume -= Time.deltaTime * 0.7f;
            }
            else
                volume -= Time.deltaTime;
            // Without a blade, volume 1.5 falls below 0.1 after 1.4 seconds and the sound stops.
            if (volume < 0.1f)
                audio.Stop();
            else
            {
                pitch -= Time.deltaTime/4;
                // Without a blade, the caps keep volume full for 0.5 seconds and pitch at 1 for
                // 0.8 seconds.
                audio.volume = Mathf.Min(1, volume) * MUI_data.GetFloat(1);
                audio.pitch = Mathf.Min(1, pitch);
            }
        }            
    }
}
