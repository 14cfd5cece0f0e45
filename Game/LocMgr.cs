/*
 * Loads key/value text from Resources/Languages into one shared static Hashtable and looks strings
 * up by key. GetTextEx also replaces each '#' word with its own lookup. Until LoadLanguage
 * succeeds, lookups return keys unchanged.
 */
using UnityEngine;
using System.Collections;

/// ------------------------------------------------
/// 多言語対応システム(ローカライズシステム)
/// 
/// 
/// ------------------------------------------------

public class LocMgr : MonoBehaviour {
	
	private static LocMgr	instance = null;
	/// <summary>
	/// Creates a GameObject with a LocMgr component the first time it is read.
	/// </summary>
	private static LocMgr	Instance {
		get {
			if(instance == null) {
				GameObject gameObject = new GameObject("Default LocMgr");
				instance = (LocMgr)gameObject.AddComponent(typeof(LocMgr));
			}
			return instance;
		}
	}

	static Hashtable	textTable;

	private LocMgr() {
	}

	public static LocMgr GetInstance() {
		return Instance;
	}

	public static bool LoadLanguage( string filename )
	{
		LocMgr instance = LocMgr.GetInstance();

		string	path = "Languages" + "/" + filename;
		TextAsset textAsset = (TextAsset)Resources.Load( path, typeof(TextAsset) );
		if( textAsset == null ) {
			Debug.Log( path+" file not found." );
			return false;
		}

		if( textTable==null )
			textTable = new Hashtable();
		textTable.Clear();
		return LoadLanguageEx( textAsset, textTable );
	}

	public static bool LoadLanguageEx( TextAsset textAsset, Hashtable _textTable )
	{
		System.IO.StringReader sr = new System.IO.StringReader( textAsset.text );
		
		string key, data;
		int index = 0;
		while(true) {
			
			// Skips blank lines and lines starting with "--" to find the next key; the line after
			// it is taken as the value.
			for(;;) {
				key = sr.ReadLine();
				if( key == null )
					break;
				key = key.Trim(new char[]{' ', '\n'});
				if( key.Length != 0 && !key.StartsWith("--") )
					break;
			}
			if( key == null )
				break;
			
			data = sr.ReadLine();
			// A key on the last line with no value line after it ends parsing without being
			// stored.
			if( data == null )
				break;
			
			// Hashtable.Add throws when a key appears twice.
			_textTable.Add(key, data);
			index++;
		}
		
		sr.Close(); 
		
		return true;
	}

	public static string GetText( string key ) {
		if( key!=null ) {
			if( textTable!=null && textTable.ContainsKey(key) ) {
				string data = (string)textTable[key];
				// An empty translation falls back to the key itself.
				if( data.Length!=0 )
					key = data;
			}
		}
		return key;
	}

	public static string GetTextEx( string key ) {
		string data = GetText(key);
		// Example: "Hi #who ok", where "#who" maps to "Ann": sor is 3 and end is 4, giving "Hi Ann
		// ok".
		int sor = data.IndexOf( '#' );
		while( sor >= 0 ) {
			string sub = data.Substring( sor );
			int end = sub.IndexOf( ' ' );
			if( end < 0 )
				end = sub.Length;
			string rep = sub.Substring( 0, end );
			string text = GetText( rep );
			data = data.Substring( 0, sor ) + text + data.Substring( sor + end );
			
			// Searching after the inserted text keeps any '#' inside that text from being expanded
			// again.
			sor = data.IndexOf( '#', sor + text.Length );
		}
		return data;
	}
}
