using UnityEngine;

/// <summary>
/// A menu button: a click sends fun with param to the parent, unless a map drag has locked the
/// buttons.
/// </summary>
[System.Serializable]
public class Button : MonoBehaviour
{
	public GameObject parent;
	public string fun;
	public int param;

	private static bool locked;

	public static void Lock() { locked = true; }
	public static void Unlock() { locked = false; }

	public void SetParentFunParam(GameObject go, string f, int p)
	{
		parent = go;
		fun = f;
		param = p;
	}

	public void SetText(string text)
	{
		Transform t = transform.Find("Text");
		((TextMesh)(t ? t.GetComponent(typeof(TextMesh)) : GetComponent(typeof(TextMesh)))).text = text;
	}

	public void StartPulse() { gameObject.SendMessage("PulseOn"); }
	public void StopPulse() { gameObject.SendMessage("PulseOff"); }

	public void OnMouseUpAsButton()
	{
		if (locked || !parent) return;
		parent.SendMessage(fun, param);
	}
}
