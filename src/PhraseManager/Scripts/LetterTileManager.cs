using System.Collections.Generic;
using UnityEngine;
using System.Text;
using System.Linq;

/// <summary>
/// Decides which letter each tile gets for a level. Play letters are split into Bad (not useful),
/// Color (guaranteed) and Fill lists, and reserved letters are held back until HandleActivateSolve.
/// </summary>
public class LetterTileManager {

    // Private vars
    private LevelData mData;
    private string mQuote;
    bool mActive;

    // Distribution vars
    private int mColorMax;
    private int mColorTally;
    private int mDropTally;
    private int mStrongTally;
    private int mFillTally;
    private int mFillMax;
    private int mFillLimit;
    Dictionary<DistributionListType, List<LetterType>> mDistributionLists = new Dictionary<DistributionListType, List<LetterType>>();
    List<LetterType> mReservedLetters = new List<LetterType>();
    List<LetterType> mUniqueLetters = new List<LetterType>();
    List<GameTile> mLetterTiles = new List<GameTile>();

    // Public functions
    public int TotalGuaranteedLetterCount {
        get { return mColorMax; }
    }

    /// <summary>
    /// Order matters. The unique letters must exist before the counts are calculated, the counts
    /// (mColorMax, mFillMax) before the reserves are picked, and the reserves before they are
    /// saved.
    /// </summary>
    public void Initialize(LevelData data, PhraseData phrase) {

        mData = data;
        mFillLimit = data.GamePlay.FillLimit;

        // Initialize values
        mQuote = phrase.Phrase;
        GetUniqueLetters(phrase);
        CalculateRequiredLettersCount(data);

        // Possible error with level design if number of colored letter tiles is higher or equal to
        // the number of unique letters in the level
        if (TotalGuaranteedLetterCount >= mUniqueLetters.Count && Game.Instance.Progress.GetLevelOrder(data.ID) > 5) {
            // Only asserted for levels past order 5.
            Logger.Log("Error - This letter gives more letters that the number of Unique letters.", LogType.Assert, LogTag.Default);
        }

        // Setup drops
        PickLetterDistributions(data.ID);

        // Save reserved letters for this level
        SaveReservedLetters(data.ID);

        // Fully active
        mActive = true;
    }

    public void Terminate() {

    }

    /// <summary>
    /// Dictionary.Add throws on repeat keys, so this can run only once per instance.
    /// </summary>
    void PickLetterDistributions(long level) {

        SetLetterReserves(level);

        List<LetterType> fillLetters = new List<LetterType>();
        mDistributionLists.Add(DistributionListType.Bad, new List<LetterType>());
        mDistributionLists.Add(DistributionListType.Strong, new List<LetterType>());
        mDistributionLists.Add(DistributionListType.Drop, new List<LetterType>());
        mDistributionLists.Add(DistributionListType.Color, new List<LetterType>());
        mDistributionLists.Add(DistributionListType.Fill, new List<LetterType>());

        // We dont want duplicates in useful lists,
        for (int i = 0; i < Globals.Quote.PlayLetters.Count; i++) {
            LetterType l = Globals.Quote.PlayLetters[i].Type;

            // Useful letters that aren't reserved become Fill candidates, and every non-useful
            // letter goes to Bad.
            if (mUniqueLetters.Contains(l)) {
                if (!mReservedLetters.Contains(l)) {
                    fillLetters.Add(l);
                }
            }
            else {
                mDistributionLists[DistributionListType.Bad].Add(l);
            }
        }

        // Add the guarenteed color letters
        for (int i = 0; i < mColorMax && fillLetters.Count > 0; i++) {
            // Picks up to mColorMax distinct entries at random and stops early if the candidates
            // run out. Whatever is left stays in Fill.
            int index = UnityEngine.Random.Range(0, fillLetters.Count);
            mDistributionLists[DistributionListType.Color].Add(fillLetters[index]);
            fillLetters.RemoveAt(index);
        }

        // Add remaining unique letters to fill pile
        mDistributionLists[DistributionListType.Fill].AddRange(fillLetters);
    }

