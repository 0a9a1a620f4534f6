/*
 * Animates a sprite's shader distortion toward random targets of alternating sign and eases each
 * leg in and out; at Start it can also move the sprite to one edge of the orthographic camera
 * view.
 */
using UnityEngine;

public class LeaveAnimator : MonoBehaviour
{
	public enum eLeaveAnimator
	{
		left,
		right,
		up,
		down
	}

	public Camera cam;

	public eLeaveAnimator pos;

	public float minDistorsion;

	public float maxDistorsion;

	public float minSpeed;

	public float maxSpeed;

	public float texOffset;

	public bool doPositioning = true;

	private float speed;

	private float last;

	private float target;

	/// <summary>
	/// Starting above 1 makes the first Update pick a target at once: last becomes 0 and target
	/// becomes a value from 0 to maxDistorsion.
	/// </summary>
	private float t = 2f;

	private void Start()
	{
		base.renderer.material.SetFloat(ShaderID._TexOffset, texOffset);
		if (!doPositioning)
		{
			return;
		}
		switch (pos)
		{
		case eLeaveAnimator.down:
			base.transform.Translate(0f, 0f - cam.orthographicSize + ((SpriteRoot)base.gameObject.GetComponent<PackedSprite>()).height / 2f * base.transform.localScale.y, 0f);
			break;
		case eLeaveAnimator.left:
			base.transform.Translate(0f - cam.orthographicSize * ((float)Screen.width / (float)Screen.height) + ((SpriteRoot)base.gameObject.GetComponent<PackedSprite>()).height / 2f * base.transform.localScale.y, 0f, 0f);
			break;
		case eLeaveAnimator.right:
			base.transform.Translate(cam.orthographicSize * ((float)Screen.width / (float)Screen.height) - ((SpriteRoot)base.gameObject.GetComponent<PackedSprite>()).height / 2f * base.transform.localScale.y, 0f, 0f);
			break;
		case eLeaveAnimator.up:
			base.transform.Translate(0f, cam.orthographicSize - ((SpriteRoot)base.gameObject.GetComponent<PackedSprite>()).height / 2f * base.transform.localScale.y, 0f);
			break;
		}
	}

	private void Update()
	{
		// The factor rises from 0.3 to 0.9 over the first half of a leg and falls back to 0.3 by t
		// = 1, so each leg starts and ends slowly.
		float speedFactor = ((!(t < 0.5f)) ? Mathf.Lerp(1.5f, 0.3f, t) : Mathf.Lerp(0.3f, 1.5f, t));
		t += speed * speedFactor * Time.deltaTime;
		if (t >= 1f)
		{
			t = 0f;
			last = target;
			// A positive target is followed by one from minDistorsion to 0, and any other target
			// by one from 0 to maxDistorsion.
			target = ((!(target > 0f)) ? Random.Range(0f, maxDistorsion) : Random.Range(minDistorsion, 0f));
			speed = Random.Range(minSpeed, maxSpeed);
		}
		base.renderer.material.SetFloat(ShaderID._Distorsion, Mathf.Lerp(last, target, t));
	}
}
