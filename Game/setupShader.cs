/*
 * Runs once at Start: passes every material of the renderers on this object and its children to
 * SceneDefs.SetupLayer with the configured slot, layer and depth multiplier, then destroys this
 * component.
 */
using System;
using UnityEngine;

[Serializable]
public class setupShader : MonoBehaviour
{
	[SerializeField]
	public int slot;
	[SerializeField]
	public RenderLayer layer;
	[SerializeField]
	public float depthMult;
	public setupShader()
	{
		layer = RenderLayer.ENV_FG_PROP;
		depthMult = 1f;
	}
	public virtual void Start()
	{
		Setup();
	}
	public virtual void Setup()
	{
		Component[] rendList;
		int i;
		rendList = GetComponentsInChildren(typeof(Renderer));
		i = 0;
		while (i < rendList.Length)
		{
			SetupShader((rendList[i] as Renderer));
			i += 1;
		}
		if (gameObject.renderer)
		{
			SetupShader(gameObject.renderer);
		}
		// Removing the component keeps the setup from running again.
		UnityEngine.Object.Destroy(this);
	}
	public virtual void SetupShader(Renderer render)
	{
		int i;
		i = 0;
		while (i < render.materials.Length)
		{
			SceneDefs.SetupLayer(null, slot, (int)layer, render.materials[i], depthMult);
			i += 1;
		}
	}
	public virtual void Main()
	{
	}
}
