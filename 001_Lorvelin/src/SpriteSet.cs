using UnityEngine;

/// <summary>
/// A named set of sprites (an asset loaded by name), looked up by sprite name. The art is not in
/// the tree: each sprite is loaded as a resource of its own name.
/// </summary>
public class SpriteSet : ScriptableObject
{
	public Sprite this[string key]
	{
		get { return Resources.Load<Sprite>(key); }
	}
}
