using UnityEngine;

public class UILoader
{
    /// <summary>
    /// Instantiates the prefab at prefabPath (under Resources) as a child of parent.
    /// </summary>
    public static GameObject load(string prefabPath, GameObject parent)
    {
        GameObject go = Object.Instantiate(Resources.Load(prefabPath)) as GameObject;
        if (parent != null)
        {
            go.transform.parent = parent.transform;
        }
        go.transform.localScale = Vector3.one;
        return go;
    }
}
