/*
 * Holds one shop row's transform, buttons and each button's starting position and rotation, with
 * arrays sized to Shop.shopItemsPerRow.
 */
using UnityEngine;
using System;

[System.Serializable]
public class ShopItemData 
{
	
	public int rowIndex=-1;
	
	public Transform row;
	public ShopItemButton[] shopItem;
	public Vector2[] shopItemInitPos;
	public Quaternion[] shopItemInitQuat;
	
	public float height;
	
	public ShopItemData(){
		shopItem=new ShopItemButton[Shop.shopItemsPerRow];
		shopItemInitPos=new Vector2[Shop.shopItemsPerRow];
		shopItemInitQuat=new Quaternion[Shop.shopItemsPerRow];
	}
}
