using UnityEngine;

/// <summary>
/// Scrolls a texture's offset (the solve button's shine) at a steady speed; Reset starts it over
/// from the start. (The offset is for the renderer to draw with.)
/// </summary>
public class UVScroller : MonoBehaviour
{
	public Vector2 Speed = new Vector2(0.5f, 0f);

	Vector2 mOffset;

	public Vector2 Offset
	{
		get { return mOffset; }
	}

	public void Reset()
	{
		mOffset = Vector2.zero;
	}

	void Update()
	{
		mOffset += Speed * Time.deltaTime;
		mOffset = new Vector2(mOffset.x % 1f, mOffset.y % 1f);
	}
}
