/*
 * Ad network choices, with Test first and values numbered from zero.
 */
using Prime31;
using UnityEngine;

public enum eAdNetwork
{
	Test,
	Playhaven,
	Chartboost,
	Vungle,
	AdColony,
	Tapjoy,
	Metaps,
	Flurry
}
