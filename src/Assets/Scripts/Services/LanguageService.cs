using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

// A text the scripts put together: its words in the current language and the length variant that shows it.
public class languageData
{
	public string text = string.Empty;
	public int length;
}

// Reads one UITextLoaderMasterData table per language (children named by language). A text node is named by
// its key ("T12"); it shows its text itself, or, when it has no Text of its own, in the child named by the
// text's length ("1", "2", ...), the other children hidden.
public class LanguageService : MonoBehaviour
{
	private string language = string.Empty;
	private UITextLoaderMasterData table;

	public string GetLanguage()
	{
		return language;
	}

	public bool SetLanguage( string aLanguage, Transform aRoot )
	{
		// an empty or unknown language returns false and keeps the previous language and table.
		Transform tableNode = string.IsNullOrEmpty( aLanguage ) ? null : transform.Find( aLanguage );
		if( tableNode == null )
		{
			return false;
		}

		language = aLanguage;
		table = tableNode.GetComponent< UITextLoaderMasterData >();

		Dictionary< string, languageData > texts = new Dictionary< string, languageData >();
		foreach( TextObject textObject in table.textObjectArray )
		{
			texts[ textObject.translationIndex ] = new languageData() { text = textObject.text, length = textObject.length };
		}
		// dynamic rows are read after the plain rows, so a dynamic row wins when both share a key.
		foreach( DynamicTextObject textObject in table.dynamicTextObjectArray )
		{
			texts[ textObject.translationIndex ] = new languageData() { text = textObject.text, length = textObject.length };
		}

		// the true argument includes inactive nodes, so hidden screens get the new language too.
		foreach( Transform node in aRoot.GetComponentsInChildren< Transform >( true ) )
		{
			languageData data;
			if( texts.TryGetValue( node.name, out data ) )
			{
				UpdateChildTextAndActiveStatus( node, data.length, data.text );
			}
		}
		return true;
	}

	// the texts the scripts ask for by key: rows stored as dynamic (YES) and TD rows
	public languageData GetDynamicTranslateObject( string aKey )
	{
		foreach( TextObject textObject in table.textObjectArray )
		{
			if( textObject.storeAsDynamic && textObject.translationIndex == aKey )
			{
				return new languageData() { text = textObject.text, length = textObject.length };
			}
		}
		foreach( DynamicTextObject textObject in table.dynamicTextObjectArray )
		{
			if( textObject.translationIndex == aKey )
			{
				return new languageData() { text = textObject.text, length = textObject.length };
			}
		}

		Debug.LogWarning( "LanguageService: no dynamic text " + aKey + " in " + language );
		// a missing key shows the key itself with length 0, so only a child named "0" would be
		// shown.
		return new languageData() { text = aKey };
	}

	public void UpdateChildTextAndActiveStatus( Transform aNode, int aLength, string aText )
	{
		Text nodeText = aNode.GetComponent< Text >();
		if( nodeText != null )
		{
			nodeText.text = aText;
			return;
		}

		for( int i = 0; i < aNode.childCount; i++ )
		{
			Transform child = aNode.GetChild( i );
			// only the child named after the length is shown, and that child must have a Text;
			// every other child is hidden.
			bool shown = child.name == aLength.ToString();
			child.gameObject.SetActive( shown );
			if( shown )
			{
				child.GetComponent< Text >().text = aText;
			}
		}
	}

	public void SetDynamicTranslateObjectToNode( Transform aNode, string aKey, bool anActive )
	{
		languageData data = GetDynamicTranslateObject( aKey );
		UpdateChildTextAndActiveStatus( aNode, data.length, data.text );
		// the active flag is applied after the text, so the text is set even on a node that ends
		// up hidden.
		aNode.gameObject.SetActive( anActive );
	}
}
