using UnityEngine;

/// <summary>
/// Object appear by increasing [0.0 - 1.0] alpha value of every renders under this object
/// </summary>
[AddComponentMenu("Scripts/Objects/ObjectAppear")]
public class ObjectAppear : MonoBehaviour
{
    private Component[] renderers;
    private float alpha = 0.0f;

    private void Start()
    {
        renderers = GetComponentsInChildren<Renderer>();

        setAlpha(alpha);
    }

    private void Update()
    {
        // Alpha rises by 0.01 per frame, so a full fade-in takes about 100 frames.
        alpha += 0.01f;
        alpha = Mathf.Min(alpha, 1.0f);
        setAlpha(alpha);

        if (alpha == 1.0f)
        {
            // Removes only this component once alpha reaches 1; the clamp with Min guarantees that
            // exact value.
            Destroy(GetComponent<ObjectAppear>());
        }
    }

    public void setAlpha(float newAlpha)
    {
        foreach(Renderer r in renderers)
        {
            foreach(Material m in r.materials)
            {
                // Keeps the existing RGB, so only alpha changes over
                // time.
                m.color = new Color(m.color.r, m.color.g, m.color.b, newAlpha);
            }
        }
    }
}
