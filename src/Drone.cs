/*
 * Flies a gun drone at a fixed height inside a rectangle spanned by Spot-tagged objects, chasing
 * and shooting targets picked by a MonsterScript. InitDrone sets the height, bounds, home point,
 * squared ranges and timers; Start waits a second, finds MonsterScript on the Team object, reads
 * upgrade damage and sets init, which unlocks Update. Each frame Update turns toward the target
 * and closes in until within range, then fires and retargets, backs off when too close, or heads
 * home without a target; afterwards it damps, moves and clamps the drone. While a target exists, a
 * coroutine switches to the nearest monster tower in range every 1.1 seconds.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Drone : MonoBehaviour
{
    public GameObject firePrefab;
    public GameObject rocketPrefab;
    public Transform[] barrel;
    
    public float range = 8;
    public float damage = 1000;
    public float rocketDamage = 1000;
    public float speed = 10;
    public float shootDelay = 0.5f;
    /// <summary>
    /// Shared gate for FindTarget and Fire; only FindTarget advances it, by shootDelay.
    /// </summary>
    private float time;
    private float rocketTime;
    private MonsterScript monsterScript;
    private bool init;

    private float minRange = 1;
    private float maxRange = 10;
    public GameObject pTarget;
    public Vector3 vSpeed = Vector3.zero;
    public Vector3 vDrift = Vector3.zero;
    private bool hasRocket;

    private float myVolume = 1;

    public float heigth = 4;
    public Vector2 min = Vector2.zero;
    public Vector2 max = Vector2.zero;
    public Vector3 center = Vector3.zero;
    public Vector3 home = Vector3.zero;

    public IEnumerator Start()
    {
        if (audio)
            myVolume = audio.volume;

        // Update returns early until init is set below, so the drone stays idle for this first
        // second.
        yield return new WaitForSeconds(1);

        GameObject go = GameObject.Find("Team");
        monsterScript = (MonsterScript)go.GetComponent(typeof(MonsterScript));
        init = true;

        // Each damage chain checks the highest tier first, so the best saved upgrade wins.
        if (SaveWrapper.HasKey("Upgrade210"))
            hasRocket = true;
        if (SaveWrapper.HasKey("Upgrade212"))
            rocketDamage = 3000;
        else if (SaveWrapper.HasKey("Upgrade211"))
            rocketDamage = 2000;
        else
            rocketDamage = 1000;
        if (SaveWrapper.HasKey("Upgrade214"))
            damage = 2000;
        else if (SaveWrapper.HasKey("Upgrade213"))
            damage = 1500;
        else
            damage = 1000;

        StartCoroutine(FindBetterTarget());
    }

    public void InitDrone(float h)
    {
        heigth = h;

        Vector3 v = transform.position;
        v.y = heigth;
        transform.position = v;
        CreateBoundaries();
        
        home = center;
        // Each height gets its own home row: h = 4 puts home 7 units below the center's z, h = 6
        // puts it 7 above.
        home.z += (h-5)*7;

        // Ranges are kept squared to compare with sqrMagnitude: range 8 gives 64, and 16 keeps the
        // drone at least 4 units away.
        maxRange = range * range;
        minRange = 16;

        time = Time.time;
        rocketTime = Time.time + 10;

        // Heading depends on height (h = 1 turns 90 degrees), and the drift of a quarter unit per
        // second follows that heading.
        transform.Rotate(0, h * 90, 0);
        vDrift = transform.forward / 4;
        transform.position = home;

        v = transform.position;
        v.y = heigth;
        transform.position = v;
    }

    public void FindTarget()
    {
        if (time > Time.time) return;
        
        pTarget = monsterScript.GetZombieInRange(transform.position, range);
        if(!pTarget)
            pTarget = monsterScript.GetNearestMonsterTower(home, range*3);
        
        time = Time.time + shootDelay;
    }

    public IEnumerator FindBetterTarget()
    {
        while (true)
        {
            if (pTarget)
            {
                GameObject pTarget2 = monsterScript.GetNearestMonsterTower(transform.position, range);
                if (pTarget2)
                    pTarget = pTarget2;
            }
            yield return new WaitForSeconds(1.1f);
        }
    }
	
    public void MoveToTarget(Vector3 v)
    {
        vSpeed += Vector3.Normalize(v) * speed * Time.deltaTime;
    }

    public void Fire()
    {
        if (time > Time.time)
            return;
        audio.volume = myVolume * MUI_data.GetFloat(1);
        if (MUI_data.Get(1))
            audio.Play();
        // w carries the damage, x and z the drone's ground position.
        pTarget.SendMessage("Hit", new Vector4(transform.position.x, 0, transform.position.z, damage));
        for (int i = 0; i < barrel.Length; i++)
        {
            GameObject go = (GameObject)Instantiate(firePrefab, barrel[i].position, barrel[i].rotation);
            go.transform.parent = transform;
        }
        // Clearing the target lets FindTarget, called next in Update, choose a new one.
        pTarget = null;

    }

    public void FireRocket()
    {
        if (!hasRocket || rocketTime >= Time.time)
            return;
        // Rockets first fire 10 seconds after InitDrone, then at most every 7 seconds, aimed one
        // unit above the target.
        rocketTime = Time.time + 7;
        GameObject go = (GameObject)Instantiate(rocketPrefab, barrel[0].position, barrel[0].rotation);
        if (go)
        {
            Missile m = (Missile)go.GetComponent(typeof(Missile));
            m.SetData(pTarget.transform.position + Vector3.up, monsterScript, rocketDamage);
        }
    }

    public void Update()
    {
        if (!init)
            return;

        if (pTarget)
        {
            Vector3 v = pTarget.transform.position - transform.position;
            v.y = 0;
            // Projection on the right axis gives turn direction and rate, capped at 3 degrees per
            // frame: a target 10 units to the right turns the drone 3 degrees.
            float dot = Mathf.Clamp(Vector3.Dot(transform.right,v),-3,3);
            transform.Rotate(0, dot, 0);
            float sqrDist = v.sqrMagnitude;
            if (sqrDist > maxRange)
                MoveToTarget(v);
            else
            {
                FireRocket();
                // Fire checks time before FindTarget resets it, so one shot and one new target
                // happen per shootDelay.
                Fire();
                FindTarget();
                if (sqrDist < minRange)
                    MoveToTarget(-v);
            }
        }
        else
        {
            FindTarget();
            if (pTarget == null)
                MoveToTarget(home - transform.position);
        }

        // Velocity decays exponentially: at 0.02 seconds per frame it loses 2 percent each frame.
        vSpeed -= vSpeed * Time.deltaTime;
        transform.position = transform.position + (vSpeed + vDrift) * Time.deltaTime;
        Clamp();

        {
            float h = heigth;
            Vector3 v = transform.position;
            v.y = h;
            transform.position = v;
        }
    }

    /// <summary>
    /// Computes the x/z bounding box of all Spot-tagged objects, storing z in the y components of
    /// min and max, plus its center. At least one Spot must exist, since gos[0] throws on an empty
    /// array.
    /// </summary>
    public void CreateBoundaries()
    {
        GameObject[] gos = GameObject.FindGameObjectsWithTag("Spot");
        Vector3 v = gos[0].transform.position;
        min.x = v.x;
        max.x = v.x;
        min.y = v.z;
        max.y = v.z;
        
        foreach( GameObject go in gos)
        {
           v = go.transform.position;
            if (v.x < min.x)
                min.x = v.x;
            if (v.x > max.x)
                max.x = v.x;
            if (v.z < min.y)
                min.y = v.z;
            if (v.z > max.y)
                max.y = v.z;

        }

        // Narrow areas are padded: a z extent from 0 to 6 becomes -5 to 11.
        if (max.y - min.y < 10)
        {
            min.y -= 5;
            max.y += 5;
        }

        center = new Vector3((min.x + max.x) / 2, 0, (min.y + max.y) / 2);
    }
    /// <summary>
    /// Keeps the drone inside the Spot rectangle on x and z; height is reset by the caller.
    /// </summary>
    public void Clamp()
    {
        {
            float x = transform.position.x;
            Vector3 v = transform.position;
            v.x = Mathf.Clamp(x, min.x, max.x);
            transform.position = v;
        }
        {
            float x = transform.position.z;
            Vector3 v = transform.position;
            v.z = Mathf.Clamp(x, min.y, max.y);
            transform.position = v;
        }
    }
}
