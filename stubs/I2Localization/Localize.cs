// Stand-in for I2 Localization's Localize component (namespace I2.Loc): puts its term's translation into the
// text component beside it. mTarget is the component written to; left null, OnLocalize finds it (a Text
// first, else a TextMeshProUGUI).
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace I2.Loc
{
    [AddComponentMenu("I2/Localization/I2 Localize")]
    public class Localize : MonoBehaviour
    {
        /// <summary>The term, as set on the component in the scene or prefab.</summary>
        public string mTerm = string.Empty;

        public Object mTarget;

        public void OnLocalize()
        {
            if (string.IsNullOrEmpty(mTerm))
            {
                return;
            }
            if (mTarget == null)
            {
                mTarget = GetComponent<Text>();
                if (mTarget == null)
                {
                    mTarget = GetComponent<TextMeshProUGUI>();
                }
            }

            string translation;
            if (!LocalizationManager.TryGetTermTranslation(mTerm, out translation))
            {
                return;
            }
            Text text = mTarget as Text;
            if (text != null)
            {
                text.text = translation;
                return;
            }
            TextMeshProUGUI textMesh = mTarget as TextMeshProUGUI;
            if (textMesh != null)
            {
                textMesh.text = translation;
            }
        }
    }
}
