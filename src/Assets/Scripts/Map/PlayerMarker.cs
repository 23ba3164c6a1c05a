using UnityEngine;

/// <summary>
/// The player on the map: the player's picture, standing over the marker of the level to play next.
/// </summary>
public class PlayerMarker : MonoBehaviour
{
	public SpriteRenderer Picture;
	// How high over the marker it stands (world units).
	public float Height = 1f;

	public void Initialize()
	{
		Texture2D face = SaveUtils.GetCurrentPictureTexture(true);
		if (Picture != null && face != null)
			Picture.sprite = Sprite.Create(face, new Rect(0, 0, face.width, face.height), new Vector2(0.5f, 0.5f));
	}

	public void PlaceAboveMarker(BaseMapMarker marker)
	{
		transform.position = marker.transform.position + new Vector3(0f, Height * transform.lossyScale.y, 0f);
	}
}
