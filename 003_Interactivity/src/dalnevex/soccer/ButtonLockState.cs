using System;
using UnityEngine;

namespace dalnevex.soccer
{
    /// <summary>
    /// The lock shown over a button until its unlock id is unlocked. Initialize hands a screen's
    /// locks their controller; the first time a lock is found unlocked it plays its pop-off
    /// animation and raises OnUnlock, and it stays hidden after that (remembered in the player
    /// prefs).
    /// </summary>
    public class ButtonLockState : MonoBehaviour
    {
        private const string SHOWN_PREF_PREFIX = "ButtonLockState_";

        [SerializeField]
        private string unlockId;

        private IUnlockController _controller;

        public event Action OnUnlock;
        public event Action OnReset;

        public static void Initialize(Component root, IUnlockController controller)
        {
            foreach (ButtonLockState lockState in root.GetComponentsInChildren<ButtonLockState>(true))
            {
                lockState.Setup(controller);
            }
        }

        public static void OnTransitionInComplete(Component root, string animName)
        {
            foreach (ButtonLockState lockState in root.GetComponentsInChildren<ButtonLockState>(true))
            {
                lockState.AttemptUnlock(animName);
            }
        }

        private bool UnlockShown
        {
            get { return PlayerPrefs.GetInt(SHOWN_PREF_PREFIX + unlockId, 0) != 0; }
        }

        private void Setup(IUnlockController controller)
        {
            _controller = controller;
            gameObject.SetActive(!(IsUnlocked() && UnlockShown));

            if (OnReset != null)
            {
                OnReset();
            }
        }

        public bool IsUnlocked()
        {
            return _controller == null || string.IsNullOrEmpty(unlockId) || _controller.IsUnlocked(unlockId);
        }

        public string GetDescription()
        {
            return _controller != null ? _controller.GetDescription(unlockId) : string.Empty;
        }

        /// <summary>
        /// Plays animName on the lock the first time it is found unlocked.
        /// </summary>
        public void AttemptUnlock(string animName)
        {
            if (_controller == null || string.IsNullOrEmpty(unlockId) || UnlockShown || !_controller.AttemptUnlock(unlockId))
            {
                return;
            }

            PlayerPrefs.SetInt(SHOWN_PREF_PREFIX + unlockId, 1);
            PlayerPrefs.Save();

            Animation anim = GetComponent<Animation>();
            if (anim != null && gameObject.activeInHierarchy)
            {
                anim.Play(animName);
            }
            else
            {
                gameObject.SetActive(false);
            }

            if (OnUnlock != null)
            {
                OnUnlock();
            }
        }
    }
}
