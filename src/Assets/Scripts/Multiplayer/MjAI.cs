using System.Collections.Generic;
using System.Linq;

//analyzes the concealed tiles of a hand: wins, waits, melds and what to throw
public class MjAI
{
	private List<MjTile> hand = new List<MjTile>();		//concealed tiles, flowers left out
	private int needSets;								//sets to make besides the melded ones
	private int aimode;									//CPU skill, 0 looks only at the distance to win
	private int aggressive;								//CPU aggressiveness, >0 also counts the tiles that help
	private MjTile toThrow;

	public List<MjAiSet> complete = new List<MjAiSet>();						//winning splits
	public List<MjTile> reachDiscard = new List<MjTile>();						//discards that leave a waiting hand
	public Dictionary<int,List<int>> callingFace = new Dictionary<int,List<int>>();	//discard face -> winning faces, 999 = current
	public List<List<MjTile[]>> combo = new List<List<MjTile[]>>();			//groups of the best split

	public MjTile TileToThrow { get { return toThrow; } }

	public MjAI(MjTile[] tiles, int handStart, int _aimode, int _aggressive)
	{
		for (int t=handStart;t<17 && t<tiles.Length;t++)
			if ((int)tiles[t]!=0 && !tiles[t].isFlower)
				hand.Add(tiles[t]);
		needSets = 5-handStart/3;
		aimode = _aimode;
		aggressive = _aggressive;
	}

	public void Analyze()
	{
		int[] counts = Count(hand);
		if (hand.Count==needSets*3+2)
		{
			List<List<int[]>> splits = new List<List<int[]>>();
			Arrange(counts, 0, new List<int[]>(), false, splits);
			foreach (List<int[]> split in splits)
			{
				MjAiSet set = new MjAiSet();
				set.AddRange(ToTiles(split, hand));
				complete.Add(set);
			}
			foreach (int f in counts.Select((c,i)=>c>0?i:-1).Where(i=>i>=0))
			{
				counts[f]--;
				List<int> waits = Waits(counts);
				counts[f]++;
				if (waits.Count>0)
				{
					callingFace[f] = waits;
					reachDiscard.Add(hand.First(x=>x.face==f));
				}
			}
			toThrow = Pick(null);
		}
		else if (hand.Count==needSets*3+1)
		{
			List<int> waits = Waits(counts);
			if (waits.Count>0)
				callingFace[999] = waits;
		}
		combo.Add(ToTiles(BestSplit(counts), hand));
	}

	//groups left after throwing a tile: [0] three or four of a face, [1] pairs, [2] x,x+2, [3] 1-2 and 8-9, [4] x,x+1
	public List<MjTile[]>[] GetMeldable(MjTile thrw)
	{
		List<MjTile[]>[] result = new List<MjTile[]>[5];
		for (int i=0;i<5;i++)
			result[i] = new List<MjTile[]>();
		List<MjTile> left = new List<MjTile>(hand);
		left.Remove(thrw);
		int[] counts = Count(left);
		for (int f=0;f<34;f++)
			if (counts[f]>=2)
				result[counts[f]>=3?0:1].Add(left.Where(x=>x.face==f).ToArray());
		foreach (int[] g in BestSplit(counts))
		{
			if (g.Length!=2 || g[0]==g[1])
				continue;
			int kind = g[1]==g[0]+2 ? 2 : (g[0]%9==0 || g[0]%9==7) ? 3 : 4;
			result[kind].Add(ToTiles(new List<int[]>{g}, left)[0]);
		}
		return result;
	}

	//the best tile to throw whose face is not forbidden, 0 if none
	public MjTile NoLoseThrow(List<int> forbiddenFaces)
	{
		return Pick(forbiddenFaces);
	}

	//the winning split that scores best with the melds made: pongs unless only chows were melded
	public MjAiSet GetBestSet(bool hasPong, bool hasChow)
	{
		if (complete.Count==0)
			return new MjAiSet();
		bool chows = hasChow && !hasPong;
		return complete.OrderByDescending(s=>s.Count(g=>g.Length==3 && (g[0].face==g[1].face)!=chows)).First();
	}

	#region Analysis
	private static int[] Count(List<MjTile> tiles)
	{
		int[] counts = new int[34];
		foreach (MjTile t in tiles)
			if (t.face>=0 && t.face<34)
				counts[t.face]++;
		return counts;
	}

	private static bool Chowable(int f)
	{
		return f<27 && f%9<=6;
	}

	//every split of the counts into the needed sets and one pair
	private void Arrange(int[] c, int i, List<int[]> groups, bool eye, List<List<int[]>> results)
	{
		while (i<34 && c[i]==0)
			i++;
		if (i==34)
		{
			if (eye && groups.Count==needSets+1)
				results.Add(new List<int[]>(groups));
			return;
		}
		if (c[i]>=3)
			Take(c, i, new int[]{i,i,i}, groups, ()=>Arrange(c, i, groups, eye, results));
		if (Chowable(i) && c[i+1]>0 && c[i+2]>0)
			Take(c, i, new int[]{i,i+1,i+2}, groups, ()=>Arrange(c, i, groups, eye, results));
		if (!eye && c[i]>=2)
			Take(c, i, new int[]{i,i}, groups, ()=>Arrange(c, i, groups, true, results));
	}

