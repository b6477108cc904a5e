// Stand-in for NGUI, an asset-store UI kit that can't be had here: only the members the minimap
// calls. Nothing is drawn.
using UnityEngine;

public class UISprite : MonoBehaviour
{
	public string spriteName;
	public Color color = Color.white;
}

public static class NGUITools
{
	/// <summary>
	/// Copies the prefab with its components under the parent, at the parent's origin.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject child = new GameObject(prefab.name);
		foreach(Component component in prefab.components)
		{
			if(!(component is Transform))
				child.Attach(component.Clone());
		}
		child.transform.parent = parent.transform;
		child.transform.localPosition = Vector3.zero;
		child.transform.localRotation = Quaternion.identity;
		child.transform.localScale = Vector3.one;
		return child;
	}
}
