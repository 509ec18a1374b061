using System.Collections.Generic;
using UnityEngine;

namespace dortelor.tech
{
    /// <summary>
    /// A pooled player model: one skinned mesh whose bones come from a skeleton spawned from the
    /// skeleton pools. Set binds a downloaded mesh (CharacterModelSaveData) to such a skeleton; the
    /// static callbacks are the ObjectPool lifetime rules of the model and skeleton pools.
    /// </summary>
    public class CharacterModel : MonoBehaviour
    {
        public Animator animator;
        public SkinnedMeshRenderer skinnedMesh;
        /// <summary>
        /// The child the spawned skeleton is parented under.
        /// </summary>
        public Transform skeleton;
        /// <summary>
        /// The hierarchy the prefab carries for editing; it is destroyed the first time the model is used.
        /// </summary>
        public Transform prefabRoot;

        [System.NonSerialized]
        public string cacheName;
        [System.NonSerialized]
        public int skeletonIndex = -1;

        /// <summary>
        /// The skeleton root bound by Set, which goes back to its skeleton pool when the model is released.
        /// </summary>
        public Transform rootBone
        {
            get
            {
                return skinnedMesh != null ? skinnedMesh.rootBone : null;
            }
        }

        /// <summary>
        /// Binds the save data's mesh to the skeleton. The save data lists its bones by name; each name is
        /// looked up in the bone index table to find its transform in bones.
        /// </summary>
        public void Set(CharacterModelSaveData saveData, Transform root, Dictionary<string, int> boneIndexTable, Transform[] bones)
        {
            Transform[] meshBones = new Transform[saveData.boneNames.Length];
            for (int i = 0; i < meshBones.Length; ++i)
            {
                int index;
                if (boneIndexTable.TryGetValue(saveData.boneNames[i], out index) && index >= 0 && index < bones.Length)
                {
                    meshBones[i] = bones[index];
                }
            }

            skinnedMesh.sharedMesh = saveData.mesh;
            skinnedMesh.bones = meshBones;
            skinnedMesh.rootBone = root;
        }

        private void Clear()
        {
            cacheName = null;
            skeletonIndex = -1;
            if (skinnedMesh != null)
            {
                skinnedMesh.sharedMesh = null;
                skinnedMesh.rootBone = null;
            }
        }

        public static void sOnModelCreate(Component c)
        {
            ((CharacterModel)c).Clear();
        }

        public static void sOnModelSpawn(Component c)
        {
            CharacterModel model = (CharacterModel)c;
            model.transform.localPosition = Vector3.zero;
            model.transform.localRotation = Quaternion.identity;
            model.transform.localScale = Vector3.one;
        }

        public static void sOnModelRecycle(Component c)
        {
            CharacterModel model = (CharacterModel)c;
            model.Clear();
            if (model.animator != null)
            {
                model.animator.enabled = false;
            }
        }

        public static void sOnSkeletonCreate(Component c)
        {
        }

        public static void sOnSkeletonSpawn(Component c)
        {
            Transform skeleton = (Transform)c;
            skeleton.localPosition = Vector3.zero;
            skeleton.localRotation = Quaternion.identity;
            skeleton.localScale = Vector3.one;
        }

        public static void sOnSkeletonRecycle(Component c)
        {
        }
    }
}
