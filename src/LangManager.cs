/*
 * Reads the strings text asset once, on the first GetInstance, into a dictionary from integer id
 * to text that GetString reads.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Strings by id from Resources/strings.txt, one "id=text" a line.
/// </summary>
public class LangManager {
	private static LangManager _instance;

	private Dictionary<int, string> _strings = new Dictionary<int, string>();

	private LangManager(){
		TextAsset asset = Resources.Load("strings") as TextAsset;
		foreach (string line in asset.text.Split('\n')){
			int split = line.IndexOf('=');
			// A line needs at least one character before its first '='. Everything after that '='
			// is kept whole, and a repeated id keeps its last line.
			if (split > 0){
				_strings[int.Parse(line.Substring(0, split))] = line.Substring(split + 1);
			}
		}
	}

	public static LangManager GetInstance(){
		if (_instance == null){
			_instance = new LangManager();
		}
		return _instance;
	}

	public string GetString(int id){
		// An id absent from the file throws KeyNotFoundException.
		return _strings[id];
	}
}
