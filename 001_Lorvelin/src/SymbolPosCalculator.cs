/*
 * Lays out symbol positions on a round card. Up to three fixed points go near the middle, and the
 * remaining symbols are spaced evenly on a circle of radius r, starting at angle zero and going
 * counter-clockwise. The NO_IN_MIDDLE layout puts two extra points on the circle, pulls one random
 * point in to a radius-1 circle and removes its two neighbours. The Vector2 and SymbolPos builders
 * share smallCirclePosList and srandomIndex, so GeneratePosByType must run before
 * GenerateSymbolPosByType for both to pick the same point.
 */
using System.Collections.Generic;
using UnityEngine;

public class SymbolPosCalculator : MonoBehaviour
{
	// 注意是符号的位置
	static List<Vector2> smallCirclePosList = new List<Vector2> ();

	/// <summary>
	/// Generates the position list by type.
	/// </summary>
	/// <returns>The pos list by type.</returns>
	/// <param name="posType">Position type.</param>
	/// <param name="r">The radius.</param>
	/// <param name="symbolNum">Symbol number.</param>
	public static List<Vector2> GeneratePosByType (PosType posType, float r, int symbolNum)
	{
		// Middle points are added before the circle points, so any middle symbols come first in
		// the result.
		List<Vector2> posList = new List<Vector2> ();
		Vector2 center = Vector2.zero;
		switch (posType) {
		case PosType.ONE_IN_MIDDLE:
			posList.Add (center);
			GeneratePosByRadians (posList, r, symbolNum, center, 1);
			break;
		case PosType.TWO_IN_MIDDLE:
			// The two middle points sit 0.8 either side of the center on the x axis, and the
			// circle then holds symbolNum - 2 points.
			Vector2 middle1 = new Vector2 (0.8f, 0);
			posList.Add (middle1);
			Vector2 middle2 = new Vector2 (-0.8f, 0);
			posList.Add (middle2);
			GeneratePosByRadians (posList, r, symbolNum, center, 2);
			break;
		case PosType.THR_IN_MIDDLE:
			Vector2 middle11 = new Vector2 (0, 0.8f);
			posList.Add (middle11);
			Vector2 middle22 = new Vector2 (0.8f, -0.5f);
			posList.Add (middle22);
			Vector2 middle33 = new Vector2 (-0.8f, -0.5f);
			posList.Add (middle33);
			GeneratePosByRadians (posList, r, symbolNum, center, 3);
			break;
		case PosType.NO_IN_MIDDLE:
			// A centerNum of -2 makes the circle hold symbolNum + 2 points. RemoveTwoPositions
			// later drops two of them, leaving symbolNum.
			GeneratePosByRadians (posList, r, symbolNum, center, -2);
			break;
		}
		return posList;
	}

	static void GeneratePosByRadians (List<Vector2> posList, float r, int symbolNum, Vector2 center, int centerNum)
	{
		smallCirclePosList.Clear ();
		// This is the number of points on the circle. For ONE_IN_MIDDLE with symbolNum 8 it is 7,
		// so the points are 2π/7 apart, about 51.4 degrees.
		int radians = symbolNum - centerNum;
		// radian = 2 * pi / n
		// x = a + r * cos(radian), y = b + r * sin(radian), pi = 3.14
		float radian = 2 * Mathf.PI / radians;
		for (int i = 0; i < radians; i++) {
			float x = 0;
			float y = 0;
			x = center.x + r * Mathf.Cos (radian * i);
			y = center.y + r * Mathf.Sin (radian * i);
			Vector2 circlePos = new Vector2 (x, y);
			// For NO_IN_MIDDLE, the point at the same angle on a radius-1 circle is kept. No
			// middle points precede it, so its index matches the point's index in posList.
			if (centerNum < 0) {
				float inside_x = center.x + 1 * Mathf.Cos (radian * i);
				float inside_y = center.y + 1 * Mathf.Sin (radian * i);
				Vector2 insideCirclePos = new Vector2 (inside_x, inside_y);
				smallCirclePosList.Add (insideCirclePos);
			}
			posList.Add (circlePos);
		}
		if (centerNum < 0) {
			RemoveTwoPositions (posList);
		}
	}

	static void RemoveTwoPositions (List<Vector2> posList)
	{
		// The index is stored in srandomIndex so that RemoveTwoSymbolPositions pulls in the same
		// point.
		int randomIndex = Random.Range (0, posList.Count);
		srandomIndex = randomIndex;
		posList [randomIndex] = smallCirclePosList [randomIndex];

		// This removes both circle neighbours of the chosen point, wrapping at the ends. With 8
		// points and index 3, index 2 goes first; that shifts old index 4 down to 3, so the second
		// RemoveAt(3) takes it. Index 0 loses 1 and the last point, and the last index loses its
		// left neighbour and 0.
		if (randomIndex == 0) {
			posList.RemoveAt (randomIndex + 1);
			posList.RemoveAt (posList.Count - 1);
		} else if (randomIndex == posList.Count - 1) {
			posList.RemoveAt (randomIndex - 1);
			posList.RemoveAt (0);
		} else {
			posList.RemoveAt (randomIndex - 1);
			posList.RemoveAt (randomIndex);
		}
	}

