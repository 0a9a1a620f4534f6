/*
 * Unity component holding a list of level elements and a Grid.
 */
using UnityEngine;
using System.Collections.Generic;

public class Block : MonoBehaviour {
	
	public List<LevelElement> levelElements;
	public Grid grid;
}
