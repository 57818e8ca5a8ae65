using UnityEngine;

public class SpriteUtil
{
    /// <summary>
    /// Loads a sprite from Resources, e.g. "Item/20001" or "avator/10".
    /// </summary>
    public static Sprite GetSprite(string path)
    {
        return Resources.Load<Sprite>(path);
    }
}
