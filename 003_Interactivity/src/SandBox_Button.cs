/*
 * Scroller row that shows a group of sandbox buttons. Each slot with a model item gets its label
 * and calls the named method on the sandbox screen; spare slots are hidden.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

public class SandBox_Button : ScrollerItemViewModel<SandBoxButtonsContainer> {

    [SerializeField]
    private List<Text> button_texts;
    [SerializeField]
    private List<Button> buttons;

    public override void Setup(SandBoxButtonsContainer model)
    {
        base.Setup (model);

        // Indexes buttons with the same i, so the buttons list needs at least as many entries as
        // button_texts.
        for(int i = 0; i < button_texts.Count; i++)
        {
            if(i < model.items.Count)
            {
                button_texts[i].text = model.items[i].displayText;
                buttons[i].onClick.AddListener(CallMethod(model.screen, model.items[i].methodName));
            }
            else
            {
                buttons[i].gameObject.SetActive(false);
            }
        }
    }

    UnityAction CallMethod(UIScreen_Sandbox screen, string methodToCall)
    {
        // Captures the screen and method name per button and calls the method by name through
        // MonoBehaviour.Invoke with no delay.
        return () =>
        {
            screen.Invoke(methodToCall, 0);
        };
    }

}
