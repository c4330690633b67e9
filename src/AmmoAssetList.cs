/*
 * Asset listing ammo items, with lookups that return an item, its sprite or its name, by reference
 * or by id. Every sprite and title helper goes through Item, so a missing asset gives null or an
 * empty string, and id -1 counts as no item.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AmmoAssetList", menuName = "Items/AmmoAssetList")]
public class AmmoAssetList : ScriptableObject {
	public AmmoAsset[] items;

	public AmmoAsset Item(AmmoAsset asset) {
		for(int i=0; i<items.Length; i++) {
			if(items[i] == asset) {
				return items[i];
			}
		}
		return null;
	}

	public Sprite Sprite(AmmoAsset asset) {
		AmmoAsset item = Item(asset);
		if(item != null) {
            return item.sprite;
		}
		return null;
	}

	public string Title(AmmoAsset asset) {
		AmmoAsset item = Item(asset);
		if(item != null) {
			return item.name;
		}
		return string.Empty;
	}

	public AmmoAsset Item(int id) {
		if (id == -1) {
			return null;
		}
		for(int i=0; i<items.Length; i++) {
			if(items[i].id == id) {
				return items[i];
			}
		}
		return null;
	}
	
	public Sprite Sprite(int poolId) {
		AmmoAsset item = Item(poolId);
		if(item != null) {
            return item.sprite;
		}
		return null;
	}
	
	public string Title(int poolId) {
		AmmoAsset item = Item(poolId);
		if(item != null) {
			return item.name;
		}
		return string.Empty;
	}
}
