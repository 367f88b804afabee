/*
 * Runs a floating-text animation on a GUIText, which stays idle until a trigger sets the mode in
 * Do. StartMoving makes Update drift the text upward while fading it over duration seconds. SizeUp
 * instead grows the font, then shrinks and fades it. Both paths destroy the object when finished.
 */
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class GuiTextScript : MonoBehaviour
{
    public float scroll = 0.05f;
    private int Do;
    public float duration = 1.5f;
    public float alpha;
    private float Size = 39f;
    private bool SizeTurned;
    
    private Transform _transform;
    
    public void Start()
    {
        // Fading starts from full opacity.
        alpha = 1;
        _transform = transform;
    }

    public void StartMoving()
    {
        Do = 1;
    }

    public void SizeUp()
    {
        Do = 2;
        Size = Screen.width * 0.04f;
        GetComponent<GUIText>().anchor = TextAnchor.UpperCenter;
    }

    public void Update()
    {
        if (Do == 0)
            return;

        if (Do == 1)
        {
            if (alpha > 0)
            {
                Vector3 position = _transform.position;
                position.y += scroll * Time.deltaTime;
                _transform.position = position;

                // Linear fade: with duration 1.5, alpha falls from 1 to 0 in 1.5 seconds, then the
                // object is destroyed.
                alpha -= Time.deltaTime / duration;
                Color color = GetComponent<GUIText>().material.color;
                color.a = alpha;
                GetComponent<GUIText>().material.color = color;
            }
            else
            {
                Destroy(gameObject);
            }
        }

        if (Do == 2)
        {
            if (!SizeTurned)
            {
                // On an 800-pixel-wide screen, Size starts at 32 and passes 40 after about 0.2
                // seconds.
                Size += Time.deltaTime * 40;
                GetComponent<GUIText>().fontSize = (int) Size;

                // SizeTurned is never cleared, so the text grows only once.
                if (Size > Screen.width * 0.05f)
                    SizeTurned = true;
            }

            if (SizeTurned)
            {
                if (Size < Screen.width * 0.02f)
                {
                    Destroy(gameObject);
                }
                else
                {
                    Size -= Time.deltaTime * 50;
                    GetComponent<GUIText>().fontSize = (int) Size;

                    // This fade ignores duration and drops alpha by 3 per second.
                    alpha -= Time.deltaTime * 3;
                    Color color = GetComponent<GUIText>().material.color;
                    color.a = alpha;
                    GetComponent<GUIText>().material.color = color;
                }
            }
        }
    }
}
