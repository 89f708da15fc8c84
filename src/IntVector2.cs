/*
 * A serializable pair of integer coordinates that Unity can store in Inspector fields.
 */
using UnityEngine;
using System;

[Serializable]
public struct IntVector2 {
	public int x;
	public int y;
	
	public IntVector2(int x, int y) {
		this.x = x;
		this.y = y;
	}
}
