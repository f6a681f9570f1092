/*
 * Pairs a name with a sprite, both editable in the Inspector.
 */
using System;
using UnityEngine;

namespace TankMerger
{
    [Serializable]
    public class ImageMapping
    {
        public string name;
        public Sprite image;
    }
}