    /// <summary>
    /// For this one level ID only E is reserved, and no saved reserves are consulted.
    /// </summary>
    void SetLetterReserves(long level) {

        // There is a special case where we don't take anything away here:
        //  the start quote
        if (level == 5247610657952963504) {
            mReservedLetters.Add(LetterType.E);
            return;
        }
        // Example: 12 unique letters, 3 guaranteed and a fill max of 5 give 4 reserves. Zero or
        // less reserves nothing at random.
        int reserveMax = mUniqueLetters.Count - (TotalGuaranteedLetterCount + mFillMax);

        // Pull reserved letters
        List<int> indexList = new List<int>();
        for (int i = 0; i < mUniqueLetters.Count; i++) {
            indexList.Add(i);
        }

        // Get saved reserved letters
        LevelSaveData levelSave = SaveUtils.GetLevelSaveData(level);

        // Only get this quote's reserves if it has no saved score and if we are on that level
        bool pickRandomReserves = false;
        // Saved reserves are reused only for an unscored level that is the current active one and
        // has a non-empty save. Otherwise they are re-rolled.
        if (levelSave.Score > 0) {
            pickRandomReserves = true;
        }
        else if (Game.Instance.Progress.CurrentActiveLevel != level) {
            pickRandomReserves = true;
        }
        else {
            List<LetterType> savedReserves = SaveUtils.GetQuoteReserves(level);
            if (savedReserves.Count == 0) {
                pickRandomReserves = true;
            }
            else {
                mReservedLetters.AddRange(savedReserves);
            }
        }

        // get randomly, if we either dont have a save for this quote or
        // if the save was empty for some reason...
        if (pickRandomReserves) {
            // Draws indexes without replacement, so no unique letter is reserved twice.
            for (int i = 0; i < reserveMax; i++) {
                int index = UnityEngine.Random.Range(0, indexList.Count);
                mReservedLetters.Add(mUniqueLetters[indexList[index]]);
                indexList.RemoveAt(index);
            }
        }
    }

    void SaveReservedLetters(long level) {
        // Reserves are saved only while the level is unscored, so replays of an unfinished level
        // keep the same reserves.
        if (SaveUtils.GetLevelSaveData(level).Score == 0) {
            SaveUtils.SaveQuoteReserves(level, mReservedLetters);
        }
    }

    void GetUniqueLetters(PhraseData phrase) {

        mUniqueLetters.Clear();

        for (int i = 0; i < Globals.Quote.PlayLetters.Count; i++) {
            if (Globals.Quote.PlayLetters[i].Useful) {
                mUniqueLetters.Add(Globals.Quote.PlayLetters[i].Type);
            }
        }
    }

    /// <summary>
    /// mColorMax counts only Letter boosts on the grid. Spawn totals are added after it is stored,
    /// so they raise the fill budget but not the guaranteed count.
    /// </summary>
    void CalculateRequiredLettersCount(LevelData data) {

        int colorMax = 0;
        int strongMax = 0;
        int fillMax = 0;
        for (int i = 0; i < data.Grid.Count; i++) {
            // A LetterLock board cell or an Item tile counts once here. Generator cells add one
            // more below.
            if (data.Grid[i].Board == BoardTileType.LetterLock || data.Grid[i].Tile == GameTileType.Item) {
                fillMax++;
            }
            if (data.Grid[i].Tile == GameTileType.ItemStrong) {
                strongMax++;
            }
            if (data.Grid[i].Boost == BoostType.Letter) {
                colorMax++;
            }
            if (data.Grid[i].Board == BoardTileType.Generator) {
                fillMax++;
            }
        }

        // OK lets also take into account any objectives that require particular letters for drop in
        int strongObjectiveMax = 0;
        int dropObjectiveMax = 0;
        for (int i = 0; i < data.Objectives.Count; i++) {
            if (data.Objectives[i].Type == ObjectiveType.StrongDropLetter) {
                strongObjectiveMax += data.Objectives[i].Amount;
            }
            else if (data.Objectives[i].Type == ObjectiveType.DropLetter) {
                dropObjectiveMax += data.Objectives[i].Amount;
            }
            else if (data.Objectives[i].Type == ObjectiveType.OpenEggs) {
                dropObjectiveMax += data.Objectives[i].Amount;
            }
        }

        // There are more places where we might add letters to our grid...
        mColorMax = colorMax;
        for (int i = 0; i < data.SpawnTiles.Count; i++) {
            if (data.SpawnTiles[i].Type == GameTileType.Item) {
                fillMax += data.SpawnTiles[i].Max;
            }
            else if (data.SpawnTiles[i].Type == GameTileType.ItemStrong) {
                strongMax += data.SpawnTiles[i].Max;
            }
        }
        colorMax += data.GamePlay.LetterSpawnMaxTotal;

        // Finally take fill max here, which should be
        //  colorMax + Total tile count - Start tile count... sort of sloppy AF tho
        int remaining = colorMax + fillMax + strongMax;
        // Caps the fill budget at unique - FillLimit - mColorMax. For example, 12 unique,
        // FillLimit 2 and 3 guaranteed cap it at 7, so a total of 10 becomes 7.
        if (remaining > (mUniqueLetters.Count - mFillLimit - mColorMax)) {
            mFillMax = (mUniqueLetters.Count - mFillLimit - mColorMax);
        }
        else {
            mFillMax = remaining;
        }
    }

