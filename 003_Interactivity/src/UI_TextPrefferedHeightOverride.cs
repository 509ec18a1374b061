/*
 * Caps the layout element's preferred height at maxHeight and turns on scrolling only when the
 * text is taller than that. It runs every frame, in edit mode too.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[ExecuteInEditMode]
public class UI_TextPrefferedHeightOverride : MonoBehaviour {
    public TextMeshProUGUI Text;
    public int maxHeight = 100;

	void Start () {
	
	}
	
	// Update is called once per frame
	public void Update () {
        gameObject.GetComponent<LayoutElement>().preferredHeight = Text.preferredHeight < maxHeight? Text.preferredHeight: maxHeight;
        gameObject.GetComponent<ScrollRect>().enabled = Text.preferredHeight > maxHeight;
    }
}
