/*
 * Loads a CSV text asset through Resources.Load and turns it into per-language string tables.
 * ReadCSV splits each line with ReadValue into a row key (its first value) and the remaining
 * values. ParseDataTable then pivots those rows using the row keyed Language, so column i of every
 * row belongs to the language named in column i of that row. LoadCSV has to succeed and Language
 * has to be set before TokenFromKey returns anything but a placeholder.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

[System.Serializable]
public class DataParser {
	[SerializeField] string mCSV;
	Dictionary<string, Dictionary<string, string>> mKeyValues;
	/// <summary>
	/// Maps each row key to the rest of that line's values, in column order.
	/// </summary>
	Dictionary<string, List<string>> mDataTable;
	static StringBuilder _valueBuilder = new StringBuilder();

	string mLanguageKey;

	public DataParser() {
		mKeyValues = new Dictionary<string, Dictionary<string, string>>();
	}

	public DataParser(string i_csvFile) {
		mCSV = i_csvFile;
		mKeyValues = new Dictionary<string, Dictionary<string, string>>();
	}

	public string CSVFile {
		set { mCSV = value; }
	}

	public string Language {
		get { return mLanguageKey; }
		set { mLanguageKey = value; }
	}

	public bool LoadCSV() {
		if (mCSV != null && mCSV != string.Empty) {
			if (!ReadCSV()) {
				Debug.LogError("Unable to read from CSV file: " + mCSV);
				return false;
			}
		} else {
			Debug.LogWarning("CSV file name is null/empty");
			return false;
		}

		return true;
	}

	/// <summary>
	/// A missing language or key gives a placeholder string instead of throwing. Language must not
	/// be null, because Dictionary throws on a null key.
	/// </summary>
	public string TokenFromKey(string i_key) {
		if (mKeyValues.ContainsKey(mLanguageKey)) {
			if (!mKeyValues[mLanguageKey].ContainsKey(i_key)) {
				Debug.LogWarning("Unable to find key in dictionary: " + i_key);
				return "#Missing Key#";
			}

			return mKeyValues[mLanguageKey][i_key];
		}

		Debug.LogWarning("Unable to find language in dictionary: " + mLanguageKey);
		return "#Missing Language#";
	}

	/// <summary>
	/// Example: rows Language=[en, fr] and Hello=[Hi, Salut] give mKeyValues[en][Hello]=Hi and
	/// mKeyValues[fr][Hello]=Salut. With no Language row the lookup throws, and ReadCSV reports
	/// that as a failed load.
	/// </summary>
	void ParseDataTable(ref Dictionary<string, List<string>> i_table) {
		if (mKeyValues == null) {
			mKeyValues = new Dictionary<string, Dictionary<string, string>>();
		}

		List<string> languageList = i_table["Language"];
		for (int i = 0; i < languageList.Count; i++) {
			string languageKey = languageList[i];
			if (languageKey == string.Empty) {
				Debug.LogWarning("[DataParser]: Language @ index " + i + " is null/empty");
				continue;
			}

			Dictionary<string, string> valueData = new Dictionary<string, string>();
			foreach (string keyKey in i_table.Keys) {
				// A row shorter than this column gets no entry for this language. If a language
				// name repeats, the first column with that name is kept.
				if (keyKey == "Language" || i_table[keyKey].Count <= i) {
					continue;
				}
				valueData.Add(keyKey, i_table[keyKey][i]);
			}

			if (mKeyValues.ContainsKey(languageKey)) {
				Debug.LogError("Dic already contains Key: " + languageKey);
			} else {
				mKeyValues.Add(languageKey, valueData);
			}
		}
	}

	string CreateJsonString() {
		string jsonString = "{";
		int i = 0;
		foreach (KeyValuePair<string, List<string>> keyVal in mDataTable) {
			i++;
			string key = keyVal.Key;

			jsonString += "\"" + key + "\":[";

			List<string> valueList = keyVal.Value;
			int j = 0;
			foreach (string value in valueList) {
				j++;
				jsonString += "\"" + value + "\"";
				if (j != valueList.Count) {
					jsonString += ",";
				}
			}

			jsonString += "]";

			if (i != mDataTable.Count) {
				jsonString += ",\n";
			}
		}

		jsonString += "}";

		return jsonString;
	}

	static private bool IsNext(string line, int position, char next) {
		position++;
		if (position >= line.Length) {
			return false;
		}

		return line[position] == next;
	}

	static private bool IsCurrent(string line, int position, char next) {
		if (position >= line.Length) {
			return false;
		}

		return line[position] == next;
	}

	/// <summary>
	/// Leaves position at the start of the next value. For the line Title,"Hi, ""you""",Bye the
	/// first call returns Title. The second call ends its value on the closing quote and returns
	/// Hi, "you", keeping the inner comma and collapsing each doubled quote.
	/// </summary>
	static string ReadValue(string line, ref int position) {
		_valueBuilder.Length = 0;

		char splitting = ',';
		bool hasQuote = false;

		if (line[position] == '"') {
			hasQuote = true;
			position += 1;
			splitting = '"';
		}

		while (position < line.Length) {
			char ch = line[position];

			if ((ch == '"') && IsNext(line, position, '"')) {
				_valueBuilder.Append('"');
				position += 1;
			} else if ((ch == '\\') && IsNext(line, position, 'n')) {
				_valueBuilder.Append('\n');
				position += 1;
			} else if (ch == splitting) {
				position += 1;
				break;
			} else {
				_valueBuilder.Append(ch);
			}
			position += 1;
		}

		// Only a comma or the end of the line may follow a closing quote. Anything else throws,
		// and the load fails.
		if (hasQuote && (position < line.Length)) {
			if (IsCurrent(line, position, ',')) {
				position += 1;
			} else {
				throw new System.Exception("CSV formatting error.");
			}
		}

		var valStr = _valueBuilder.ToString();
		// Markers are expanded after quoting and escapes are resolved, so a cell can carry
		// newlines, commas and quotes.
		valStr = valStr.Replace("|nl|", "\n");
		valStr = valStr.Replace("|c|", ",");
		valStr = valStr.Replace("|qt|", "\"");
		return valStr;
	}

	private bool ReadCSV() {
		mKeyValues.Clear();
		if (mDataTable == null) {
			mDataTable = new Dictionary<string, List<string>>();
		} else {
			mDataTable.Clear();
		}

		try {
			TextAsset asset = Resources.Load(mCSV) as TextAsset;
			using (var stream = new StreamReader(new MemoryStream(asset.bytes))) {
				while (!stream.EndOfStream) {
					string line = stream.ReadLine();
					// Blank lines are skipped. A trailing comma adds no empty value, since the
					// value loop stops once pos reaches the end of the line.
					if (line == string.Empty) {
						continue;
					}
					string key = null;
					List<string> row = new List<string>();

					int pos = 0;
					while (pos < line.Length) {
						string val = ReadValue(line, ref pos);

						if (key == null) {
							key = val;
						} else {
							row.Add(val);
						}
					}

					if (mDataTable.ContainsKey(key)) {
						Debug.LogError("[DataParser]: Dic Key exists: " + key);
					} else {
						mDataTable.Add(key, row);
					}
				}

				ParseDataTable(ref mDataTable);

				return true;
			}
		} catch (System.Exception e) {
			Debug.LogError("[DataParser]: Unable to parse data: " + e.ToString());
			return false;
		}
	}

	bool WriteJson() {
		return false;
	}
}
