using System;

/// <summary>
/// A level's play settings: its moves and how letters come onto the board. Letter spawns are the
/// colour tiles that carry a quote letter while matching; colour letters the hint letters dropped
/// once the player goes to solve. Intervals count moves or tiles between drops (gross: since the
/// last drop; net: while fewer than MaxAtOnce are on the board); chances are percentages.
/// </summary>
[Serializable]
public class GamePlayData
{
	public GamePlayMode Mode;

	public int Moves;

	// Unique letters of the quote that drops never give (left for the player to guess).
	public int FillLimit;

	public int LetterSpawnMaxTotal;

	public int LetterSpawnMaxAtOnce;

	public int LetterSpawnNetTileInterval;

	public int LetterSpawnGrossTileInterval;

	public int LetterSpawnNetMovesInterval;

	public int LetterSpawnGrossMovesInterval;

	public int LetterSpawnUseableChance;

	public int LetterSpawnWildChance;

	public bool ColorLetterDrop;

	public int ColorLetterMaxAtOnce;

	public int ColorLetterNetTileInterval;

	public int ColorLetterGrossTileInterval;

	public int ColorLetterNetMovesInterval;

	public int ColorLetterGrossMovesInterval;

	public int ColorLetterUseableChance;

	public int ColorLetterLifeSpan;

	public GamePlayData() {}
}
