/*
 * Shows one TitleSprite per titleBack key, minus the one removed in Init, in a four-column grid.
 * The grid is built on the first enable only; each enable then calls Setup on every sprite so
 * colours follow current items, and disabling hides any tooltip.
 */
using System.Collections.Generic;
using UnityEngine;

public class TitlePanel : MBehaviour {
	public TitleSprite template;

	TitleSprite[] spriteList;

	List<string> titles;

	void OnEnable() {
		if(toInit) {
			Init();
			toInit = false;
		}
		int i = 0;
		foreach(var item in titles) {
			spriteList[i].Setup(item);
			i++;
		}
	}

	void Init() {
		// Keys are read once, so later additions to titleBack do not appear.
		titles = new List<string>(MjConfig.Instance.titleBack.Keys);
		titles.Remove("TLE00000");
		int count = titles.Count;
		spriteList = new TitleSprite[count];
		// The template fills slot 0 and keeps its own position, so Init needs at least one
		// remaining title.
		spriteList[0] = template;
		for(int i = 1; i < count; i++) {
			spriteList[i] = GameObject.Instantiate(template) as TitleSprite;
			spriteList[i].transform.parent = template.transform.parent;
			spriteList[i].transform.localScale = template.transform.localScale;
			// Column is i % 4 at 192 spacing from x -288, row is i / 4 at 70 spacing down from y
			// 200: i = 5 lands at (-96, 130).
			spriteList[i].transform.localPosition = new Vector3(-288f + 192f * (i % 4), 200f - 70f * (i / 4), 0f);
		}
	}

	void OnDisable() {
		UITooltip.Hide();
	}

	bool toInit = true;
}
