/*
 * Makes a pickable coin or ruby that draws itself as a textured quad and credits coins and stats
 * when it is picked up. Awake builds the mesh and maps coinType to a pick-object type. Start
 * registers the coin once with the pick-object manager and puts its transform back afterwards.
 * Materials are created by the first coin of each type and shared through PickObjMgr's static
 * arrays. When a coin is released it flies toward the HUD points message, and on arrival the base
 * pickup runs.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class Coin : PickObject
{
	/// <summary>
	/// Each member's integer value indexes ConstData.coinValue and the PickObjMgr material arrays,
	/// and is passed as the swarm item type, so the order must match those arrays.
	/// </summary>
	[Serializable]
	public enum CoinType
	{
		SILVER_COIN,
		GOLD_COIN,
		RUBY,
		COUNT
	}

	public CoinType coinType;

	private Mesh coinMesh;

	private Mesh glowMesh;

	/// <summary>
	/// Half the quad's edge: the vertices span -0.75 to 0.75, a 1.5-unit square.
	/// </summary>
	[NonSerialized]
	public static float coinSize = 0.75f;

	/// <summary>
	/// Per-coin value from PickObjMgr.GetCoinOffset, written into the uv1 of all four vertices.
	/// </summary>
	private float offset;

	/// <summary>
	/// The base call records the pickup, clears the carried state and requests the kill; this
	/// override then adds the coin value and the coin stats.
	/// </summary>
	public override void OnPickObjPicked()
	{
		base.OnPickObjPicked();
		GlobalObj.instance.AddCoins(ConstData.instance.coinValue[(int)coinType]);
		SaveData.instance.AddCoinStat(1);
		// Each real type bumps its own profile stat; COUNT matches no case and adds none.
		switch (coinType)
		{
		case CoinType.SILVER_COIN:
			SaveData.instance.CurrentProfile().AddStat(65, 1);
			break;
		case CoinType.GOLD_COIN:
			SaveData.instance.CurrentProfile().AddStat(66, 1);
			break;
		case CoinType.RUBY:
			SaveData.instance.CurrentProfile().AddStat(67, 1);
			break;
		}
		AudioMgr.instance.ForcePlayClip(SoundType.COIN);
		SwarmItem swarmItem = GlobalObj.instance.mgr[(int)GlobalMgrType.FX_MGR].ActivateItem((int)FX_Type.POWER_UP);
		// The FX manager may hand back no item, so the effect is placed only when one was
		// activated.
		if (swarmItem)
		{
			swarmItem.transform.position = trans.position;
		}
	}

	public override void Awake()
	{
		base.Awake();
		CreateMesh();
		// With rotate off, Animate never spins coins.
		rotate = false;
		// COUNT matches no case, leaving pickObjType at its default PICK_OBJ_NONE.
		switch (coinType)
		{
		case CoinType.SILVER_COIN:
			pickObjType = PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER;
			break;
		case CoinType.GOLD_COIN:
			pickObjType = PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_GOLD;
			break;
		case CoinType.RUBY:
			pickObjType = PickObjMgr.PickObjectPropType.PICK_OBJ_RUBY;
			break;
		}
	}

	public override void Start()
	{
		base.Start();
		// A non-null manager means the coin is already registered, and fake coins never register.
		if (_swarmItemManager == null && !fakePickObj)
		{
			// The transform and parent are saved before AddExternalItem and restored after it, so
			// the coin keeps its placement in the scene.
			Vector3 position = base.transform.position;
			Quaternion rotation = base.transform.rotation;
			Vector3 localScale = base.transform.localScale;
			Transform transform = base.transform.parent;
			_swarmItemManager = PickObjMgr.GetMgr();
			int item_type = UnityBuiltins.parseInt((int)coinType);
			_swarmItemManager.AddExternalItem(base.gameObject, item_type);
			base.transform.position = position;
			base.transform.rotation = rotation;
			base.transform.localScale = localScale;
			base.transform.parent = transform;
			ReInit();
		}
	}

	public virtual void CreateMesh()
	{
		// Reuse path: once the mesh, the type's material and a renderer exist, only the real or
		// fake material is swapped, as happens when ReInit runs after Recycle.
		if (coinMesh != null && PickObjMgr.coinMaterial[(int)coinType] != null && base.renderer)
		{
			base.renderer.sharedMaterial = ((!fakePickObj) ? PickObjMgr.coinMaterial[(int)coinType] : PickObjMgr.coinFakeMaterial[(int)coinType]);
			return;
		}
		offset = PickObjMgr.GetCoinOffset();
		coinMesh = new Mesh();
		coinMesh.name = base.gameObject.name;
		coinMesh.vertices = new Vector3[4]
		{
			new Vector3(0f - coinSize, 0f - coinSize, 0f),
			new Vector3(coinSize, 0f - coinSize, 0f),
			new Vector3(coinSize, coinSize, 0f),
			new Vector3(0f - coinSize, coinSize, 0f)
		};
		coinMesh.uv = new Vector2[4]
		{
			new Vector2(0f, 0f),
			new Vector2(0f, 1f),
			new Vector2(1f, 1f),
			new Vector2(1f, 0f)
		};
		coinMesh.uv1 = new Vector2[4]
		{
			new Vector2(offset, offset),
			new Vector2(offset, offset),
			new Vector2(offset, offset),
			new Vector2(offset, offset)
		};
		// Two triangles, 0-1-2 and 0-2-3, cover the square.
		coinMesh.SetTriangles(new int[6] { 0, 1, 2, 0, 2, 3 }, 0);
		Component meshFilter = base.gameObject.AddComponent(typeof(MeshFilter));
		if (meshFilter)
		{
			((MeshFilter)meshFilter).sharedMesh = coinMesh;
		}
		Component meshRenderer = base.gameObject.AddComponent(typeof(MeshRenderer));
		if (meshRenderer)
		{
			// Materials are created lazily by the first coin of each type and shared by every
			// later coin of that type.
			if (PickObjMgr.coinMaterial[(int)coinType] == null)
			{
				Texture2D texture2D = null;
				switch (coinType)
				{
				case CoinType.SILVER_COIN:
					PickObjMgr.coinMaterial[(int)coinType] = new Material(Shader.Find("viking/animated/coin_silver"));
					PickObjMgr.coinFakeMaterial[(int)coinType] = new Material(Shader.Find("viking/animated/coin_outline"));
					PickObjMgr.coinCharLayerMaterial[(int)coinType] = new Material(Shader.Find("viking/animated/coin_silver"));
					texture2D = (Texture2D)Resources.Load("Textures/Coin_Sheet", typeof(Texture2D));
					break;
				case CoinType.GOLD_COIN:
					PickObjMgr.coinMaterial[(int)coinType] = new Material(Shader.Find("viking/animated/coin"));
					PickObjMgr.coinFakeMaterial[(int)coinType] = new Material(Shader.Find("viking/animated/coin_outline"));
					PickObjMgr.coinCharLayerMaterial[(int)coinType] = new Material(Shader.Find("viking/animated/coin"));
					texture2D = (Texture2D)Resources.Load("Textures/Coin_Sheet", typeof(Texture2D));
					break;
				case CoinType.RUBY:
					PickObjMgr.coinMaterial[(int)coinType] = new Material(Shader.Find("viking/animated/coin"));
					PickObjMgr.coinFakeMaterial[(int)coinType] = new Material(Shader.Find("viking/animated/coin_outline"));
					PickObjMgr.coinCharLayerMaterial[(int)coinType] = new Material(Shader.Find("viking/animated/coin"));
					texture2D = (Texture2D)Resources.Load("Textures/Ruby_Sheet", typeof(Texture2D));
					break;
				}
				// The normal and character-layer materials take render queues from
				// LayerDefs.g_RenderLayerQueue slots 3 and 2; the fake material keeps its shader's
				// queue.
				PickObjMgr.coinMaterial[(int)coinType].renderQueue = LayerDefs.g_RenderLayerQueue[3];
				PickObjMgr.coinMaterial[(int)coinType].name = "coin";
				PickObjMgr.coinMaterial[(int)coinType].SetTexture("_MainTex", texture2D);
				PickObjMgr.coinFakeMaterial[(int)coinType].name = "coin_fake";
				PickObjMgr.coinFakeMaterial[(int)coinType].SetTexture("_MainTex", texture2D);
				PickObjMgr.coinCharLayerMaterial[(int)coinType].renderQueue = LayerDefs.g_RenderLayerQueue[2];
				PickObjMgr.coinCharLayerMaterial[(int)coinType].name = "coin_charLayer";
				PickObjMgr.coinCharLayerMaterial[(int)coinType].SetTexture("_MainTex", texture2D);
			}
			((Renderer)meshRenderer).sharedMaterial = ((!fakePickObj) ? PickObjMgr.coinMaterial[(int)coinType] : PickObjMgr.coinFakeMaterial[(int)coinType]);
		}
	}

	/// <summary>
	/// Refreshes the material for the current fakePickObj flag and reactivates the object, so a
	/// recycled coin shows again.
	/// </summary>
	public override void ReInit()
	{
		CreateMesh();
		base.gameObject.SetActive(true);
	}

	public override void Recycle()
	{
		base.Recycle();
		ReInit();
	}

	/// <summary>
	/// Projects the HUD points message from the HUD camera's screen position onto the z=0 world
	/// plane through the game camera, then flies there; with offset 0 the coin arrives in 0.75 s.
	/// </summary>
	public override void StartReleased(Runner runner, float offset)
	{
		Vector3 position = GlobalObj.instance.GetHudMsgGO(HUD_Message.POINTS).transform.position;
		Vector3 screenPos = GlobalObj.instance.currentHudCam.WorldToScreenPoint(position);
		Ray ray = InputMgr.instance.currentCam.ScreenPointToRay(screenPos);
		Plane plane = new Plane(new Vector3(0f, 0f, -1f), new Vector3(0f, 0f, 0f));
		float enter = 10000f;
		plane.Raycast(ray, out enter);
		ComputeReleased(ray.GetPoint(enter), 0.75f + offset, new Vector3(-200f, -75f, 0f));
	}

	/// <summary>
	/// Coins are auto-picked at level end, so OnLevelEndAutoPick sends them through OnSuperPicked
	/// to the HUD.
	/// </summary>
	public override PickObjLevelEndPolicy LevelEndPolicy()
	{
		return PickObjLevelEndPolicy.AUTO_PICK;
	}
}
