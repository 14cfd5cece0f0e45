/*
 * Drives one row of the shop list. Initialize caches the named child transforms, renderers and
 * starting poses. SetIndex then maps a list position to an item for the current shop mode and
 * fills in the icon, texts and level slots, and SetupBuyButtonState prices the item and picks a
 * state. SetState turns that state into visibility, buy-button enablement and saturation. OnBuy
 * plays purchase feedback and refreshes the texts that depend on level. Awake must run before
 * Initialize, and Initialize before the rest, because every helper indexes the cached arrays.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class ShopItemButton : PunchOnSelectButton
{
	/// <summary>
	/// These four static tables are indexed by TextType, and textTypeElement maps each text type to
	/// the element that hosts it. Entry i of each table configures the ShopTextData that Initialize
	/// builds for text type i.
	/// </summary>
	[NonSerialized]
	public static int[] multiLineCount = new int[] { 1, 1, 1, 1, 3 };

	[NonSerialized]
	public static float[] textFontSize = new float[] { 0.4f, 0.2f, 0.23f, 0.2f, 0.14f };

	[NonSerialized]
	public static float[] textTypeSize = new float[] { 18.0f, 10.75f, 4.1f, 5.4f, 9.7f };

	[NonSerialized]
	public static ShopItemElement[] textTypeElement = new ShopItemElement[]
	{
		ShopItemElement.CATEGORY,
		ShopItemElement.TITLE,
		ShopItemElement.PRICE_BUTTON_TEXT,
		ShopItemElement.STOCK,
		ShopItemElement.DESC
	};

	/// <summary>
	/// Matches the six Slot_0x groups in shopItemElementName, and bounds the loops in SetLevel and
	/// SetupLevelTransform.
	/// </summary>
	[NonSerialized]
	public static int maxSlotCount = 6;

	public ShopItemButtonState shopItemButtonState = ShopItemButtonState.AVAILABLE;

	/// <summary>
	/// Child paths in the same order as ShopItemElement, so index i of every per-element array
	/// belongs to the enum member with value i. Reordering one list without the other misaligns
	/// every lookup.
	/// </summary>
	private string[] shopItemElementName = new string[]
	{
		"Icon",
		"Price_Button",
		"Price_Button/Coin",
		"Price_Button/Price_Text",
		"Price_Button/Price_Text/Price_Text_Shadow",
		"Slot_00",
		"Slot_00/Slot/Slot_00",
		"Slot_00/Slot/Slot_Empty_00",
		"Slot_01",
		"Slot_01/Slot/Slot_01",
		"Slot_01/Slot/Slot_Empty_01",
		"Slot_02",
		"Slot_02/Slot/Slot_02",
		"Slot_02/Slot/Slot_Empty_02",
		"Slot_03",
		"Slot_03/Slot/Slot_03",
		"Slot_03/Slot/Slot_Empty_03",
		"Slot_04",
		"Slot_04/Slot/Slot_04",
		"Slot_04/Slot/Slot_Empty_04",
		"Slot_05",
		"Slot_05/Slot/Slot_05",
		"Slot_05/Slot/Slot_Empty_05",
		"Title",
		"Title/Title_Shadow",
		"Stock",
		"Stock/Stock_Shadow",
		"Category",
		"Category/Category_Shadow",
		"Desc",
		"Desc/Desc_Shadow"
	};

	/// <summary>
	/// Null where the child is missing or has no Renderer. ShowElement and HideAll skip null
	/// entries, so elements without a renderer are never shown or hidden through them.
	/// </summary>
	private Renderer[] shopItemElementRenderer = new Renderer[(int)ShopItemElement.COUNT];

	private Transform[] shopItemElementTrans = new Transform[(int)ShopItemElement.COUNT];

	private Vector3[] shopItemElementInitScale = new Vector3[(int)ShopItemElement.COUNT];

	/// <summary>
	/// Rest rotations captured in Initialize; OnBuy passes them to Shop.PunchRot as the pose the
	/// slot returns to.
	/// </summary>
	private Vector3[] shopItemElementInitLocalEuler = new Vector3[(int)ShopItemElement.COUNT];

	private Transform trans;

	private ButtonEx priceButton;

	/// <summary>
	/// One entry per TextType, created in Initialize; SetText and EnableText assume the entry
	/// exists.
	/// </summary>
	private ShopTextData[] textData = new ShopTextData[5];

	private GameObject currentIconPrefab;

	/// <summary>
	/// Instance owned by this button; SetIcon destroys it before it assigns or clears a new one.
	/// </summary>
	private GameObject currentIcon;

	/// <summary>
	/// Exists only while the buy highlight is on; EnableBuyButtonHighlight creates and destroys it.
	/// </summary>
	private HighlightMesh buyButtonHighlight;

	public virtual ButtonEx GetPriceButton()
	{
		return priceButton;
	}

	public virtual void Awake()
	{
		// Initialize searches under this cached transform, so Awake has to run first.
		trans = transform;
	}

	public virtual void Initialize()
	{
		for (int i = 0; i < shopItemElementName.Length; i++)
		{
			// Find returns null for a missing path, and the check below then leaves that element's
			// scale, rotation and renderer at their defaults.
			shopItemElementTrans[i] = trans.Find(shopItemElementName[i]);
			if (shopItemElementTrans[i])
			{
				shopItemElementInitScale[i] = shopItemElementTrans[i].localScale;
				shopItemElementInitLocalEuler[i] = shopItemElementTrans[i].localEulerAngles;
				shopItemElementRenderer[i] = shopItemElementTrans[i].gameObject.GetComponent(typeof(Renderer)) as Renderer;
			}
		}
		for (int j = 0; j < 5; j++)
		{
			// The null check lets Initialize run again without replacing text objects, while the
			// transforms are fetched again each time.
			if (textData[j] == null)
			{
				textData[j] = new ShopTextData(shopItemElementTrans[(int)textTypeElement[j]], textTypeSize[j], textFontSize[j], multiLineCount[j]);
			}
		}
	}

	public virtual void SetIndex(int n)
	{
		// List positions 0 and 1 are blank, position 2 is the category header, and position n from
		// 3 on shows shop item n - 3. Example with 4 items: n = 3..6 give items 0..3, and n = 7
		// gives param 4, which is not below 4, so the row is empty.
		int shopItemCount = Shop.instance.GetShopItemCount();
		param = n - 3;
		if (n < 2 || param >= shopItemCount)
		{
			SetState(ShopItemButtonState.EMPTY);
		}
		else if (n == 2)
		{
			SetState(ShopItemButtonState.TITLE);
		}
		else
		{
			// A negative purchase index means this shop item has nothing to show, so the row is
			// emptied.
			param = Shop.instance.ShopItem2PurchaseIndex(param);
			if (param < 0)
			{
				SetState(ShopItemButtonState.EMPTY);
			}
			else
			{
				// The price button is looked up only on this path, so header and empty rows keep
				// whatever was set before; the helpers that use it check for null.
				priceButton = shopItemElementTrans[(int)ShopItemElement.PRICE_BUTTON].gameObject.GetComponent(typeof(ButtonEx)) as ButtonEx;
				Profile currentProfile = SaveData.instance.CurrentProfile();
				EnableText(TextType.TITLE, true);
				ShowElement(ShopItemElement.PRICE_BUTTON, true);
				ShowElement(ShopItemElement.PRICE_BUTTON_TEXT, true);
				int ownedLevel = 0;
				int dataIndex = 0;
				string descKey = null;
				switch (Shop.instance.shopMode)
				{
				case ShopMode.UPGRADE_MODE:
				{
					// The next pending purchase of this upgrade line. dataIndex is clamped to the
					// last data entry, e.g. level 6 with 4 entries uses entry 3.
					int purchaseIndex = ConstData.instance.improvementShop[param].FindNextPurchase();
					ConstData.ImprovementPurchaseData.ImprovementPurchaseID purchase = ConstData.instance.improvementShop[param].GetPurchase(purchaseIndex);
					Profile.ImprovementData improvementData = ConstData.instance.improvement[(int)purchase.improvement];
					ownedLevel = currentProfile.improvement[(int)purchase.improvement];
					dataIndex = Mathf.Min(purchase.level, improvementData.data.Length - 1);
					SetupLevelTransform();
					// A per-level icon override wins over the improvement's own shop icon.
					GameObject iconOverride = improvementData.GetIconOverride(dataIndex);
					if (iconOverride)
					{
						SetIconPrefab(iconOverride);
					}
					else
					{
						SetImprovementIcon((int)purchase.improvement);
					}
					SetText(TextType.TITLE, LocMgr.GetText("#" + ConstData.instance.improvementShop[param].name + "_UPGRADE"));
					EnableText(TextType.DESC, true);
					// A non-empty descriptionOverride is used as the localization key itself;
					// otherwise the key is built from the name. Every key gets a "#" prefix before
					// lookup.
					if (improvementData.data[dataIndex].descriptionOverride.Length > 0)
					{
						descKey = improvementData.data[dataIndex].descriptionOverride;
					}
					else
					{
						descKey = improvementData.name + "_UPGRADE_DESC";
					}
					SetText(TextType.DESC, LocMgr.GetText("#" + descKey));
					EnableText(TextType.STOCK, false);
					EnableText(TextType.CATEGORY, false);
					ShowElement(ShopItemElement.PRICE_BUTTON_COIN, true);
					break;
				}
				case ShopMode.PROJECTILE_MODE:
				{
					// The description covers the next level, ownedLevel + 1, clamped to the table:
					// with 5 entries and ownedLevel 4, min(5, 4) picks entry 4.
					ownedLevel = currentProfile.projectile[param];
					Profile.ImprovementData improvementData = ConstData.instance.projectile[param];
					Rock.RockType rockType = SceneDefs.projectile2Rock[param];
					bool rockAvailable = SceneDefs.IsRockAvailable(rockType);
					SetupLevelTransform();
					EnableText(TextType.DESC, true);
					if (rockAvailable)
					{
						SetProjectileIcon(param);
						SetText(TextType.TITLE, LocMgr.GetText("#" + improvementData.name + "_PROJECTILE"));
						dataIndex = Mathf.Min(ownedLevel + 1, improvementData.data.Length - 1);
						if (improvementData.data[dataIndex].descriptionOverride.Length > 0)
						{
							descKey = improvementData.data[dataIndex].descriptionOverride;
						}
						else
						{
							descKey = improvementData.name + "_PROJECTILE_DESC";
						}
						SetText(TextType.DESC, LocMgr.GetText("#" + descKey));
					}
					else
					{
						// A locked rock gets the placeholder icon and a description that receives
						// the 1-based assault number (index plus one).
						SetIconPrefab(GlobalObj.instance.lockedProjectilePrefab);
						SetText(TextType.TITLE, LocMgr.GetText("#LOCKED_PROJECTILE_TITLE"));
						int assaultNumber = SceneDefs.ComputeRockAssaultIndex(rockType) + 1;
						SetText(TextType.DESC, string.Format(LocMgr.GetText("#LOCKED_PROJECTILE_DESC"), assaultNumber));
					}
					EnableText(TextType.STOCK, false);
					EnableText(TextType.CATEGORY, false);
					ShowElement(ShopItemElement.PRICE_BUTTON_COIN, true);
					break;
				}
				case ShopMode.BOOSTER_MODE:
				{
					Profile.BoosterData boosterData = ConstData.instance.booster[param];
					SetBoosterIcon(param);
					SetText(TextType.TITLE, LocMgr.GetText("#" + boosterData.name));
					EnableText(TextType.DESC, true);
					SetText(TextType.DESC, LocMgr.GetText("#" + boosterData.name + "_DESC"));
					DisableLevel();
					EnableText(TextType.CATEGORY, false);
					EnableText(TextType.STOCK, true);
					SetText(TextType.STOCK, string.Format(LocMgr.GetText("#STOCK"), currentProfile.GetBoosterCount(param)));
					ShowElement(ShopItemElement.PRICE_BUTTON_COIN, true);
					break;
				}
				case ShopMode.GOLD_MODE:
				{
					Profile.GoldData goldData = ConstData.instance.GetGoldData(param);
					SetGoldIcon(param);
					// With the store ready, the title and description come from the product data,
					// and if no product is found they are left as they were. Otherwise local gold
					// data is used, and the gold amount is inserted into the text only when it is
					// positive.
					if (IAP.instance.Ready())
					{
						string productID = IAP.GetProductID(param);
						IAP.ProductData productData = IAP.GetProductData(productID);
						if (productData != null)
						{
							SetText(TextType.TITLE, LocMgr.GetText(productData.name));
							EnableText(TextType.DESC, true);
							SetText(TextType.DESC, productData.description);
						}
					}
					else
					{
						SetText(TextType.TITLE, LocMgr.GetText("#" + goldData.name));
						EnableText(TextType.DESC, true);
						string key = null;
						key = ((goldData.desc.Length <= 0) ? (goldData.name + "_DESC") : goldData.desc);
						if (goldData.GetGoldAmount() > 0)
						{
							SetText(TextType.DESC, string.Format(LocMgr.GetText("#" + key), goldData.goldAmount));
						}
						else
						{
							SetText(TextType.DESC, LocMgr.GetText("#" + key));
						}
					}
					// The coin sprite is hidden because the gold price is a store price string,
					// not coins.
					ShowElement(ShopItemElement.PRICE_BUTTON_COIN, false);
					DisableLevel();
					EnableText(TextType.STOCK, false);
					EnableText(TextType.CATEGORY, false);
					break;
				}
				}
				// The state is set after the content, so the SOLD_OUT text from SetState replaces
				// the price text.
				SetupBuyButtonState();
				PunchIcon();
			}
		}
	}

	/// <summary>
	/// Recomputes price and state without rebuilding content. It returns at once for a negative
	/// param, which covers positions 0 to 2 and items with no purchase index, and each mode also
	/// ignores a param beyond its table.
	/// </summary>
	public virtual void SetupBuyButtonState()
	{
		if (param < 0)
		{
			return;
		}
		Profile currentProfile = SaveData.instance.CurrentProfile();
		// num holds the price, num2 the next projectile level, and num3 the owned level.
		int num = 0;
		int num2 = 0;
		int num3 = 0;
		switch (Shop.instance.shopMode)
		{
		case ShopMode.UPGRADE_MODE:
		{
			if (param >= ConstData.instance.improvementShop.Length)
			{
				break;
			}
			int num4 = ConstData.instance.improvementShop[param].FindNextPurchase();
			ConstData.ImprovementPurchaseData.ImprovementPurchaseID purchase = ConstData.instance.improvementShop[param].GetPurchase(num4);
			Profile.ImprovementData improvementData = ConstData.instance.improvement[(int)purchase.improvement];
			num3 = currentProfile.improvement[(int)purchase.improvement];
			// The level bar has purchase-count slots. Example: count 3 and next purchase 1 give
			// SetLevel(1, 4), so slot 0 is lit, slots 1 and 2 are unlit, and slots 3 to 5 are
			// hidden.
			SetLevel(num4, ConstData.instance.improvementShop[param].GetPurchaseCount() + 1);
			// A next-purchase index equal to the count means every purchase in the line is bought,
			// so no price is set.
			if (num4 >= ConstData.instance.improvementShop[param].GetPurchaseCount())
			{
				SetState(ShopItemButtonState.SOLD_OUT);
				break;
			}
			num = improvementData.data[purchase.level].GetPrice();
			SetText(TextType.PRICE, num.ToString());
			if (num > currentProfile.GetCoins())
			{
				SetState(ShopItemButtonState.NOT_ENOUGH_MONEY);
			}
			else
			{
				SetState(ShopItemButtonState.AVAILABLE);
			}
			break;
		}
		case ShopMode.PROJECTILE_MODE:
		{
			if (param >= ConstData.instance.projectile.Length)
			{
				break;
			}
			Profile.ImprovementData improvementData2 = ConstData.instance.projectile[param];
			Rock.RockType rockType = SceneDefs.projectile2Rock[param];
			bool flag = SceneDefs.IsRockAvailable(rockType);
			num3 = currentProfile.projectile[param];
			// Sold out once the owned level reaches the last data index. Example: with 4 entries,
			// level 3 is sold out, and level 1 costs entry 2's price.
			SetLevel(num3, improvementData2.data.Length);
			if (num3 >= improvementData2.data.Length - 1)
			{
				SetState(ShopItemButtonState.SOLD_OUT);
				break;
			}
			SetText(TextType.STOCK, string.Format(LocMgr.GetText("#STOCK"), currentProfile.GetProjectile(param)));
			num2 = num3 + 1;
			num = improvementData2.data[num2].GetPrice();
			SetText(TextType.PRICE, num.ToString());
			// A locked rock reuses NOT_ENOUGH_MONEY, so the button is disabled even if the coins
			// suffice.
			if (num > currentProfile.GetCoins() || !flag)
			{
				SetState(ShopItemButtonState.NOT_ENOUGH_MONEY);
			}
			else
			{
				SetState(ShopItemButtonState.AVAILABLE);
			}
			break;
		}
		case ShopMode.BOOSTER_MODE:
		{
			if (param >= ConstData.instance.booster.Length)
			{
				break;
			}
			Profile.BoosterData boosterData = ConstData.instance.booster[param];
			// Boosters have no levels or sold-out state; only the coin balance decides
			// availability.
			num = boosterData.GetPrice();
			if (num > currentProfile.GetCoins())
			{
				SetState(ShopItemButtonState.NOT_ENOUGH_MONEY);
			}
			else
			{
				SetState(ShopItemButtonState.AVAILABLE);
			}
			SetText(TextType.PRICE, num.ToString());
			SetText(TextType.STOCK, string.Format(LocMgr.GetText("#STOCK"), currentProfile.GetBoosterCount(param)));
			break;
		}
		case ShopMode.GOLD_MODE:
			if (param >= ConstData.instance.GetGoldLength())
			{
				break;
			}
			SetupGoldBuyButton(param);
			break;
		}
	}

	/// <summary>
	/// Returns true only when an icon was actually instantiated; OnBuy uses this to decide whether
	/// to play the icon animation.
	/// </summary>
	public virtual bool SetImprovementIcon(int index)
	{
		Profile.ImprovementData improvementData = ConstData.instance.improvement[index];
		return improvementData.shopIconPrefab != null && SetIconPrefab(improvementData.shopIconPrefab);
	}

	public virtual void SetProjectileIcon(int index)
	{
		Profile.ImprovementData improvementData = ConstData.instance.projectile[index];
		if (improvementData.shopIconPrefab != null)
		{
			SetIconPrefab(improvementData.shopIconPrefab);
		}
	}

	public virtual void SetBoosterIcon(int index)
	{
		Profile.BoosterData boosterData = ConstData.instance.booster[index];
		if (boosterData.shopIconPrefab != null)
		{
			SetIconPrefab(boosterData.shopIconPrefab);
		}
	}

	public virtual void SetGoldIcon(int index)
	{
		Profile.GoldData goldData = ConstData.instance.GetGoldData(index);
		if (goldData.shopIconPrefab != null)
		{
			SetIconPrefab(goldData.shopIconPrefab);
		}
	}

	public virtual bool SetIconPrefab(GameObject shopIconPrefab)
	{
		if (shopIconPrefab != null)
		{
			GameObject gameObject = null;
			// A fresh copy is made on every call, and SetIcon takes ownership of it.
			gameObject = (GameObject)UnityEngine.Object.Instantiate(shopIconPrefab);
			SetIcon(gameObject);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Passing null only clears the current icon. A new icon is renamed and attached under the ICON
	/// element by ConstData.InitializeBoosterIcon.
	/// </summary>
	public virtual void SetIcon(GameObject newIcon)
	{
		if (currentIcon)
		{
			UnityEngine.Object.Destroy(currentIcon);
			currentIcon = null;
		}
		if (newIcon != null)
		{
			currentIcon = newIcon;
			currentIcon.name = "Icon";
			ConstData.InitializeBoosterIcon(currentIcon, shopItemElementTrans[(int)ShopItemElement.ICON], BoosterIconAdjust.BoosterPlacement.SHOP_ICON);
		}
	}

	public virtual void SetText(TextType textType, string name)
	{
		textData[(int)textType].SetText(name);
	}

	public virtual void EnableText(TextType textType, bool b)
	{
		textData[(int)textType].EnableText(b);
	}

	public virtual void DisableAllTexts()
	{
		for (int i = 0; i < textData.Length; i++)
		{
			textData[i].EnableText(false);
		}
	}

	/// <summary>
	/// Slots [0, level) are lit, [level, maxLevel - 1) are unlit, and from maxLevel - 1 to
	/// maxSlotCount are hidden, so maxLevel counts one more than the visible slots.
	/// </summary>
	public virtual void SetLevel(int level, int maxLevel)
	{
		for (int i = 0; i < level; i++)
		{
			SetSlot(i, true);
		}
		for (int j = level; j < maxLevel - 1; j++)
		{
			SetSlot(j, false);
		}
		for (int k = maxLevel - 1; k < maxSlotCount; k++)
		{
			DisableSlot(k);
		}
	}

	public virtual void SetupLevelTransform()
	{
		for (int i = 0; i < maxSlotCount; i++)
		{
			// Each slot group takes three consecutive enum values (container, full, empty), so
			// group i starts at SLOT_0 + 3i. Example: i = 2 gives 5 + 6 = 11, which is SLOT_2.
			int slotElement = (int)ShopItemElement.SLOT_0 + 3 * i;
			// The 180-degree z rotation matches the 180-degree base angle that OnBuy punches slots
			// around.
			shopItemElementTrans[slotElement].localEulerAngles = new Vector3(0f, 0f, 180f);
		}
	}

	public virtual void SetSlot(int index, bool lit)
	{
		shopItemElementTrans[(int)ShopItemElement.SLOT_0 + 3 * index].gameObject.SetActive(true);
		ShowElement((ShopItemElement)((int)ShopItemElement.FULL_SLOT_0 + 3 * index), lit);
		ShowElement((ShopItemElement)((int)ShopItemElement.EMPTY_SLOT_0 + 3 * index), !lit);
	}

	public virtual void DisableSlot(int index)
	{
		shopItemElementTrans[(int)ShopItemElement.SLOT_0 + 3 * index].gameObject.SetActive(false);
	}

	public virtual void DisableLevel()
	{
		// Goes through ShowElement, so a slot container without a Renderer stays active while its
		// full and empty markers are hidden.
		for (int i = (int)ShopItemElement.SLOT_0; i <= (int)ShopItemElement.EMPTY_SLOT_5; i++)
		{
			ShowElement((ShopItemElement)i, false);
		}
	}

	/// <summary>
	/// EMPTY and TITLE clear the whole row, and TITLE then shows only the category text. AVAILABLE
	/// enables the buy button. NOT_ENOUGH_MONEY, LOCKED and SOLD_OUT disable it, and SOLD_OUT also
	/// replaces the price text.
	/// </summary>
	public virtual void SetState(ShopItemButtonState state)
	{
		shopItemButtonState = state;
		switch (state)
		{
		case ShopItemButtonState.EMPTY:
			HideAll();
			break;
		case ShopItemButtonState.TITLE:
			HideAll();
			EnableText(TextType.CATEGORY, true);
			SetText(TextType.CATEGORY, Shop.instance.CategoryText());
			break;
		default:
			if (state != ShopItemButtonState.NOT_ENOUGH_MONEY && state != ShopItemButtonState.LOCKED && state != ShopItemButtonState.SOLD_OUT)
			{
				if (state == ShopItemButtonState.AVAILABLE)
				{
					EnableBuyButton(true);
				}
				break;
			}
			EnableBuyButton(false);
			if (state == ShopItemButtonState.SOLD_OUT)
			{
				SetText(TextType.PRICE, LocMgr.GetText("#SOLD_OUT"));
			}
			break;
		}
	}

	/// <summary>
	/// Deactivates every element that has a renderer, destroys the icon, and turns off all texts
	/// and the highlight. Elements come back only through ShowElement or SetSlot.
	/// </summary>
	public virtual void HideAll()
	{
		for (int i = 0; i < shopItemElementRenderer.Length; i++)
		{
			if (shopItemElementRenderer[i] != null)
			{
				shopItemElementRenderer[i].gameObject.SetActive(false);
			}
		}
		SetIcon(null);
		DisableAllTexts();
		EnableBuyButtonHighlight(false);
	}

	/// <summary>
	/// At most one highlight exists at a time, and none is created until priceButton has been
	/// found.
	/// </summary>
	public virtual void EnableBuyButtonHighlight(bool b)
	{
		if (b && !buyButtonHighlight)
		{
			if (priceButton != null)
			{
				buyButtonHighlight = GlobalObj.instance.HighlightGO(priceButton.gameObject);
			}
		}
		else if (!b && buyButtonHighlight)
		{
			UnityEngine.Object.Destroy(buyButtonHighlight.gameObject);
			buyButtonHighlight = null;
		}
	}

	public virtual void EnableBuyButton(bool b)
	{
		EnableBuyButtonHighlight(b);
		if (priceButton != null)
		{
			priceButton.SetEnabled(b);
		}
		// Saturation 1 shows the button in colour and 0 greys it out. Renderer.material gives this
		// renderer its own material instance.
		float value = ((!b) ? 0f : 1f);
		shopItemElementRenderer[(int)ShopItemElement.PRICE_BUTTON].material.SetFloat("_Saturation", value);
		shopItemElementRenderer[(int)ShopItemElement.PRICE_BUTTON_TEXT].material.SetFloat("_Saturation", value);
	}

	public virtual void ShowElement(ShopItemElement elem, bool b)
	{
		if (shopItemElementRenderer[(int)elem])
		{
			shopItemElementRenderer[(int)elem].gameObject.SetActive(b);
		}
	}

	/// <summary>
	/// Plays "Icon_Appear" if the icon has it, otherwise "Door"; an icon with neither clip stays
	/// still.
	/// </summary>
	public virtual void PunchIcon()
	{
		if (currentIcon != null)
		{
			if (currentIcon.animation != null && currentIcon.animation["Icon_Appear"] != null)
			{
				currentIcon.animation.Play("Icon_Appear");
			}
			else if (currentIcon.animation != null && currentIcon.animation["Door"] != null)
			{
				currentIcon.animation.Play("Door");
			}
		}
	}

	public virtual void PunchIconRotScale()
	{
		Shop.PunchRotScale(currentIcon);
	}

	public virtual void PunchPriceButton()
	{
		GameObject gameObject = priceButton.gameObject;
		if (gameObject == null)
		{
			return;
		}
		// Stopping the named tween first makes a repeated tap restart the punch instead of
		// stacking it, and the scale is reset to the mirrored rest value before punching.
		iTween.StopByName(gameObject, "PunchScale");
		Vector3 punch = default(Vector3);
		punch.x = UnityEngine.Random.Range(-0.66f, -1.33f);
		punch.y = UnityEngine.Random.Range(-0.66f, -1.33f);
		punch.z = 0f;
		gameObject.transform.localScale = new Vector3(-1f, 1f, 1f);
		Hashtable hashtable = new Boo.Lang.Hash();
		hashtable.Add("x", punch.x);
		hashtable.Add("y", punch.x);
		hashtable.Add("name", "PunchScale");
		hashtable.Add("time", 0.5f);
		iTween.PunchScale(gameObject, hashtable);
	}

	/// <summary>
	/// Purchase feedback. Upgrades and projectiles sparkle and spin the slot for the level just
	/// bought and refresh the description, boosters punch the stock text, and gold re-evaluates its
	/// button.
	/// </summary>
	public virtual void OnBuy(int buttonIndex)
	{
		PunchPriceButton();
		Profile currentProfile = SaveData.instance.CurrentProfile();
		int dataIndex = 0;
		string descKey = null;
		int ownedLevel = 0;
		int slotElement = 0;
		switch (Shop.instance.shopMode)
		{
		case ShopMode.UPGRADE_MODE:
		{
			Profile.ImprovementData improvementData = null;
			int purchaseIndex = ConstData.instance.improvementShop[param].FindNextPurchase();
			ConstData.ImprovementPurchaseData.ImprovementPurchaseID improvementPurchaseID = ConstData.instance.improvementShop[param].GetPurchase(purchaseIndex);
			improvementData = ConstData.instance.improvement[(int)improvementPurchaseID.improvement];
			// The slot before the next pending purchase gets the effect. Example: purchaseIndex 2
			// gives 5 + 3 = 8, which is SLOT_1.
			slotElement = (int)ShopItemElement.SLOT_0 + 3 * (purchaseIndex - 1);
			StartCoroutine_Auto(ShowStars(shopItemElementTrans[slotElement].position));
			// The slot spins to 180 degrees plus a random 0 to 60 either way, then returns to its
			// stored initial rotation.
			Shop.PunchRot(shopItemElementTrans[slotElement].gameObject, 180f + UnityEngine.Random.Range(-60f, 60f), shopItemElementInitLocalEuler[slotElement]);
			dataIndex = Mathf.Min(improvementPurchaseID.level, improvementData.data.Length - 1);
			if (improvementData.data[dataIndex].iconOverride)
			{
				if (SetIconPrefab(improvementData.data[dataIndex].iconOverride))
				{
					PunchIcon();
				}
			}
			else if (SetImprovementIcon((int)improvementPurchaseID.improvement))
			{
				PunchIcon();
			}
			SetText(TextType.TITLE, LocMgr.GetText("#" + ConstData.instance.improvementShop[param].name + "_UPGRADE"));
			if (improvementData.data[dataIndex].descriptionOverride.Length > 0)
			{
				descKey = improvementData.data[dataIndex].descriptionOverride;
			}
			else
			{
				descKey = improvementData.name + "_UPGRADE_DESC";
			}
			SetText(TextType.DESC, LocMgr.GetText("#" + descKey));
			break;
		}
		case ShopMode.PROJECTILE_MODE:
			ownedLevel = currentProfile.projectile[buttonIndex];
			// Slot ownedLevel - 1 is the last lit slot for the current level.
			slotElement = (int)ShopItemElement.SLOT_0 + 3 * (ownedLevel - 1);
			StartCoroutine_Auto(ShowStars(shopItemElementTrans[slotElement].position));
			Shop.PunchRot(shopItemElementTrans[slotElement].gameObject, 180f + UnityEngine.Random.Range(-60f, 60f), shopItemElementInitLocalEuler[slotElement]);
			Profile.ImprovementData improvementData2 = null;
			improvementData2 = ConstData.instance.projectile[param];
			dataIndex = ownedLevel + 1;
			// The description index is bounds-checked here, because after buying the top level dataIndex
			// can exceed the table.
			if (dataIndex < improvementData2.data.Length && improvementData2.data[dataIndex].descriptionOverride.Length > 0)
			{
				descKey = improvementData2.data[dataIndex].descriptionOverride;
			}
			else
			{
				descKey = improvementData2.name + "_PROJECTILE_DESC";
			}
			SetText(TextType.DESC, LocMgr.GetText("#" + descKey));
			break;
		case ShopMode.BOOSTER_MODE:
			Shop.PunchRotScale(shopItemElementTrans[(int)ShopItemElement.STOCK].gameObject);
			StartCoroutine_Auto(ShowStars(shopItemElementTrans[(int)ShopItemElement.PRICE_BUTTON].position));
			break;
		case ShopMode.GOLD_MODE:
			// Rebuilds the gold button, since its state depends on coins and the gold multiplier.
			SetupGoldBuyButton(buttonIndex);
			break;
		}
	}

	public virtual void SetupGoldBuyButton(int buttonIndex)
	{
		// With the store ready and the product found, an owned multiplier at or above this item's
		// level means sold out, index 6 uses the current coins as its amount and is sold out at
		// zero coins, and an amount larger than the int headroom is sold out. If the product is
		// missing, the state is left unchanged.
		Profile.GoldData goldData = ConstData.instance.GetGoldData(buttonIndex);
		if (IAP.instance.Ready())
		{
			string productID = IAP.GetProductID(buttonIndex);
			IAP.ProductData productData = IAP.GetProductData(productID);
			if (productData != null)
			{
				int coins = SaveData.instance.CurrentProfile().GetCoins();
				if (goldData.multiplier > 0 && SaveData.instance.GetGoldMultiplier() >= goldData.multiplier)
				{
					SetState(ShopItemButtonState.SOLD_OUT);
					return;
				}
				if (buttonIndex == 6 && coins == 0)
				{
					SetState(ShopItemButtonState.SOLD_OUT);
					return;
				}
				// Headroom before coins overflow int. Example: 2,000,000,000 coins leave
				// 147,483,647, so an amount of 200,000,000 is sold out.
				int num = int.MaxValue - coins;
				int num2 = 0;
				switch (buttonIndex)
				{
				case 6:
					num2 = coins;
					break;
				default:
					num2 = goldData.GetGoldAmount();
					break;
				}
				if (num2 > num)
				{
					SetState(ShopItemButtonState.SOLD_OUT);
					return;
				}
				SetState(ShopItemButtonState.AVAILABLE);
				SetText(TextType.PRICE, productData.price);
			}
		}
		else if (goldData.multiplier > 0 && SaveData.instance.GetGoldMultiplier() >= goldData.multiplier)
		{
			// Without the store, only the multiplier check applies, and the price is shown as 0.
			SetState(ShopItemButtonState.SOLD_OUT);
		}
		else
		{
			SetState(ShopItemButtonState.AVAILABLE);
			int num3 = 0;
			SetText(TextType.PRICE, num3.ToString());
		}
	}

	public virtual IEnumerator ShowStars(Vector3 pos)
	{
		// Takes a sparkle effect from the FX pool. If the pool returns none, nothing happens.
		SwarmItem ps = GlobalObj.instance.mgr[(int)GlobalMgrType.FX_MGR].ActivateItem((int)FX_Type.UPGRADE_SPARKS);
		if (ps)
		{
			ps.gameObject.layer = GlobalObj.instance.hudLayer;
			ps.transform.position = pos;
			// Moves the effect one unit toward negative z, on the HUD layer, then returns it to
			// the pool after two seconds if it still exists.
			float z = ps.transform.position.z - 1f;
			Vector3 position = ps.transform.position;
			position.z = z;
			ps.transform.position = position;
			yield return new WaitForSeconds(2f);
			if (ps != null)
			{
				ps.Kill();
			}
		}
	}

	[Serializable]
	public enum ShopItemButtonState
	{
		EMPTY = 0,
		TITLE = 1,
		LOCKED = 2,
		NOT_ENOUGH_MONEY = 3,
		AVAILABLE = 4,
		SOLD_OUT = 5,
		COUNT = 6
	}

	[Serializable]
	public enum ShopItemElement
	{
		ICON = 0,
		PRICE_BUTTON = 1,
		PRICE_BUTTON_COIN = 2,
		PRICE_BUTTON_TEXT = 3,
		PRICE_BUTTON_TEXT_SHADOW = 4,
		SLOT_0 = 5,
		FULL_SLOT_0 = 6,
		EMPTY_SLOT_0 = 7,
		SLOT_1 = 8,
		FULL_SLOT_1 = 9,
		EMPTY_SLOT_1 = 10,
		SLOT_2 = 11,
		FULL_SLOT_2 = 12,
		EMPTY_SLOT_2 = 13,
		SLOT_3 = 14,
		FULL_SLOT_3 = 15,
		EMPTY_SLOT_3 = 16,
		SLOT_4 = 17,
		FULL_SLOT_4 = 18,
		EMPTY_SLOT_4 = 19,
		SLOT_5 = 20,
		FULL_SLOT_5 = 21,
		EMPTY_SLOT_5 = 22,
		TITLE = 23,
		TITLE_SHADOW = 24,
		STOCK = 25,
		STOCK_SHADOW = 26,
		CATEGORY = 27,
		CATEGORY_SHADOW = 28,
		DESC = 29,
		DESC_SHADOW = 30,
		COUNT = 31
	}

	[Serializable]
	public enum TextType
	{
		CATEGORY = 0,
		TITLE = 1,
		PRICE = 2,
		STOCK = 3,
		DESC = 4,
		COUNT = 5
	}
}
