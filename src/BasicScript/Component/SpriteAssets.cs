using System;
using System.Collections.Generic;
using UnityEngine;

namespace BasicScript.Component
{
    /// <summary>
    /// A list of sprites kept on a prefab (the wheel, item models); code looks them up by name.
    /// </summary>
    public class SpriteAssets : MonoBehaviour
    {
        public SpriteAssetsData data = new SpriteAssetsData();
    }

    /// <summary>
    /// The serialised sprite list of a SpriteAssets.
    /// </summary>
    [Serializable]
    public class SpriteAssetsData
    {
        public List<Sprite> sprites = new List<Sprite>();
    }
}
