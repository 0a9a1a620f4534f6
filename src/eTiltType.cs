/*
 * Tilt types numbered from 1: Floor 1, Natural 2, Wall 3, Ceil 4.
 */
using Prime31;
using System.Runtime.CompilerServices;
using UnityEngine;

public enum eTiltType
{
	Floor = 1,
	Natural,
	Wall,
	Ceil
}
