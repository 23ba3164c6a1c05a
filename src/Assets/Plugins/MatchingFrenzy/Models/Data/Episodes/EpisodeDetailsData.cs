/*
 * Serializable settings for one episode: its type, levels pack, lessons and prizes, plus color
 * strings for its panels, banners and text.
 */
using System;
using System.Collections.Generic;
using SolneVo;

[Serializable]
public class EpisodeDetailsData : DataFile
{
	public int ID;

	public string Name;

	public EpisodeType Type;

	public string Settings;

	public string LevelsPack;

	public List<LessonType> Lessons = new List<LessonType> ();

	public RetentionReward Prizes;

	public string InnerPanelGradientHex;
	
	public string OuterPanelGradientHex;

    public string InnerBannerGradientHex;
    
    public string OuterBannerGradientHex;

	public string UpperTextColor;

	public string ScoreColor;

	public string MidTextColor;

	public string ButtonColor;

	public string PlayIconColor;

	public string ObjectiveCountColor;

	public string SolveBase;

	public string SolveFlare;

	public string SolveGradient;
    
    public Dictionary<string, string> NotificationText;

	/// <summary>
	/// Starts a new episode at Version 1, of Completion type, named Untitled. The parameterless
	/// constructor leaves these at their defaults, and Lessons is the only collection created
	/// either way.
	/// </summary>
	public EpisodeDetailsData(int id)
	{
		this.ID = id;
		this.Version = 1;
		this.Type = EpisodeType.Completion;
		this.Name = "Untitled";
	}

	public EpisodeDetailsData() { }
}
