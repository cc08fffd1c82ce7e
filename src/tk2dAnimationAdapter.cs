/*
 * Copies the public color and scale fields onto a tk2d sprite or text mesh on the same object
 * every frame, so animations can drive those two fields, in the editor as well. Start seeds color
 * from whichever component is found.
 */
using UnityEngine;

[ExecuteInEditMode]
public class tk2dAnimationAdapter : MonoBehaviour
{
	
	// Use this for initialization
	void Start () 
	{
		sprite  = GetComponent<tk2dBaseSprite>();
		textMesh = GetComponent<tk2dTextMesh>();
		if (sprite != null)
		{
			color = sprite.color;
 		}

		if (textMesh != null)
		{
			color = textMesh.color;
		}
	}

	tk2dBaseSprite sprite = null;
	tk2dTextMesh  textMesh = null;

	public Color color = Color.white;
	public Vector3 scale = Vector3.one;

	void Update()
	{
		DoUpdate();
	}

	void DoUpdate()
	{
		if (sprite!=null)
		{
			if (sprite.color!=color || sprite.scale!=scale)
			{
				sprite.color = color;
				sprite.scale = scale;
			}
		}

		if (textMesh!=null)
		{
			if (textMesh.color!=color || textMesh.scale!=scale)
			{
				if (textMesh.color!=color)
				{
					textMesh.color = color;
				}

				if (textMesh.scale!=scale)
				{
					textMesh.scale = scale;
				}
		
				// Text mesh changes are applied only after Commit.
				textMesh.Commit();
			}
		}
	}

}
