using UnityEngine;
using UnityEngine.Networking;

public class LineRendererTest : MonoBehaviour
{
    public GameObject gameObject1;
    public Material mat;
    LineRenderer line;
    void Start ()
    {
        line = gameObject.AddComponent<LineRenderer>();
        line.material = mat;
        line.startWidth = 0.005f;
        line.endWidth = 0.005f;
        line.positionCount = 2;

        // This check runs once, at start, within a radius of 0.5. If several pickups are in range,
        // the last one found sets the line. With none, the line keeps its default points.
        Collider2D[] hit = Physics2D.OverlapCircleAll(transform.position, 0.5f);

        for (int i = 0; i < hit.Length; i++)
        {
            if(hit[i].gameObject.CompareTag("Pickup"))
            {
                line.SetPosition(0, hit[i].gameObject.transform.position);
                line.SetPosition(1, gameObject.transform.position);
            }
        }
    }
}
