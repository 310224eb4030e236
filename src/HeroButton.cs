/*
 * Hides this button's renderer, box collider and child Text renderer while the team already has a
 * soldier of this type, and shows them otherwise.
 */
using UnityEngine;

[System.Serializable]
public class HeroButton : MonoBehaviour
{
    public int type = 29;
    public TeamManager team;
    private Renderer textRenderer;

    public void Awake()
    {
        textRenderer = transform.Find("Text").renderer;
    }
    
    public void OnEnable()
    {
        if (team)
        {
            bool state = !team.HasSoldierOfType(type);
            renderer.enabled = state;
            ((BoxCollider)GetComponent(typeof(BoxCollider))).enabled = state;
            textRenderer.enabled = state;
        }
    }
}
