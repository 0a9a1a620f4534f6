/*
 * Scrolls the cloud material's _Offset by 0.003 per second, kept within one unit by % 1; AddX
 * jumps it ahead.
 */
using UnityEngine;

public class MapGUICloud : MonoBehaviour
{
	public Transform cloud_1;

	private float x1;

	private void LateUpdate ()
	{
		x1 += Time.deltaTime * 0.003f;
		cloud_1.renderer.material.SetFloat (ShaderID._Offset, -(x1 % 1f));
	}

	public void AddX (float xPlus)
	{
		x1 += xPlus;
	}
}
