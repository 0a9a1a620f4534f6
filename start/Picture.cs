/*
 * Both walks read Engine.SceneObjects: Print starts from parentless objects and recurses through
 * their children, while Find matches a name anywhere, inactive objects included. Describe supplies
 * both the text of each line and the pruning, since Shows asks whether an object or any active
 * descendant yields a non-empty description. Text, N and V keep the lines stable by stripping
 * colour tags, escaping newlines and formatting numbers in the invariant culture.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using ZenraTra;

namespace Start
{
	/// <summary>
	/// The stand-in's picture of the screen: the active objects that show something (GUI texts and
	/// controls, level elements, cameras) with their state, one line each, indented by depth.
	/// Objects with nothing to show are listed only on the way to one that has.
	/// </summary>
	static class Picture
	{
		public static void Print(TextWriter w)
		{
			foreach (GameObject root in Roots())
				Print(root, 0, w);
		}

		public static void Find(string name, TextWriter w)
		{
			int n = 0;
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (go.name != name)
					continue;
				n++;
				// Path gives the whole parent chain, so objects with the same name in different
				// places can be told apart.
				w.WriteLine(Path(go) + (go.activeInHierarchy ? "" : " (inactive)") + Describe(go));
			}
			// n counts the matches, so a name with no match still prints one line.
			if (n == 0)
				w.WriteLine("no " + name);
		}

		static IEnumerable<GameObject> Roots()
		{
			foreach (GameObject go in Engine.SceneObjects())
				if (go.transform.parent == null)
					yield return go;
		}

		static void Print(GameObject go, int depth, TextWriter w)
		{
			// Shows checks the whole subtree, so a branch is cut off here as soon as nothing under
			// it describes itself.
			if (!go.activeInHierarchy || !Shows(go))
				return;
			w.WriteLine(new string(' ', depth * 2) + go.name + Describe(go));
			foreach (Transform child in go.transform)
				Print(child.gameObject, depth + 1, w);
		}

		static bool Shows(GameObject go)
		{
			if (!go.activeInHierarchy)
				return false;
			if (Describe(go).Length > 0)
				return true;
			foreach (Transform child in go.transform)
				if (Shows(child.gameObject))
					return true;
			return false;
		}

		static string Describe(GameObject go)
		{
			StringBuilder sb = new StringBuilder();
			foreach (Component c in go.GetComponents<Component>())
			{
				// The else-if chain adds at most one tag per component; a component that fits
				// several branches gets only the first.
				if (c is UIButton b)
					sb.Append(" [button " + b.controlState + Text(b.Text) + "]");
				else if (c is UIStateToggleBtn t)
					sb.Append(" [toggle " + t.StateNum + "/" + t.stateCount + "]");
				else if (c is UIRadioBtn r)
					sb.Append(" [radio " + (r.Value ? "on" : "off") + Text(r.Text) + "]");
				else if (c is UISlider s)
					sb.Append(" [slider " + N(s.Value) + "]");
				else if (c is UITextField f)
					sb.Append(" [field" + Text(f.Text) + "]");
				else if (c is SpriteText st)
				{
					// An empty text adds nothing, so an empty label alone does not make its object
					// show.
					if (st.Text.Length > 0)
						sb.Append(Text(st.Text) + (st.IsHidden() ? " (hidden)" : ""));
				}
				else if (c is PackedSprite ps)
				{
					// A sprite whose state the game set, while drawn (e.g. a level's stars: 1 earned, 0 not).
					if (ps.CurAnimIndex >= 0 && go.GetComponent<Renderer>() != null && go.GetComponent<Renderer>().enabled)
						sb.Append(" [sprite " + ps.CurAnimIndex + "]");
				}
				else if (c is LevelElement le)
					sb.Append(" [" + le.type + " at " + V(go.transform.position) + "]");
				else if (c is Camera cam && cam.enabled)
					sb.Append(" [camera at " + V(go.transform.position) + "]");
			}
			return sb.ToString();
		}

		static string Text(string s)
		{
			if (string.IsNullOrEmpty(s))
				return "";
			// Colour tags of 6 or 8 hex digits are removed and newlines escaped:
			// "[#ff0000]Hi\nthere" becomes " \"Hi\\nthere\"", so it stays on one line.
			s = Regex.Replace(s, @"\[#[0-9A-Fa-f]{6,8}\]", "").Replace("\n", "\\n");
			return " \"" + s + "\"";
		}

		static string N(float f)
		{
			// Up to two decimals: 1.5f prints 1.5, 2f prints 2, and 0.126f prints 0.13.
			return f.ToString("0.##", CultureInfo.InvariantCulture);
		}

		static string V(Vector3 v)
		{
			return "(" + N(v.x) + ", " + N(v.y) + ", " + N(v.z) + ")";
		}

		static string Path(GameObject go)
		{
			string p = go.name;
			for (Transform t = go.transform.parent; t != null; t = t.parent)
				p = t.name + "/" + p;
			return p;
		}
	}
}
