/*
 * On its first Update, applies renderQueue to the renderers on this object and its children, then
 * removes itself.
 */
using UnityEngine;

[System.Serializable]
public class SetRenderQueue : MonoBehaviour
{
    public int  renderQueue =0;
    

	public virtual  void  Update ()
	{

        Component[] renderers=gameObject.GetComponentsInChildren(typeof(Renderer));
        for (int i=0; i<renderers.Length; ++i)
        {
            Renderer r=renderers[i] as Renderer;
            if(r != null)
                r.material.renderQueue = renderQueue;
        }
		Destroy(this);

	}

}
