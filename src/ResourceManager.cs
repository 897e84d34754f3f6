/*
 * Loads all Sprites and Texture2Ds under Resources "Sprites/" plus directory, and all animator
 * controllers under "Animations/" plus directory, replacing the three public arrays on each call.
 */
using UnityEngine;
using mySystem;

public class ResourceManager : MonoBehaviour {

	public Sprite[] spr;
	public Texture2D[] tex;
	public RuntimeAnimatorController[] ani;

	void Start ()
	{

	}

	void Update ()
	{

	}

	public void load( string directory)
	{
		spr = Resources.LoadAll<Sprite>("Sprites/" + directory);
		tex = Resources.LoadAll<Texture2D>("Sprites/" + directory);
		ani = Resources.LoadAll<RuntimeAnimatorController>("Animations/" + directory);
	}
}
