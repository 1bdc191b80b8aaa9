using UnityEngine;

public class HorizontalLayoutGroupReversed : MonoBehaviour
{
    public float spacing = 40f;

    // Lays the active children out left to right, the last child first.
    public void NewChildrenAdded()
    {
        float x = 0f;
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            Transform child = transform.GetChild(i);
            if (!child.gameObject.activeSelf)
            {
                continue;
            }
            child.localPosition = new Vector3(x, 0f, 0f);
            x += spacing;
        }
    }
}
