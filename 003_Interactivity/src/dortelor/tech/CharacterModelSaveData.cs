using UnityEngine;

namespace dortelor.tech
{
    /// <summary>
    /// The asset a player model's bundle holds: the combined mesh and the names of the bones it is
    /// skinned to, in the mesh's own bone order.
    /// </summary>
    public class CharacterModelSaveData : ScriptableObject
    {
        public Mesh mesh;
        public string[] boneNames;
    }
}
