using UnityEngine;

/// <summary>
/// The points a match or boost scored, shown where it happened in the colour of what scored
/// them; it rises and goes after a moment.
/// </summary>
public class StarDustCountEffect : MonoBehaviour
{
	public TextMesh Count;
	public float LifeTime = 0.8f;

	public void Initialize(int score, Vector3 position, GameTileType color)
	{
		transform.position = position;
		if (Count != null)
		{
			Count.text = score.ToString();
			Count.color = ColorOf(color);
		}
		Tween.CreateSequence("StarDust", gameObject, () => Destroy(gameObject))
			.AddClip(Tween.LocalMoveTo(position + Vector3.up * 0.5f, LifeTime, EaseType.EaseOutQuad))
			.Play();
	}

	static Color ColorOf(GameTileType type)
	{
		switch (type)
		{
			case GameTileType.Red: return Color.red;
			case GameTileType.Green: return Color.green;
			case GameTileType.Blue: return Color.blue;
			case GameTileType.Purple: return new Color(0.6f, 0.2f, 0.8f);
			case GameTileType.Pink: return new Color(1f, 0.5f, 0.7f);
			case GameTileType.Yellow: return Color.yellow;
			default: return Color.white;
		}
	}
}
