using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's copy in the player's language, read through a DataParser from the translation CSV in
/// Resources. It loads on first use; ParserItems added to it show the copy of their key and follow
/// language changes.
/// </summary>
public class Translator {
	public const string kCSV = "Translation/Translations";
	public const string kDefaultLanguage = "English";

	static Translator sInstance;

	DataParser mParser;
	List<ParserItem> mItems = new List<ParserItem>();

	public static Translator Instance {
		get {
			if (sInstance == null) {
				sInstance = new Translator();
			}
			return sInstance;
		}
	}

	Translator() {
		mParser = new DataParser(kCSV);
		mParser.Language = kDefaultLanguage;
		if (mParser.LoadCSV()) {
			mParser.Language = Application.systemLanguage.ToString();
			if (mParser.TokenFromKey("ui_language") == "#Missing Language#") {
				mParser.Language = kDefaultLanguage;
			}
		}
	}

	public string Language {
		get { return mParser.Language; }
		set {
			mParser.Language = value;
			for (int i = mItems.Count - 1; i >= 0; i--) {
				if (mItems[i] == null) {
					mItems.RemoveAt(i);
				} else {
					mItems[i].SetText(GetCopy(mItems[i].mKey));
				}
			}
		}
	}

	public string GetCopy(string key) {
		return mParser.TokenFromKey(key);
	}

	public void AddItem(ParserItem item) {
		if (!mItems.Contains(item)) {
			mItems.Add(item);
		}
		item.SetText(GetCopy(item.mKey));
	}
}
