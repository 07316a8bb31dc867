using UnityEngine;
using System.Collections.Generic;

public class MjDiscard : MonoBehaviour
{
	public static MjDiscard instance;
	public static MjTile LastTile;
	void Awake(){ instance = this; }
	public void Discard(MjTile tile){ LastTile = tile; }
	public void DiscardInvis(MjTile tile){ LastTile = tile; }
	public void RemoveLast(){}
}
