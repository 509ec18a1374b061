/*
 * Palette choice button on the customize screen. Initialize shows three swatches from the
 * palette's tuning entry and highlights the button if this is the team's current palette. Select
 * calls the parent widget's DeselectButtons, lights this button, applies the palette through a
 * transform and refreshes the screen's texture.
 */
using System;
using dalnevex.soccer;
using ZendaTro;
using UnityEngine;
using UnityEngine.UI;
using dortelor.loaders.images;

namespace dalnevex.soccer
{
    public class SelectPaletteButton : MonoBehaviour, IDisposable
    {
        [SerializeField] private Image[] colors;
        [SerializeField] private GameObject highlight;
        private string paletteId;
        private UIScreen_Customize customizeScreen;
        private PaginatedCustomizeWidget widgetParent;

        public void Initialize(string a_paletteId, UIScreen_Customize a_customizeScreen, PaginatedCustomizeWidget a_widgetParent)
        {
            widgetParent = a_widgetParent;
            customizeScreen = a_customizeScreen;
            paletteId = a_paletteId;
            var gamestate = Manager<GameStateManager>.Instance;

            // Swatches in order are jersey back colour, shorts back colour and jersey primary
            // colour, so the colors array needs at least three images.
            colors[0].color = ImageCombiner.ToUnityColor(gamestate.tuning.texturedb.Palettes[paletteId].textures["jerseys_0"].back.color);
            colors[1].color = ImageCombiner.ToUnityColor(gamestate.tuning.texturedb.Palettes[paletteId].textures["shorts_0"].back.color);
            colors[2].color = ImageCombiner.ToUnityColor(gamestate.tuning.texturedb.Palettes[paletteId].textures["jerseys_0"].primary.color);

            if (gamestate.GetMyTeamData().paletteId == a_paletteId)
            {
                highlight.SetActive(true);
            }
            else
            {
                highlight.SetActive(false);
            }
        }

        public void Select()
        {
            widgetParent.DeselectButtons();
            highlight.SetActive(true);
            var gamestate = Manager<GameStateManager>.Instance;
            // The team state changes before the screen redraws, so UpdateTexture sees the new
            // palette.
            gamestate.DoTransform(TransformApi.UpdateTeamPalette, new TransformApi.UpdateTeamPaletteParams(paletteId));  
            customizeScreen.UpdateTexture();
            AudioController.Play("Button_Tab");
        }

        public void Deselect()
        {
            highlight.SetActive(false);
        }

        public void Dispose()
        {
            // Destroys the whole button object at once instead of at the end of the frame.
            DestroyImmediate(gameObject);
        }
    }
}
