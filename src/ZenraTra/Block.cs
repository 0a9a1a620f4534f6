/*
 * Component holding a grid reference and a list of LevelElement objects.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZenraTra
{
	public class Block : MonoBehaviour
	{
		public Grid grid;

		public List<LevelElement> levelElements;
	}
}
