/*
 * Builds text tables from a tab-separated import file. Awake also runs in edit mode. It reads
 * importFilePath and turns each matching line into an entry, sending entries whose index contains
 * "TD" to the dynamic list. It then resolves texts that point at another index, sorts the static
 * list and writes both lists back to the serialized arrays. TextObject also serves as the comparer
 * for that sort.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Globalization;
using System.Text.RegularExpressions;

[Serializable]
public class TextObject : IComparer< TextObject >
{
	public string translationIndex;
	public bool storeAsDynamic;
	[ TextArea( 3, 10 ) ]
	public string text;
	public int length;
	public Vector3 position;

	/// <summary>
	/// Nulls sort first, then a shorter translationIndex comes before a longer one, then string
	/// CompareTo decides. So T9 sorts before T10, and T10 before T11.
	/// </summary>
	public int Compare( TextObject x, TextObject y )
	{
		if( x == null )
		{
			if( y == null )
			{
				return 0;
			}
			else
			{
				return -1;
			}
		}
		else
		{
			if( y == null )
			{
				return 1;
			}
			else
			{
				int retval = x.translationIndex.Length.CompareTo( y.translationIndex.Length );
				
				if( retval != 0 )
				{
					return retval;
				}
				else
				{
					return x.translationIndex.CompareTo( y.translationIndex );
				}
			}
		}
	}
}

[Serializable]
public class DynamicTextObject
{
	public string translationIndex;
	[ TextArea( 3, 10 ) ]
	public string text;
	public int length;
	public Vector3 position;
}

[ ExecuteInEditMode ]
public class UITextLoaderMasterData : MonoBehaviour
{
	public string importFilePath;

	public TextObject[] textObjectArray;
	public DynamicTextObject[] dynamicTextObjectArray;

	void Awake()
	{
		// Groups 1 to 7 are read below as index, YES/NO flag, text, one-digit length, and x, y, z.
		// Text that does not match the pattern is skipped.
		Regex newLine = new Regex( "[\\\\\"]?([TD]{1,2}[0-9]+)[?<=\\\\\"]\\t[\\\\\"]?(YES|NO)[?<=\\\\\"]\\t[\\\\\"]?([^\\t]*)[?<=\\\\\"]\\t([0-9]{1})\\t([^\\\\\"]*)\\t([^\\\\\"]*)\\t([^\\\\\"]*)\\n",
		                           RegexOptions.Singleline );
		List< TextObject > tempTextObjectArray = new List< TextObject >();
		List< DynamicTextObject > dynamicTempTextObjectArray = new List< DynamicTextObject >();

		// With no path, both lists stay empty, so both serialized arrays are replaced by empty
		// ones below.
		if( !string.IsNullOrEmpty( importFilePath ) )
		{
			// A missing file throws here, before any assignment, so both arrays keep their
			// previous contents.
			string data = File.ReadAllText( importFilePath );
			MatchCollection newLineFound = newLine.Matches( data );

			foreach( Match match in newLineFound )
			{
				// Add to temp text object
				TextObject temp = new TextObject();
				temp.translationIndex = match.Groups[ 1 ].Value;
				// storeAsDynamic is stored, but the split below goes by the index containing "TD",
				// not by this flag.
				temp.storeAsDynamic = ( match.Groups[ 2 ].Value == "YES" ) ? true : false;
				temp.text = match.Groups[ 3 ].Value;
				temp.length = int.Parse( match.Groups[ 4 ].Value );
				// Commas become dots and invariant culture is used, so "1,5" and "1.5" both read
				// as 1.5 whatever the system locale.
				temp.position = new Vector3(
					float.Parse( match.Groups[ 5 ].Value.Replace( ',', '.' ), NumberStyles.Any, CultureInfo.InvariantCulture ),
					float.Parse( match.Groups[ 6 ].Value.Replace( ',', '.' ), NumberStyles.Any, CultureInfo.InvariantCulture ),
					float.Parse( match.Groups[ 7 ].Value.Replace( ',', '.' ), NumberStyles.Any, CultureInfo.InvariantCulture ) );

				if( temp.translationIndex.Contains( "TD" ) )
				{
					DynamicTextObject dynamicTemp = new DynamicTextObject();
					dynamicTemp.translationIndex = temp.translationIndex;
					dynamicTemp.text = temp.text;
					dynamicTemp.length = temp.length;
					dynamicTemp.position = temp.position;
					dynamicTempTextObjectArray.Add( dynamicTemp );
				}
				else
				{
					tempTextObjectArray.Add( temp );
				}
			}

			// Start linking
			int tempInt;

			// A text of at least two characters, starting with "T" followed by a digit, is treated
			// as a reference to a static entry's index. It is replaced by that entry's text, so
			// text "T12" becomes the text of entry T12. There is a single pass in list order, the
			// last match wins, and a text with no match stays as it is.
			for( int i = 0; i < tempTextObjectArray.Count; i++ )
			{
				if( tempTextObjectArray[ i ].text.Length > 1 && tempTextObjectArray[ i ].text[ 0 ].ToString() == "T" )
				{
					if( int.TryParse( tempTextObjectArray[ i ].text[ 1 ].ToString(), out tempInt ) )
					{
						for( int j = 0; j < tempTextObjectArray.Count; j++ )
						{
							if( tempTextObjectArray[ j ].translationIndex == tempTextObjectArray[ i ].text )
							{
								tempTextObjectArray[ i ].text = tempTextObjectArray[ j ].text;
							}
						}
					}
				}
			}

			// Dynamic texts resolve against the static list only.
			for( int i = 0; i < dynamicTempTextObjectArray.Count; i++ )
			{
				if( dynamicTempTextObjectArray[ i ].text.Length > 1 && dynamicTempTextObjectArray[ i ].text[ 0 ].ToString() == "T" )
				{
					if( int.TryParse( dynamicTempTextObjectArray[ i ].text[ 1 ].ToString(), out tempInt ) )
					{
						for( int j = 0; j < tempTextObjectArray.Count; j++ )
						{
							if( tempTextObjectArray[ j ].translationIndex == dynamicTempTextObjectArray[ i ].text )
							{
								dynamicTempTextObjectArray[ i ].text = tempTextObjectArray[ j ].text;
							}
						}
					}
				}
			}
		}

		// A throwaway TextObject acts as the comparer. The dynamic list keeps file order.
		tempTextObjectArray.Sort( new TextObject() );
		
		textObjectArray = new TextObject[ tempTextObjectArray.Count ];

		for( int i = 0; i < textObjectArray.Length; i++ )
		{
			textObjectArray[ i ] = tempTextObjectArray[ i ];
		}

		dynamicTextObjectArray = new DynamicTextObject[ dynamicTempTextObjectArray.Count ];
		
		for( int i = 0; i < dynamicTextObjectArray.Length; i++ )
		{
			dynamicTextObjectArray[ i ] = dynamicTempTextObjectArray[ i ];
		}
	}
}