    public bool CheckDropLetter() {

        return false;
    }

    public bool CheckStrongDropLetter() {

        return false;
    }

    /// <summary>
    /// The first mColorMax true results come from the colour tally and the next mFillMax from the
    /// fill tally, then false. Only the colour tally is given back, in CollectLetterTile.
    /// </summary>
    public bool CheckDropColorLetter() {
        if (mColorTally < mColorMax) {
            mColorTally++;
            return true;
        }
        if (mFillTally < mFillMax) {
            mFillTally++;
            return true;
        }
        return false;
    }

    /// <summary>
    /// True while any Fill letters remain.
    /// </summary>
    public bool CheckDropHint() {

        // Will a letter tile ever appear from a hint?
        if (mDistributionLists[DistributionListType.Fill].Count > 0) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Inactive managers and special tiles get no letter. Source priority: the phrase manager
    /// during the hint phase, then the requested list, then Fill.
    /// </summary>
    public void AssignLetterToTile(GameTile tile, DistributionListType list) {

        if (!mActive) {
            return;
        }

        // Skip special tiles
        if (Game.Instance.Tiles.IsSpecial(tile.Type)) {
            return;
        }

        // Get letter
        bool useable = IsUseable(tile, list);
        LetterType l = LetterType.None;

        // If we previously triggered the hint phase, get the next letter from the phrase manager
		if (Game.Instance.CurrentLevel.DropItemManager.HintPhaseActive) {
            l = PullLetterFromPhraseManager(useable);
        }
        // Goes down the line from left (most important) to right (least important)
        else if (mDistributionLists[list].Count > 0) {
            l = PullLetterFromDistributionList(list, tile, useable);
        }
        else {
            l = PullLetterFromDistributionList(DistributionListType.Fill, tile, useable);
        }

        // Tiles that got no letter are not tracked in mLetterTiles.
        if (l == LetterType.None) {
            return;
        }

        tile.SetLetter(l);
        mLetterTiles.Add(tile);
    }

    public void GetLetterToAssign(DistributionListType list) {



    }

    /// <summary>
    /// Bad is never useable. A colour tile drawing from Fill rolls 0-99 against a percent chance,
    /// and the chance depends on whether the hint phase is active.
    /// </summary>
    bool IsUseable(GameTile tile, DistributionListType list) {

        // "Bad" tiles cant go to bottom color
        if (list == DistributionListType.Bad) {
            return false;
        }

        // Calculate usuability
        if (tile.IsColorTile && list == DistributionListType.Fill) {

            // We're going to swtich the random values here for some of the fill letters since they arent drops
            // They may pop up as color tiles on their own and we want good letters to show up.
            int random = UnityEngine.Random.Range(0, 100);
            int chance = Game.Instance.CurrentLevel.DropItemManager.HintPhaseActive ? mData.GamePlay.ColorLetterUseableChance : mData.GamePlay.LetterSpawnUseableChance;
            return random < chance;
        }
        return true;
    }

    LetterType PullLetterFromDistributionList(DistributionListType list, GameTile tile, bool useable) {

        // Special for fill color tils
        if (CheckWild(tile, list)) {
            // A wild consumes nothing from any list.
            return LetterType.Wild;
        }

        // Useable means if we get a specific letter from the list
        if (useable) {
            // A useable draw removes a random letter from the requested list.
            LetterType l = LetterType.None;
            if (mDistributionLists[list].Count == 0) {
                return l;
            }
            int index = UnityEngine.Random.Range(0, mDistributionLists[list].Count);
            l = mDistributionLists[list][index];
            mDistributionLists[list].RemoveAt(index);
            return l;
        }

        // Otherwise, just throw a random letter that's good for nothing
        else {
            // A non-useable draw takes from Bad whatever list was requested. Both branches return
            // None when their list is empty.
            LetterType l = LetterType.None;
            if (mDistributionLists[DistributionListType.Bad].Count == 0) {
                return l;
            }
            int index = UnityEngine.Random.Range(0, mDistributionLists[DistributionListType.Bad].Count);
            l = mDistributionLists[DistributionListType.Bad][index];
            mDistributionLists[DistributionListType.Bad].RemoveAt(index);
            return l;
        }
    }

    LetterType PullLetterFromPhraseManager(bool useable) {
        return Globals.Level.Quote.GetRandomAvailableLetter(useable);
    }

    /// <summary>
    /// Wilds only replace Fill draws for colour tiles and never appear during the hint phase.
    /// </summary>
    bool CheckWild(GameTile tile, DistributionListType list) {

        // Calculate usuability
        if (!tile.IsColorTile || list != DistributionListType.Fill) {
            return false;
        }

        // Special case for hint items
        if (Game.Instance.CurrentLevel.DropItemManager.HintPhaseActive) {
            return false;
        }

        // Roll for wild
        int random = UnityEngine.Random.Range(0, 100);
        int chance = mData.GamePlay.LetterSpawnWildChance;

        if (random < chance) {
            return true;
        }

        return false;
    }

    public void CollectLetterTile(GameTile tile) {

        // Sanity check
        LetterType l = tile.Letter;
        if (l == LetterType.None) {
            return;
        }

        // Clear other assigned tiles to this letter as well
        bool removed = false;
        // Walks backwards because matches are removed mid-loop. Every tracked tile with this
        // letter is cleared, not just the collected one.
        for (int i = mLetterTiles.Count - 1; i >= 0; i--) {
            GameTile check = mLetterTiles[i];

            if (l == check.Letter) {

                // If not a direct match
                if (check != tile) {

                    // Other colour tiles give back a guaranteed slot, floored at 0. The collected
                    // tile itself does not.
                    if (check.IsColorTile) {
                        if (mColorTally > 0) {
                            mColorTally--;
                        }
                    }

                    // Remove idle animations from other tiles
                    Game.Instance.CurrentLevel.DropItemManager.RemoveTile(check);
                }

                check.SetLetter(LetterType.None);
                mLetterTiles.RemoveAt(i);
                removed = true;
            }
        }

        // Log error if tile isn't tracked
        if (!removed) {
            Logger.Log("WARNING - Cound not find requested Letter Tile " + tile.Letter.ToString() + " at index " + tile.Index.ToString() + " to remove. ", LogType.Warning, LogTag.Default);
        }
    }

    /// <summary>
    /// Each call appends the reserves to Fill again.
    /// </summary>
    public void HandleActivateSolve() {

        // Add the reserved tiles back onto the deck
        mDistributionLists[DistributionListType.Fill].AddRange(mReservedLetters);
    }

    /// <summary>
    /// Clears letters only. The tallies and distribution lists are left as they are.
    /// </summary>
    public void ClearAllLetterTiles() {
        for (int i = 0; i < mLetterTiles.Count; i++) {
            mLetterTiles[i].SetLetter(LetterType.None);
        }
        mLetterTiles.Clear();
    }

    // Stops manager from generating new letters
    public void Deactivate() {
        mActive = false;
    }

    public void UpdateColorLetters() {

    }

    public void RefreshColorLetters() {

    }

    public void PrintLetterDistribution() {

        StringBuilder sb = new StringBuilder("LetterDist" );

        sb.Append("------- LETTER DISTRIBUTION REPORT -----------\n");
        sb.Append(mQuote + "\n");
        sb.Append("Unique Letters = " + mUniqueLetters.Count + "\n");
        for (int i = 0; i < mUniqueLetters.Count; i++) {
            sb.Append("     " + mUniqueLetters[i] + "\n");
        }
        sb.Append("Guarenteed Letter Drops = " + TotalGuaranteedLetterCount.ToString() + "\n");
        sb.Append("Maximum Fill Letter Drops = " + mFillMax.ToString() + "\n");
        sb.Append("Reserved Letters:\n");
        for (int i = 0; i < mReservedLetters.Count; i++) {
            sb.Append("     " + mReservedLetters[i] + "\n");
        }
        foreach (KeyValuePair<DistributionListType, List<LetterType>> kvp in mDistributionLists) {
            sb.Append(kvp.Key + " List:\n");
            for (int i = 0; i < kvp.Value.Count; i++) {
                sb.Append("     " + kvp.Value[i].ToString() + "\n");
            }
        }
        sb.Append("---------------------------------------------");

        Logger.Log(sb.ToString(), LogType.Warning, LogTag.Default);
    }
}
