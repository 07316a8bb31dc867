/*
 * Shared delegate types, bit tests on int, and a SetActive shortcut for any component.
 */
using UnityEngine;

public delegate void GenericTrigger();
public delegate void GenericCallback<T>(T value);

public static class IntExtension {
	//whether bit number idx is set
	public static bool HasBit(this int value, int idx){
		return ((value >> idx) & 1) == 1;
	}
	//number of bits set
	public static int BitCount(this int value){
		int count = 0;
		// The uint cast makes the shift fill with zeros, so the loop also ends for negative
		// values; -1 counts 32.
		for(uint v = (uint)value; v != 0; v >>= 1)
			count += (int)(v & 1);
		return count;
	}
}

public static class WidgetExtension {
	public static void SetActive(this Component widget, bool active){
		widget.gameObject.SetActive(active);
	}
}
