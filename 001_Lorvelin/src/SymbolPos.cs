/*
 * Layout kinds and a per-symbol placement record of position, angle and scale.
 */
using UnityEngine;


public enum PosType{
	ONE_IN_MIDDLE,
	TWO_IN_MIDDLE,
	THR_IN_MIDDLE,
	NO_IN_MIDDLE,
} 

public class SymbolPos{
	public Vector2 pos;
	public float angle;
	public float scale=1;
}
