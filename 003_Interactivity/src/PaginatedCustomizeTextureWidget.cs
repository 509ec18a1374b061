/*
 * Texture page of the paginated customize widget. The texture count comes from the tuning's
 * texture id list, and each page is rebuilt as SelectTextureButton instances placed in the grid.
 * Paging and the page label come from the base class.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using dalnevex.soccer;


public class PaginatedCustomizeTextureWidget : PaginatedCustomizeWidget
{
    [SerializeField]
    private SelectTextureButton textureButtonPrefab;

    private List<SelectTextureButton> textureButtons = new List<SelectTextureButton>();

    public override int Size()
    {
        GameStateManager gsm = Manager<GameStateManager>.Instance;
        return gsm.tuning.texturedb.textureIdList.Count;
    }

    public override void DeselectButtons()
    {
        foreach (SelectTextureButton tb in textureButtons)
        {
            tb.Deselect();
        }
    }

    protected override void unloadPage()
    {
        foreach (SelectTextureButton tb in textureButtons)
        {
            tb.Dispose();
        }

        textureButtons.Clear();
    }

    protected override void loadCurrentPage()
    {
        // Disposes the current buttons and then replaces the list, so no button from the previous
        // page stays tracked.
        foreach (SelectTextureButton tb in textureButtons)
        {
            tb.Dispose();
        }

        textureButtons = new List<SelectTextureButton>();

        int count = 0;

        GameStateManager gsm = Manager<GameStateManager>.Instance;
        foreach (string texture in gsm.tuning.texturedb.textureIdList)
        {
            // Page p builds entries p * itemsPerPage through (p + 1) * itemsPerPage - 1, and the
            // last page may hold fewer.
            if (count == ((currentPage + 1) * itemsPerPage))
                break;

            // Texture data is looked up in the Textures dictionary by each id, in list order.
            if (count >= (currentPage * itemsPerPage))
                CreateTextureButton(gsm.tuning.texturedb.Textures[texture]);

            count++;
        }
    }

    private void CreateTextureButton(ZendaTro.TeamTextureData textureData)
    {
        // SetParent keeps world placement by default, so scale and local position are reset for
        // the grid layout.
        var textureButton = Instantiate(textureButtonPrefab) as SelectTextureButton;
        textureButton.Initialize(textureData.Id, parent, this);
        textureButton.transform.SetParent(grid.transform);
        textureButton.transform.localScale = Vector3.one;
        textureButton.transform.localPosition = Vector3.zero;

        textureButtons.Add(textureButton);
    }
}
