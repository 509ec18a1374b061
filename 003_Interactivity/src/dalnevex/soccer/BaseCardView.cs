/*
 * Base for card views that each hold one inventory item. The public methods store the item and
 * hand off to abstract hooks. Main-texture updates fall back to an optional loading sprite, or
 * disable the texture when there is none.
 */
using ZendaTro;
using UnityEngine;

namespace dalnevex.soccer
{
	public abstract class BaseCardView<T>: MonoBehaviour where T : InventoryItemData
	{
		[SerializeField] private Sprite loadingSprite;
		Rect loadingSpriteUVRect = default(Rect);
		
		/// <summary>
		/// OnAwake is not a Unity message, so a subclass must call it for the loading sprite's UV
		/// rect to be filled.
		/// </summary>
		protected void OnAwake()
		{
			if (loadingSprite == null)
			{
				return;
			}
			// Turns the sprite's pixel rect into texture UVs: a 128x64 sprite at (256,0) in a
			// 512x256 texture gives (0.5, 0, 0.25, 0.25).
			loadingSpriteUVRect.Set
			(
				loadingSprite.textureRect.x / loadingSprite.texture.width,
				loadingSprite.textureRect.y / loadingSprite.texture.height,
				loadingSprite.textureRect.width / loadingSprite.texture.width,
				loadingSprite.textureRect.height / loadingSprite.texture.height
			);
		}

		private T itemData;

		public InventoryItemType GetCardType()
		{
			// With no item yet, the type is "any" and GetId returns an empty string.
			return itemData != null ? itemData.inventoryItemType : InventoryItemType.any;
		}

		public string GetId()
		{
			return itemData != null ? itemData._id : string.Empty;
		}

		public void UpdateView(T data, CardTypes.CardInitParams initParams)
		{
			itemData = data;
			OnUpdateView(itemData, initParams);
		}

		public void MinimalUpdate(T data)
		{
			itemData = data;
			OnMinimalUpdate(data);
		}

		public void ForceRefresh()
		{
			OnForceRefresh();
		}

		public void DisableView()
		{
			OnDisableView();
		}

		public virtual void OnRecycle() { }

		protected abstract void OnUpdateView(T data, CardTypes.CardInitParams initParams);
		protected abstract void OnMinimalUpdate(T data);
		protected abstract void OnForceRefresh();
		protected abstract void OnDisableView();

		protected bool IsDummyCard()
		{
			string dummyId = "DUMMY";

			if(itemData != null)
			{
				return itemData._id == dummyId;
			}

			// A view with no item is treated as a dummy card too.
			return true;
		}

		bool FindIfSmallCard()
		{
			return false;
		}

		protected virtual void SetMainTexture(Texture tex, ref Rect uvRect)
		{
			
		}

		protected virtual void DisableMainTexture()
		{
			
		}

		protected virtual void SetMainSprite(Sprite s, ref Rect uvRect)
		{
		}

		public void AttemptSetLoadingSprite()
		{
			if (loadingSprite != null)
			{
				SetMainSprite(loadingSprite, ref loadingSpriteUVRect);
			}
			else
			{
				DisableMainTexture();
			}
		}

		public void UpdateMainTexture(Texture tex, ref Rect uvRect)
		{
			// A null texture falls back to the loading sprite, or disables the texture when no
			// loading sprite is set.
			var canBeSet = tex != null;

			if(canBeSet)
			{
				SetMainTexture(tex, ref uvRect);
			}
			else
			{
				AttemptSetLoadingSprite();
			}
		}
	}
}
