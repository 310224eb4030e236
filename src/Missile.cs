/*
 * Flies a projectile toward a target point and detonates it on arrival or overshoot, passing a
 * feed, fire or hit effect to the monster script. SetData must run before the first Update, since
 * it sets the target and velocity, and for meat or fire the arc timing.
 */
using UnityEngine;

[System.Serializable]
public class Missile : MonoBehaviour {

	public float speed = 100f;
	public GameObject explPrefab;
	public GameObject sfxPrefab;
	
	private MonsterScript monsterScript;
	private Vector3 vspeed, target;
	
	private float damage = 10;
	public float damageRange = 10;
	public bool meat, fire;

	Vector3 startPos;
	float dist;

	public float time, flyTime, height;
	bool dead;


	public void Update () {
		if (dead) return;
		transform.position += vspeed * Time.deltaTime;
		time += Time.deltaTime;
		float d;
		if (meat || fire){
			// Half-sine arc over flyTime. For example, a 60-unit shot at speed 100 gives flyTime
			// 0.6 and a peak of 10 at time 0.3.
			float y = startPos.y + Mathf.Sin(3.14f * time / flyTime) * height;
			transform.position = new Vector3(transform.position.x, y , transform.position.z);
		}
		d = Vector3.SqrMagnitude(transform.position - target);
		// It explodes within 1 unit, or once the distance grows, which means it has passed the
		// target.
		if (d < 1 || d > dist) Bum ();
		dist = d;
	}


	public void SetData(Vector3 pos, MonsterScript ms, float dam) {

		if(meat || fire){
			dist = Vector3.Magnitude(transform.position - pos);
			startPos = transform.position;
			height = dist/6;
			flyTime = dist /speed;
			time = 0;
		}
		// This replaces the linear distance with a squared one to match Update's comparison.
		dist = Vector3.SqrMagnitude(transform.position - pos);
		damage = dam;
		monsterScript = ms;
		target = pos;
		transform.LookAt(target);

		vspeed = transform.forward * speed;
	}

	public void Bum () {
		if (explPrefab) Instantiate (explPrefab, transform.position, Quaternion.identity);
		if(sfxPrefab && MUI_data.Get(1)) {
			GameObject obj = (GameObject)Instantiate (sfxPrefab, transform.position, Quaternion.identity);
			Destroy(obj, 4f);
		}
		if(monsterScript) {
			if(meat) monsterScript.FeedMonster(transform.position, damageRange, 5.0f);
			else if(fire) monsterScript.SetFireMonster(transform.position, damageRange, damage);
			else monsterScript.HitMonster(transform.position, damageRange, new Vector4(transform.position.x, 0,transform.position.z, damage));
		}

		// dead stops Update during the two seconds before destruction.
		dead = true;
		renderer.enabled = false;
		Destroy (gameObject, 2);
	}
}
