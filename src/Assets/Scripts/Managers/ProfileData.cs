/*
 * Player profile record: lives refill count, account id, per-level scores and pack flags; both
 * dictionaries start empty.
 */
using System.Collections.Generic;
using System;

[Serializable]
public class ProfileData
{
    public int lives_refill;
    public string account_id;
    public Dictionary<string, int> level_scores = new Dictionary<string, int>();
    public Dictionary<string, bool> packs = new Dictionary<string, bool>();
}
