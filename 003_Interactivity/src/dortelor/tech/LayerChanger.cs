/*
 * Sets one layer on a GameObject and, when rootOnly is false, walks its children depth-first so
 * every descendant ends up on the same layer.
 */
using UnityEngine;

namespace dortelor.tech
{
    /// <summary>
    /// Moves an object, and unless rootOnly its whole hierarchy, to a render layer.
    /// </summary>
    public static class LayerChanger
    {
        public static void MoveToLayer(GameObject root, int layer, bool rootOnly)
        {
            root.layer = layer;
            if (!rootOnly)
            {
                Transform transform = root.transform;
                for (int i = 0; i < transform.childCount; ++i)
                {
                    // Passes false so that grandchildren and deeper levels are reached too.
                    MoveToLayer(transform.GetChild(i).gameObject, layer, false);
                }
            }
        }

        public static void MoveToLayer(Transform root, string layerName, bool rootOnly)
        {
            // LayerMask.NameToLayer returns -1 for a name not defined among the project's layers.
            MoveToLayer(root.gameObject, LayerMask.NameToLayer(layerName), rootOnly);
        }
    }
}