	/// <summary>
	/// Generates the symbol positions by type.
	/// </summary>
	/// <param name="posType">Position type.</param>
	/// <param name="r">The radius.</param>
	/// <param name="symbolNum">Symbol number.</param>
	public static List<SymbolPos> GenerateSymbolPosByType (PosType posType, float r, int symbolNum)
	{
		List<SymbolPos> posList = new List<SymbolPos> ();
		Vector2 center = Vector2.zero;
		SymbolPos centerSymPos = new SymbolPos ();
		centerSymPos.pos = center;
		switch (posType) {
		case PosType.ONE_IN_MIDDLE:
			posList.Add (centerSymPos);
			GenerateSymbolPosByRadians (posList, r, symbolNum, center, 1);
			break;
		case PosType.TWO_IN_MIDDLE:
			SymbolPos middle1 = new SymbolPos ();
			middle1.pos = new Vector2 (0.8f, 0);
			posList.Add (middle1);
			SymbolPos middle2 = new SymbolPos ();
			middle2.pos = new Vector2 (-0.8f, 0);
			posList.Add (middle2);
			GenerateSymbolPosByRadians (posList, r, symbolNum, center, 2);
			break;
		case PosType.THR_IN_MIDDLE:
			SymbolPos middle11 = new SymbolPos ();
			middle11.pos = new Vector2 (0, 0.8f);
			posList.Add (middle11);
			SymbolPos middle22 = new SymbolPos ();
			middle22.pos = new Vector2 (0.8f, -0.5f);
			posList.Add (middle22);
			SymbolPos middle33 = new SymbolPos ();
			middle33.pos = new Vector2 (-0.8f, -0.5f);
			posList.Add (middle33);
			GenerateSymbolPosByRadians (posList, r, symbolNum, center, 3);
			break;
		case PosType.NO_IN_MIDDLE:
			GenerateSymbolPosByRadians (posList, r, symbolNum, center, -2);
			break;
		}
		return posList;
	}

	static void GenerateSymbolPosByRadians (List<SymbolPos> posList, float r, int symbolNum, Vector2 center, int centerNum)
	{
		smallCirclePosList.Clear ();
		int radians = symbolNum - centerNum;
		// radian = 2 * pi / n
		// x = a + r * cos(radian), y = b + r * sin(radian), pi = 3.14
		float radian = 2 * Mathf.PI / radians;
		for (int i = 0; i < radians; i++) {
			
			float tempRadian = radian * i;
			float x = center.x + r * Mathf.Cos (tempRadian);
			float y = center.y + r * Mathf.Sin (tempRadian);

			SymbolPos circlePosAngle = new SymbolPos ();
			circlePosAngle.pos = new Vector2 (x, y);
			// The angle is stored in degrees, for example 0, 45, 90 and so on for 8 circle points.
			circlePosAngle.angle = tempRadian * Mathf.Rad2Deg;
			posList.Add (circlePosAngle);
			if (centerNum < 0) {
				float inside_x = center.x + 1 * Mathf.Cos (tempRadian);
				float inside_y = center.y + 1 * Mathf.Sin (tempRadian);
				Vector2 insideCirclePos = new Vector2 (inside_x, inside_y);
				smallCirclePosList.Add (insideCirclePos);
			}
		}
		if (centerNum < 0) {
			RemoveTwoSymbolPositions (posList);
		}
	}

	static void RemoveTwoSymbolPositions (List<SymbolPos> posList)
	{
		// No new random draw is made here. The index comes from the latest RemoveTwoPositions
		// call, which must have used the same symbolNum, or the index may fall out of range.
		int randomIndex = srandomIndex;
		posList [randomIndex].pos = smallCirclePosList [randomIndex];
		posList [randomIndex].scale = 2f;

		if (randomIndex == 0) {
			posList.RemoveAt (randomIndex + 1);
			posList.RemoveAt (posList.Count - 1);
		} else if (randomIndex == posList.Count - 1) {
			posList.RemoveAt (randomIndex - 1);
			posList.RemoveAt (0);
		} else {
			posList.RemoveAt (randomIndex - 1);
			posList.RemoveAt (randomIndex);
		}
	}

	/// <summary>
	/// Generates the position by center point.
	/// </summary>
	/// <returns>The position by center point.</returns>
	/// <param name="center">Center.</param>
	/// <param name="r">The radius.</param>
	/// <param name="symbolNum">Symbol number.</param>
	public static List<Vector2> GeneratePosByCenterPoint (Vector3 center, float r, int symbolNum)
	{
		List<Vector2> posList = new List<Vector2> ();
		// The Vector3 center converts to a Vector2 with z dropped. It becomes the first entry, and
		// symbolNum - 1 points circle it at radius r.
		posList.Add (center);
		float radian = 2 * Mathf.PI / (symbolNum - 1);
		for (int i = 0; i < symbolNum - 1; i++) {
			float x = 0;
			float y = 0;
			x = center.x + r * Mathf.Cos (radian * i);
			y = center.y + r * Mathf.Sin (radian * i);
			Vector2 circlePos = new Vector2 (x, y);
			posList.Add (circlePos);
		}
		return posList;
	}

	/// <summary>
	/// Reorders the position list.
	/// </summary>
	/// <returns>The position list.</returns>
	/// <param name="targetList">Target list.</param>
	public static List<Vector2> ReOrderPosList (List<Vector2> targetList)
	{
		// Each position is inserted at a random slot among those already placed, which yields a
		// random order. For A, B, C, the letter C can land in any of three slots.
		List<Vector2> resultList = new List<Vector2> ();

		foreach (Vector2 pos in targetList) {
			// Random.Range with ints excludes the upper bound, so the bound is one past the last
			// slot, and every slot including the end can be picked.
			int maxNum = resultList.Count + 1;
			int randomIndex = Random.Range (0, maxNum);
			Debug.Log ("index=" + randomIndex);
			resultList.Insert (randomIndex, pos);
		}
		return resultList;
	}

	static int srandomIndex;
}
