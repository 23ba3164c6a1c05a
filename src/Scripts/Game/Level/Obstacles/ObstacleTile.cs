using UnityEngine;

/// <summary>
/// An obstacle on a board square. Matches next to it hit it: most lose a point of health a hit
/// and leave the board at none (each one cleared counts for its objective). Nets and ice hold
/// the tile under them in place; the rest block their square. RandomSpawn: the tile under it is
/// a random colour.
/// </summary>
public class ObstacleTile : MonoBehaviour
{
	public BoardTileType Type;
	public int Health;
	public bool RandomSpawn;
	public int Index;

	/// The objective that counts this obstacle cleared.
	public virtual ObjectiveType Objective
	{
		get
		{
			ObjectiveType objective = GameUtils.GetObjectiveTypeFromBoardTile(Type);
			if (objective == ObjectiveType.None && Type == BoardTileType.Frozen)
				return ObjectiveType.Frozen;
			return objective;
		}
	}

	/// A tile sits under it (and cannot move until it is cleared).
	public bool HoldsTile
	{
		get { return Type == BoardTileType.Net || Type == BoardTileType.Frozen; }
	}

	public virtual void Setup(BoardTileType type, int index, GameTileData data)
	{
		Type = type;
		Index = index;
		Health = Mathf.Max(1, data.ObstacleSettings);
		RandomSpawn = data.Rand;
		transform.position = Globals.Grid.GetPositionOf(index);
		SetSprite();
	}

	/// A match next to it (or of the tile it holds) hits it; true when it is cleared off.
	public virtual bool Hit()
	{
		Health--;
		SetSprite();
		return Health <= 0;
	}

	public virtual void SetSprite()
	{
		SpriteRenderer sprite = GetComponent<SpriteRenderer>();
		if (sprite != null)
			sprite.sprite = ResourceManager.GetSprite(Type + "_" + Mathf.Max(Health, 1));
	}
}
