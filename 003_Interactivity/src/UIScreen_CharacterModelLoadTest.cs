/*
 * Test screen that loads a character model for resourceId on each start click and keeps every
 * loaded instance, pushed back to a fixed depth. Clean, reached from the clean button or the back
 * button, releases all kept models to the manager and empties the list.
 */
using System;
using System.Collections.Generic;
using dortelor.tech;
using UnityEngine;

public class UIScreen_CharacterModelLoadTest : UIScreen
{
    const int SKELETON_INDEX = 0;

    [SerializeField] private string resourceId = string.Empty;

    /// <summary>
    /// Models loaded by this screen and not yet released. Every successful load adds one.
    /// </summary>
    List<CharacterModel> characters = new List<CharacterModel>();
    
    #region Unity
    
    private void Start()
    {
    }

    private void OnDestroy()
    {
    }
    
    public override void BackButtonSelected()
    {
        //	Clean, if necessary.
        Clean();
        
        base.BackButtonSelected();
    }

    #endregion
    
    #region UI Callbacks
    
    public void OnStartTestClick()
    {
        Debug.Assert(CharacterModelManagerBehaviour.Initialized);
        // Each click loads a further instance, even of the same resource.
        CharacterModelManagerBehaviour.Instance.Load(resourceId, SKELETON_INDEX, OnCharacterModelLoaded);
    }

    private void OnCharacterModelLoaded (System.Object data)
    {
        // A null load result is ignored and nothing is tracked.
        if (data != null)
        {
            CharacterModelManagerBehaviour.LoadData loadData = data as CharacterModelManagerBehaviour.LoadData;
            characters.Add(loadData.model);

            // Keeps local x and y and sets local z to -190.
            Vector3 position = new Vector3(loadData.model.transform.localPosition.x, loadData.model.transform.localPosition.y, -190.0f);
            loadData.model.transform.localPosition = position;
        }
    }

    #endregion

    #region Clean Up

    private void Clean()
    {
        Debug.Assert(CharacterModelManagerBehaviour.Initialized);
        foreach (var character in characters)
        {
            // Every tracked model is released, then the list is emptied so no model is released
            // twice.
            CharacterModelManagerBehaviour.Instance.Release(character);
        }

        characters.Clear();
    }
    
    public void OnCleanClick()
    {
        //	Clean, if necessary.
        Clean();
    }
    #endregion
}
