using UnityEngine;
using System.Collections.Generic;

//the discard pool shown on the table
public class MjDiscard : MonoBehaviour
{
	public static MjDiscard instance;
	public static MjTile LastTile;
	public int perRow = 12;
	public Vector3 spacing = new Vector3(0.6f, -0.8f, 0f);
	private List<MjTile> tiles = new List<MjTile>();
	private List<SpriteSet> sprites = new List<SpriteSet>();

	public List<MjTile> Tiles { get { return tiles; } }

	void Awake()
	{
		instance = this;
	}

	//a new round, an empty pool
	public void Clear()
	{
		for (int i=0;i<sprites.Count;i++)
			if (sprites[i]!=null)
				sprites[i].Release();
		tiles.Clear();
		sprites.Clear();
		LastTile = (MjTile)0;
	}

	public void Discard(MjTile tile)
	{
		if (!tile.isFlower && tile.face>=0)
			MjGameControl.TileLeft[tile.face]--;
		int i = tiles.Count;
		Vector3 pos = new Vector3(spacing.x*(i%perRow), spacing.y*(i/perRow), 0f);
		tiles.Add(tile);
		sprites.Add(ObjectPool.instance.GetObj<SpriteSet>("faceup").SetFace(tile.sprite, transform, pos));
		LastTile = tile;
	}

	//into the history but not on the table: a robbed kong's tile
	public void DiscardInvis(MjTile tile)
	{
		tiles.Add(tile);
		sprites.Add(null);
		LastTile = tile;
	}

	//the last discard was claimed
	public void RemoveLast()
	{
		if (tiles.Count==0)
			return;
		if (sprites[sprites.Count-1]!=null)
			sprites[sprites.Count-1].Release();
		tiles.RemoveAt(tiles.Count-1);
		sprites.RemoveAt(sprites.Count-1);
		LastTile = tiles.Count>0 ? tiles[tiles.Count-1] : (MjTile)0;
	}
}
