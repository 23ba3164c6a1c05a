/*
 * Running auto-play statistics for one level: play count plus averaged completion percent and
 * moves.
 */
using System;

[Serializable]
public class AutoPlayLevelData
{
	
	public int Ver;

	public int Plays;

	public float Percent;

	public float Moves;
    
    public int Score;

	public AutoPlayLevelData()
	{
	}

	public AutoPlayLevelData(int count, float per, float moves)
	{
		this.Plays = count;
		this.Percent = per;
		this.Moves = moves;
	}

	public void UpdateHistory(int count, float per, float moves)
	{
        // Weighted average: 2 plays at 0.5 merged with 2 plays at 1.0 give (1 + 2) / 4 = 0.75, so
        // Plays must grow only after both averages are computed.
        this.Percent = (Percent * Plays + (per*count)) / ((float)(Plays + count));
        this.Moves = (Moves * Plays + (moves*count)) / ((float)(Plays + count));
        this.Plays += count;
	}
}
