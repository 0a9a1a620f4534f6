// Stand-in for EZ GUI's sprites (SpriteRoot, PackedSprite): they keep size, colour, UVs, visibility and animation state and draw nothing.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class SpriteRoot : MonoBehaviour
{
	public float width;
	public float height;
	public Color color = Color.white;

	protected Rect uvRect = new Rect(0f, 0f, 1f, 1f);
	protected bool hidden;
	protected int curAnim = -1;
	protected bool animating;
	protected bool reversed;

	public Color Color
	{
		get { return color; }
		set { SetColor(value); }
	}

	public int CurAnimIndex
	{
		get { return curAnim; }
	}

	public virtual void SetColor(Color c)
	{
		color = c;
	}

	public void SetSize(float w, float h)
	{
		width = w;
		height = h;
	}

	public void SetUVs(Rect uv)
	{
		uvRect = uv;
	}

	public virtual void Hide(bool tf)
	{
		hidden = tf;
	}

	public bool IsHidden()
	{
		return hidden;
	}

	public void SetState(int index)
	{
		PlayAnim(index);
	}

	public void PlayAnim(int index)
	{
		curAnim = index;
		// Never cleared here, so IsAnimating stays true after any PlayAnim; in EZ GUI a
		// non-looping clip stops at its end.
		animating = true;
		reversed = false;
	}

	public void PlayAnimInReverse(int index)
	{
		PlayAnim(index);
		reversed = true;
	}

	public bool IsAnimating()
	{
		return animating;
	}
}

public class PackedSprite : SpriteRoot
{
}
