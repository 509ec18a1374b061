/*
 * Texture choice button on the customize screen. Initialize builds a 256-pixel preview icon from
 * the texture's jersey entry in fixed colours and highlights the button if the team already uses
 * that texture. Select applies the texture through a transform and refreshes the screen. The
 * preview texture belongs to this button and is released in Dispose.
 */
using System;
using dalnevex.soccer;
using ZendaTro;
using UnityEngine;
using UnityEngine.UI;

namespace dalnevex.soccer
{
    public class SelectTextureButton : MonoBehaviour, IDisposable
    {
        [SerializeField] private Image icon;
        [SerializeField] private GameObject highlight;

        private UIScreen_Customize customizeScreen;
        private PaginatedCustomizeWidget widgetParent;
        private string textureId;
        private Texture2D ourTexture;

        public void Initialize(string a_textureId, UIScreen_Customize a_customizeScreen, PaginatedCustomizeWidget a_widgetParent)
        {
            widgetParent = a_widgetParent;
            customizeScreen = a_customizeScreen;
            textureId = a_textureId;
            var gamestate = Manager<GameStateManager>.Instance;
            var texInfo = gamestate.tuning.texturedb.Textures[textureId].textures["jerseys_0"].Clone();
            // Parts 0 to 2 are recoloured with fixed values so every icon is drawn in the same
            // scheme, whatever the team's palette.
            texInfo.parts[0].color = new ColorData(64, 130, 222);
            texInfo.parts[1].color = new ColorData(230, 230, 230);
            texInfo.parts[2].color = new ColorData(50, 50, 100);

            if (gamestate.GetMyTeamData().textureId == a_textureId)
            {
                highlight.SetActive(true);
            }
            else
            {
                highlight.SetActive(false);
            }

            ourTexture = TeamTextureWrangler.generateMergeableTexture(texInfo, 256, "Icon_", 1f);
            // The sprite covers the whole generated texture with a centred pivot.
            icon.sprite = Sprite.Create(ourTexture, new Rect(0, 0, ourTexture.width, ourTexture.height), new Vector2(0.5f, 0.5f));
        }

        public void Dispose()
        {
            // The generated texture is destroyed before the GameObject, since destroying the
            // object alone would not free a runtime-created texture.
            DestroyImmediate(ourTexture);
            ourTexture = null;
            DestroyImmediate(gameObject);
        }

        public void Select()
        {
            widgetParent.DeselectButtons();
            highlight.SetActive(true);
            var gamestate = Manager<GameStateManager>.Instance;
            gamestate.DoTransform(TransformApi.UpdateTeamTexture, new TransformApi.UpdateTeamTextureParams(textureId));
            customizeScreen.UpdateTexture();
            AudioController.Play("Button_Tab");
        }

        public void Deselect()
        {
            highlight.SetActive(false);
        }
    }
}
