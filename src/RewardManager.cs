/*
 * Keeps one reward box, which spawns at a random "Spot"-tagged object when a timer runs out and no
 * soldier stands there, follows that spot while alive, and is hidden when Found is called. alive
 * is static and shared, and Awake sets instance for Found. Collecting resets the timer according
 * to upgrade keys, and both spawning and collecting play a random clip when MUI_data.Get(2) is
 * true.
 */
using UnityEngine;

/// <summary>
/// Reward manager.
/// </summary>
[System.Serializable]
public class RewardManager : MonoBehaviour
{
	public static bool alive;
	static public Vector3 myPos = Vector3.zero;

	public AudioClip[] sfxAvailable;
	public AudioClip[] sfxCollected;
	GameObject box;
	public GameObject[] spots;
	public Transform select;
	public Transform boxT;
	GameObject mySpot;
	float time;
	TeamManager team; // Команда.
	GameObject nextSpot;

    public static RewardManager instance;
    public void Awake () {instance = this;}

    // Use this for initialization
    public void Start ()
	{
		alive = false;
		GameObject find = GameObject.Find("Team");
		team = (TeamManager)find.GetComponent( typeof(TeamManager) );
		spots = GameObject.FindGameObjectsWithTag("Spot");
		// The first spawn attempt comes 120 s after start.
		time = Time.time + 120;

		audio.volume = 1;
		audio.pitch = 1;

		select.localPosition = Vector3.zero;
		boxT.localPosition = Vector3.zero;
	}
	
	public bool SpawnBox(GameObject spot)
	{
		if(alive) return false;
		// While the team spawn menu is showing, the spawn is refused and retried one second later.
		if(team.spawnMenuButtons.activeSelf) { time = Time.time + 1; return false; }

		mySpot = spot;
		transform.position = spot.transform.position;
		myPos = spot.transform.position;
		alive = true;
		team.Print();

		if(MUI_data.Get(2))
		{
			AudioClip ac = sfxAvailable[Random.Range(0,sfxAvailable.Length)];
			audio.clip = ac;
			audio.volume = MUI_data.GetFloat(2);
			audio.Play();
		}

		return true;
	}

	// Update is called once per frame
	public void Update ()
	{
		// Вращение
		if(alive)
		{
			if(select) select.Rotate(new Vector3(0,0,1), Time.deltaTime * 50);
			transform.position = mySpot.transform.position;
		}
		else // Если не налетели
		{
			if(time < Time.time)
			{
				int i = Random.Range(0, spots.Length);
				GameObject t = team.GetSoldierOnSpot(spots[i]);
				// If the spot is occupied, another random spot is tried one second later.
				if(!t) SpawnBox(spots[i]);
				else time = Time.time + 1;
			}
		}
	}

	static public void Found()
	{
		if(instance) instance.FoundInternal();
	}

	public void FoundInternal()
	{
		if(!alive) return;
		alive = false;

		// Hidden by moving it to x 200 rather than by deactivating it.
		transform.position = new Vector3(200, transform.position.y, transform.position.z);

		// Upgrade72 is checked first and gives 120 s, Upgrade71 gives 180 s, and otherwise the
		// wait is 240 s.
		if( SaveWrapper.HasKey("Upgrade72") ) time = Time.time + 120;
		else
		if( SaveWrapper.HasKey("Upgrade71") ) time = Time.time + 180;
		else time = Time.time + 240;
		team.Print();

		if(MUI_data.Get(2))
		{
			AudioClip ac = sfxCollected[Random.Range(0,sfxCollected.Length)];
			audio.volume = MUI_data.GetFloat(2);
			audio.clip = ac;
			audio.Play();
		}
	}
}
