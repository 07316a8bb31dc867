using UnityEngine;
using System;

//one tile by its unique id: 0 empty, 1-136 faces 0-33 x4, 137-144 the eight flowers
public struct MjTile : IComparable<MjTile>, IEquatable<MjTile> {
	private int id;

	public static explicit operator MjTile(int id){
		MjTile t;
		t.id = id;
		return t;
	}
	public static explicit operator int(MjTile t){
		return t.id;
	}

	//0-8 characters, 9-17 bamboo, 18-26 circles, 27-33 E S W N Red Green White, 34-41 flowers, -1 empty
	public int face{
		get{
			if (id==0) return -1;
			if (id>136) return 34+id-137;
			return (id-1)/4;
		}
	}
	//0 character, 1 bamboo, 2 circle, 3 honour, 4 flower
	public int suit{
		get{
			if (id==0) return -1;
			if (isFlower) return 4;
			return face<27 ? face/9 : 3;
		}
	}
	public bool isFlower{ get{ return id>136; } }
	public bool isWind{ get{ return face>=27 && face<34; } }
	public bool isCharacter{ get{ return suit==0; } }
	public bool isCircle{ get{ return suit==2; } }
	public Sprite sprite{
		get{
			if (id==0) return null;
			return TileSprite.instance.sprites[face];
		}
	}

	//empty tiles sort last
	public int CompareTo(MjTile other){
		if (id==other.id) return 0;
		if (id==0) return 1;
		if (other.id==0) return -1;
		return id.CompareTo(other.id);
	}
	public bool Equals(MjTile other){
		return id==other.id;
	}
	public override bool Equals(object obj){
		return obj is MjTile && Equals((MjTile)obj);
	}
	public override int GetHashCode(){
		return id;
	}
}

public static class MjStatic {
	//first index from start to 16 with that face, -1 if none
	public static int FindIndexOfFace(MjTile[] tiles, int face, int start){
		for (int i=Math.Max(start,0);i<=16 && i<tiles.Length;i++)
			if (tiles[i].face==face)
				return i;
		return -1;
	}
}

//the sets and the pair of a winning split
public class MjAiSet : System.Collections.Generic.List<MjTile[]> {
}