	private static void Take(int[] c, int i, int[] g, List<int[]> groups, System.Action next)
	{
		foreach (int f in g) c[f]--;
		groups.Add(g);
		next();
		groups.RemoveAt(groups.Count-1);
		foreach (int f in g) c[f]++;
	}

	//faces that would complete a hand one tile short
	private List<int> Waits(int[] c)
	{
		List<int> waits = new List<int>();
		for (int f=0;f<34;f++)
		{
			if (c[f]>=4)
				continue;
			c[f]++;
			List<List<int[]>> splits = new List<List<int[]>>();
			Arrange(c, 0, new List<int[]>(), false, splits);
			if (splits.Count>0)
				waits.Add(f);
			c[f]--;
		}
		return waits;
	}

	private int bestShanten;
	private List<int[]> bestGroups;

	//tiles still missing to win, -1 when it wins
	private int Shanten(int[] c)
	{
		bestShanten = 99;
		bestGroups = new List<int[]>();
		Search(c, 0, 0, 0, false, new List<int[]>());
		return bestShanten;
	}

	private List<int[]> BestSplit(int[] c)
	{
		Shanten(c);
		return bestGroups;
	}

	private void Search(int[] c, int i, int sets, int partials, bool eye, List<int[]> groups)
	{
		while (i<34 && c[i]==0)
			i++;
		int sh = 2*(needSets-sets)-System.Math.Min(partials,needSets-sets)-(eye?1:0);
		int left = 0;
		for (int j=i;j<34;j++)
			left += c[j];
		int slots = System.Math.Max(needSets-sets-partials,0);
		int newSets = System.Math.Min(slots,left/3);
		if (sh-2*newSets-System.Math.Min(slots-newSets,(left-3*newSets)/2)-(eye?0:1)>=bestShanten)
			return;			//can't do better from here
		if (i==34)
		{
			if (sh<bestShanten)
			{
				bestShanten = sh;
				bestGroups = new List<int[]>(groups);
			}
			return;
		}
		if (sets<needSets)
		{
			if (c[i]>=3)
				Take(c, i, new int[]{i,i,i}, groups, ()=>Search(c, i, sets+1, partials, eye, groups));
			if (Chowable(i) && c[i+1]>0 && c[i+2]>0)
				Take(c, i, new int[]{i,i+1,i+2}, groups, ()=>Search(c, i, sets+1, partials, eye, groups));
		}
		if (!eye && c[i]>=2)
			Take(c, i, new int[]{i,i}, groups, ()=>Search(c, i, sets, partials, true, groups));
		if (sets+partials<needSets)
		{
			if (c[i]>=2)
				Take(c, i, new int[]{i,i}, groups, ()=>Search(c, i, sets, partials+1, eye, groups));
			if (i<27 && i%9<=7 && c[i+1]>0)
				Take(c, i, new int[]{i,i+1}, groups, ()=>Search(c, i, sets, partials+1, eye, groups));
			if (Chowable(i) && c[i+2]>0)
				Take(c, i, new int[]{i,i+2}, groups, ()=>Search(c, i, sets, partials+1, eye, groups));
		}
		c[i]--;
		Search(c, i, sets, partials, eye, groups);
		c[i]++;
	}

	//the discard that leaves the hand closest to winning, then with the most tiles that help, then the loneliest
	private MjTile Pick(List<int> forbidden)
	{
		int[] c = Count(hand);
		int bestFace = -1;
		int[] best = null;
		for (int f=0;f<34;f++)
		{
			if (c[f]==0 || (forbidden!=null && forbidden.Contains(f)))
				continue;
			c[f]--;
			int sh = Shanten(c);
			int helps = 0;
			if (aimode>0 || aggressive>0)
				for (int g=0;g<34;g++)
				{
					if (c[g]+(g==f?1:0)>=4 || (c[g]==0 && Company(c, g)<=-3))
						continue;
					c[g]++;
					if (Shanten(c)<sh)
						helps += 4-c[g]+1;
					c[g]--;
				}
			c[f]++;
			int[] score = new int[]{-sh, helps, -Company(c, f)};
			if (best==null || Better(score, best))
			{
				best = score;
				bestFace = f;
			}
		}
		if (bestFace<0)
			return (MjTile)0;
		return hand.First(x=>x.face==bestFace);
	}

	//how much a tile works with the others
	private static int Company(int[] c, int f)
	{
		int n = (c[f]-1)*3;
		if (f<27)
			for (int d=-2;d<=2;d++)
				if (d!=0 && f+d>=0 && f+d<27 && (f+d)/9==f/9)
					n += c[f+d]*(3-System.Math.Abs(d));
		return n;
	}

	private static bool Better(int[] a, int[] b)
	{
		for (int i=0;i<a.Length;i++)
			if (a[i]!=b[i])
				return a[i]>b[i];
		return false;
	}

	//turn groups of faces into the hand's own tiles
	private static List<MjTile[]> ToTiles(List<int[]> groups, List<MjTile> tiles)
	{
		List<MjTile> pool = new List<MjTile>(tiles);
		List<MjTile[]> result = new List<MjTile[]>();
		foreach (int[] g in groups)
		{
			MjTile[] set = new MjTile[g.Length];
			for (int i=0;i<g.Length;i++)
			{
				set[i] = pool.First(x=>x.face==g[i]);
				pool.Remove(set[i]);
			}
			result.Add(set);
		}
		return result;
	}
	#endregion
}
