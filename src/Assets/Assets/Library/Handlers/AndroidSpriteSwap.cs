/*
 * On start, switches this object's tk2dSprite, if it has one, to the sprite named by name.
 */
using UnityEngine;
using Library.Scripts.Managers;

public class AndroidSpriteSwap : MonoBehaviour
{

	public string name;

	// Use this for initialization
	void Start ()
	{
		tk2dSprite sprite = this.GetComponent<tk2dSprite>();
		
		if(sprite != null)
		{
			sprite.SetSprite(name);
		}

	}
}
