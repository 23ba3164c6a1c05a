/*
 * Serializable containers for retention settings, reward tracks and per-login events, the first
 * group in the shape of the saved Retention.json. LoginEvent packs and unpacks its state, streak
 * and two gifts into one 32-bit int.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class RetentionRecord : DataFile{
	public Dictionary<string, RetentionReward> Rewards = new Dictionary<string, RetentionReward>();
}

// These classes take the format of the data saved in 
// Drive/Published Data/TheDuckGame - [Version]/GameValues/Retention/Retention.json

[System.Serializable]
public class RetentionData : DataFile {
	public RetentionSystemType RetentionType;
	public List<int> DayToUpgradeTier = new List<int>();
	public List<RetentionTier> TieredRewards = new List<RetentionTier>();
	public Dictionary<string, RetentionGiftSize> DayToUpgradeGiftImage = new Dictionary<string, RetentionGiftSize>();
    public Dictionary<string, float> PresentOffset = new Dictionary<string, float>();

    /// <summary>
    /// Falls back to 175 when the dictionary is null or lacks the name, so a missing entry still
    /// yields an offset.
    /// </summary>
    public float GetPresentOffset(string name) {
        if (PresentOffset != null && PresentOffset.ContainsKey(name)) {
            return PresentOffset[name];
        }
        return 175f;
    }
}
[System.Serializable]
public class RetentionTier {
	public List<RetentionReward> Rewards = new List<RetentionReward>();
}
[System.Serializable]
public class RetentionReward {
	public List<RCR> Goodies = new List<RCR>();
}

// Rewards Data
[System.Serializable]
public class RewardsData : DataFile {
	public List<RewardTrack> Tracks = new List<RewardTrack>(); 
}

[System.Serializable]
public class RewardTrack {
	public int ID;
	public List<RewardData> Rewards = new List<RewardData>();
}

[System.Serializable]
public class RewardData {
	public string Message;
	public RCR Reward;
}

public class LoginEvent {
	public LoginState Sure;
	public bool Evaluated;
	public int Streak;
	public RCR GiftA;
	public RCR GiftB;

	public LoginEvent() {
		
	}

	/// <summary>
	/// Bit layout: 0–1 state, 2 evaluated flag, 3–11 streak (0–511), 12–16 gift A id, 17–21 gift A
	/// quantity (0–31), 22–26 gift B id, 27–31 gift B quantity.
	/// </summary>
	public LoginEvent(int data) {
		Sure = BitUtil.ReadBitsAsEnum<LoginState>(0, 2, data);
		Evaluated = BitUtil.ReadBitsAsBool(2, data);
		Streak = BitUtil.ReadBitsAsInt(3, 9, data);
		RCRID aId = BitUtil.ReadBitsAsEnum<RCRID>(12, 5, data);
		int aQu = BitUtil.ReadBitsAsInt(17, 5, data);
		RCRID bId = BitUtil.ReadBitsAsEnum<RCRID>(22, 5, data);
		int bQu = BitUtil.ReadBitsAsInt(27, 5, data);

		GiftA = new RCR(aId, aQu);
		GiftB = new RCR(bId, bQu);
	}

	/// <summary>
	/// Uses the same layout as the int constructor, so both must change together. A null gift
	/// leaves its bits zero, and decoding then yields a gift with id value 0 and quantity 0, not
	/// null.
	/// </summary>
	public int DataInt {
		get {
			int retVal = 0;
			BitUtil.SetBits(0, 2, (int)Sure, ref retVal);
			BitUtil.SetBits(2, Evaluated, ref retVal);
			BitUtil.SetBits(3, 9, Streak, ref retVal);

			if(GiftA != null) {
				BitUtil.SetBits(12, 5, (int)GiftA.ID, ref retVal);
				BitUtil.SetBits(17, 5, GiftA.Quantity, ref retVal);
			}

			if(GiftB != null) {
				BitUtil.SetBits(22, 5, (int)GiftB.ID, ref retVal);
				BitUtil.SetBits(27, 5, GiftB.Quantity, ref retVal);
			}

			return retVal;
		}
	}

	public override string ToString ()
	{
		string giftA = (GiftA == null)? string.Empty : GiftA.Quantity + " " + GiftA.ID + ((GiftA.Quantity > 1) ? "s" : string.Empty);
		string giftB = (GiftB == null)? string.Empty : GiftB.Quantity + " " + GiftB.ID + ((GiftB.Quantity > 1) ? "s" : string.Empty);
		// "X " marks a non-default state that is not yet evaluated. A quantity above 1 adds "s"
		// after the id, so quantity 3 prints as "3 <id>s".
		return ((!Evaluated && Sure != default(LoginState)) ? "X " : string.Empty) + Sure + " - Streak: " + Streak + " (" + giftA + " & " + giftB + ")";
	}
}
