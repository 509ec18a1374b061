/*
 * Tags a GameObject with an inventory item id and its item type.
 */
using dortelor.tech.ui;
using ZendaTro;
using UnityEngine;

public class InventoryItemId : MonoBehaviour {
	public string id;
	public InventoryItemType type;
}
