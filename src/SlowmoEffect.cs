/*
 * Shows a two-tone translucent overlay for slow motion: Start tints the mesh and hides it, and Use
 * fits it over the camera view and starts an endless spin.
 */
using UnityEngine;
using System.Collections;

public class SlowmoEffect : MonoBehaviour
{
	void Start() {
		Mesh mesh = GetComponent<MeshFilter>().mesh;
		Color trainColor = new Color(1f, 0f, 1f, 0.3f);
		Color trainColor2 = new Color(0f, 1f, 1f, 0.3f);
		// Unity needs one color per vertex, so this suits a four-vertex quad.
		Color[] colors = new Color[] { trainColor, trainColor, trainColor2, trainColor2 };
		mesh.colors = colors;
		
		renderer.enabled = false;
	}
	
	public void Use() {
		renderer.enabled = true;
		
		transform.position = CGame.Instance.GameCamera.ScreenToWorldPoint(new Vector3(Screen.width / 2, Screen.height / 2, 0));
		Vector3 p = transform.localPosition;
		p.z = -240;
		transform.localPosition = p;
		Vector3 scale = Vector3.one;
		Vector3 a = CGame.Instance.GameCamera.ScreenToWorldPoint(new Vector3(0, 0, 0));
		Vector3 b = CGame.Instance.GameCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
		float dx = b.x - a.x;
		float dy = b.y - a.y;
		
		// This is the diagonal of the visible area plus a margin, so the spinning overlay covers
		// the screen at any angle; dx 16 and dy 9 give about 32.2.
		scale.x = Mathf.Sqrt(Mathf.Pow(dx + 10, 2) + Mathf.Pow(dy + 10, 2));
		scale.y = scale.x;
		transform.localScale = scale;
		
		WallEffect.instance.SetSlowmoMode();
		StartCoroutine(Animate());
	}
	
	IEnumerator Animate() {
		while (true) {
			// Turns 50 degrees per second about z.
			transform.Rotate(0, 0, Time.deltaTime * 50);
			yield return 0;
		}
	}
}
