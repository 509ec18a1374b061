/*
 * Palette page of the paginated customize widget. The palette count comes from the tuning's
 * palette id list, and each page is rebuilt as SelectPaletteButton instances placed in the grid.
 * Paging, the page label and when pages load are handled by the base class.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using dalnevex.soccer;


public class PaginatedCustomizePaletteWidget : PaginatedCustomizeWidget
{
    [SerializeField]
    private SelectPaletteButton paletteButtonPrefab;

    private List<SelectPaletteButton> paletteButtons = new List<SelectPaletteButton>();

    public override int Size()
    {
        GameStateManager gsm = Manager<GameStateManager>.Instance;
        return gsm.tuning.texturedb.paletteIdList.Count;
    }

    public override void DeselectButtons()
    {
        foreach (SelectPaletteButton tb in paletteButtons)
        {
            tb.Deselect();
        }
    }

    protected override void unloadPage()
    {
        foreach (SelectPaletteButton tb in paletteButtons)
        {
            tb.Dispose();
        }

        paletteButtons.Clear();
    }

    protected override void loadCurrentPage()
    {
        // Disposes the previous page's buttons before new ones are made.
        unloadPage();

        paletteButtons = new List <SelectPaletteButton>();

        int count = 0;

        GameStateManager gsm = Manager<GameStateManager>.Instance;
        foreach (string palette in gsm.tuning.texturedb.paletteIdList)
        {
            // Walks the id list once and builds buttons only for indices from currentPage *
            // itemsPerPage to just before the next page's start. With 6 per page, page 1 covers
            // ids 6 to 11 and the loop stops at index 12.
            if (count == ((currentPage + 1) * itemsPerPage))
                break;

            if (count >= (currentPage * itemsPerPage))
                CreatePaletteButton(gsm.tuning.texturedb.Palettes[palette]);

            count++;
        }
    }

    private void CreatePaletteButton(ZendaTro.TeamTextureData textureData)
    {
        // Reparenting keeps world placement by default, so scale and local position are reset to
        // let the grid layout place the button.
        var paletteButton = Instantiate(paletteButtonPrefab) as SelectPaletteButton;
        paletteButton.Initialize(textureData.Id, parent, this);
        paletteButton.transform.SetParent(grid.transform);
        paletteButton.transform.localScale = Vector3.one;
        paletteButton.transform.localPosition = Vector3.zero;

        paletteButtons.Add(paletteButton);
    }
}
