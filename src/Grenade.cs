/*
 * Flies a thrown projectile along a sine arc from its current position to a target point and
 * explodes on arrival. Awake sets damage from saved upgrades; SetLevel or SetDamage can replace
 * it, and SetMonsterScript supplies the receiver of area effects. SetTarget or SetTargetGO starts
 * the flight, Update moves the grenade each frame, and once the flight time passes Bum spawns
 * effects, applies freeze or fire plus hit damage around it, hits any chosen target object and
 * destroys the grenade.
 */
using UnityEngine;

[System.Serializable]
public class Grenade : MonoBehaviour
{

    private float damage = 100;
    public float damageRange = 10;
    public float speed = 7;
    public GameObject explPrefab;
    public GameObject sfxPrefab;
    public int upgradeable;

    public float explOffset = 0;
    public bool setFire = false;
    public bool setFreeze = false;
    public int rotate;

    private bool fly;
    private Vector3 endPos = Vector3.zero;
    private Vector3 startPos = Vector3.zero;
    private Vector3 velocity = Vector3.zero;
    private float time;
    private float flyTime;
    private float height;
    private MonsterScript monsterScript;
    private int level;
    private GameObject targetGO;

    public void Awake()
    {
        // Base damage from saved upgrades; SetLevel or SetDamage may replace it before impact.
        damage = GetDamage(upgradeable);
    }

    public static int GetDamage( int type, int lev)
    {
        // Each level adds 25 percent: base 300 at level 2 gives 450, times ExplMul, truncated to
        // int.
        return (int)(GetDamage(type) * (1 + lev * 0.25f) * Commander.ExplMul());
    }
    public static int GetDamage( int type)
    {
        // Tiers are checked highest first so the best saved upgrade wins; unknown types fall
        // through to 10.
        switch (type)
        {
            case 1:
                if (SaveWrapper.HasKey("Upgrade159"))
                    return 2000;
                else if (SaveWrapper.HasKey("Upgrade37"))
                    return 1200;
                else if (SaveWrapper.HasKey("Upgrade36"))
                    return 700;
                else if (SaveWrapper.HasKey("Upgrade34"))
                    return 400;
                else if (SaveWrapper.HasKey("Upgrade33"))
                    return 300;
                else
                    return 200;
            case 2:
                if (SaveWrapper.HasKey("Upgrade160"))
                    return 3000;
                else if (SaveWrapper.HasKey("Upgrade124"))
                    return 2000;
                else if (SaveWrapper.HasKey("Upgrade123"))
                    return 1300;
                else if (SaveWrapper.HasKey("Upgrade122"))
                    return 800;
                else if (SaveWrapper.HasKey("Upgrade121"))
                    return 500;
                else
                    return 300;
            case 3:
                return 30;
            case 4:
                return 10;
            case 5:
                if (SaveWrapper.HasKey("Upgrade50"))
                    return 2000;
                else if (SaveWrapper.HasKey("Upgrade49"))
                    return 1500;
                else if (SaveWrapper.HasKey("Upgrade48"))
                    return 1000;
                else
                    return 500;
        }
		return 10;			
    }
    
    public void SetLevel( int i)
    {
        level = i;
        damage = GetDamage(upgradeable,level);
    }

    public void SetTarget(Vector3 target)
    {
        endPos = target;
        startPos = transform.position;
        fly = true;
        float dist = Vector3.Distance(startPos, endPos);
        // A 21-unit throw at speed 7 flies 3 seconds and peaks 3.5 units above the start height.
        height = dist/6;
        flyTime = dist / speed;
        time = 0;
        velocity = Vector3.Normalize(endPos - startPos) * speed;
        // Vertical motion comes only from the sine arc in Update.
        velocity.y = 0;
    }

    public void SetTargetGO(GameObject go)
    {
        targetGO = go;
        SetTarget(go.transform.position);
    }

    public void SetDamage(float d)
    {
        damage = d;
    }
    public void SetMonsterScript(MonsterScript imonsterScript)
    {
        monsterScript = imonsterScript;
    }
    

    public void Bum() {
    	
        Vector3 realEnd = endPos;
        // Effects appear at the target point near the ground, while damage below is centered on
        // the grenade's own flattened position.
        realEnd.y = 0.2f+explOffset;
        if (explPrefab)
            Instantiate(explPrefab, realEnd, Quaternion.identity);
        if (sfxPrefab && MUI_data.Get(1))
        {
            GameObject go = (GameObject)Instantiate(sfxPrefab, realEnd, Quaternion.identity);
            Destroy(go, 4);
        }

        Vector3 v = transform.position;
        v.y = 0;

        if (monsterScript)
        {
            // Freeze replaces the hit; fire is applied in addition to it.
            if ( setFreeze)
            {
                monsterScript.FreezeMonster( v, damageRange, damage);
            }
            else
            {
                if( setFire)
                    monsterScript.SetFireMonster(v, damageRange, damage);
                monsterScript.HitMonster(v, damageRange, new Vector4(v.x, 0, v.z, -damage));
            }
        }

       	// A target from SetTargetGO is hit as well, with only the damage set in the Hit vector.
       	if(targetGO)
        	targetGO.SendMessage("Hit", new Vector4(0, 0, 0, damage));
            
        Destroy(gameObject);
    }

    public void Update()
    {
        if (fly)
        {
            time += Time.deltaTime;
            if (time > flyTime)
                Bum();
            else
            {
                transform.position = startPos + velocity * time;
                // sin(pi t / flyTime) rises from 0 to 1 at mid-flight and back, so the arc ends at
                // the start height, not at endPos.y.
                float l = startPos.y + Mathf.Sin((3.14f) * time / flyTime) * height;
                Vector3 v = transform.position;
                v.y = l;
                transform.position = v;
                // rotate below 1 keeps the grenade facing its end point; otherwise it spins about
                // x at rotate degrees per second.
                if (rotate < 1)
                    transform.LookAt(endPos);
                else
                    transform.Rotate(-Time.deltaTime * rotate,0, 0);
            }
        }
    }
}
