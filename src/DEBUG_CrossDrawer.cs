using UnityEngine;

public class DEBUG_CrossDrawer : MonoBehaviour
{
    public static DEBUG_CrossDrawer implementer;

    public float crossSize = 0.2f;

    // Runs through every hue once a second.
    public Color timedRainbowColor => Color.HSVToRGB(Time.time % 1, 1, 1);

    void Awake()
    {
        implementer = this;
    }

    public void DEBUG_DrawVariablePointCross(Vector3 point, Color color)
    {
        foreach (Vector3 axis in new[] { Vector3.right, Vector3.up, Vector3.forward })
        {
            Debug.DrawLine(point - axis * crossSize, point + axis * crossSize, color);
        }
    }
}
