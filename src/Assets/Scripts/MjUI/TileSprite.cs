using UnityEngine;

/// <summary>
/// Exposes the most recently awakened instance's sprites through a static field.
/// </summary>
public class TileSprite : MonoBehaviour {
	public static TileSprite instance;
	void Awake(){instance = this;}
	public Sprite[] sprites;
}
