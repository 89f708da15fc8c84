/*
 * Loads the hidden-object level file from Resources and decodes it with MiniJSON into a table of
 * levels keyed by name. It logs each name and walks each level's slots and optional images,
 * reading their position and depth fields.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class HiddenObjectLevelDefinition : MonoBehaviour
{
	/// <summary>
	/// Reads the level file through Resources, so it resolves in a built player too.
	/// </summary>
	public static void LoadDefinitions()
	{
		StringReader reader = new StringReader((Resources.Load("xml/hidden_object_levels") as TextAsset).text);

		Hashtable levels;
		// The asset must exist and must decode to a JSON object; otherwise the .text access or the
		// cast throws.
		levels  = (Hashtable) MiniJSON.jsonDecode(reader.ReadToEnd());

		reader.Close();
		
		foreach(DictionaryEntry entry in levels )
		{ 
			Debug.Log ("Level: " + entry.Key);
			
			Hashtable levelTable = (Hashtable)entry.Value;
			
			// Each level must have a slots array, while images is checked with Contains first.
			ArrayList slotsList = (ArrayList) levelTable["slots"];
			
			for(int i = 0; i < slotsList.Count; i ++)
			{
				Hashtable slot = (Hashtable) slotsList[i];
				
				// Numbers arrive as boxed doubles, so they are unboxed as double before
				// converting. Depth truncates, so 2.7 becomes 2.
				float slotX = (float)(double)slot["x"];
				float slotY = (float)(double)slot["y"];
				int slotDepth = (int)(double)slot["depth"];
				
				ArrayList allowedObjectsList = (ArrayList) slot["allowedObjects"];
				
				for(int j = 0; j < allowedObjectsList.Count; j ++)
				{
				
				}		
			}
			
			if(levelTable.Contains("images"))
			{
				ArrayList imagesList = (ArrayList) levelTable["images"];
				
				for(int i = 0; i < imagesList.Count; i ++)
				{
					Hashtable imageHashTable = (Hashtable) imagesList[i];
					
					string filename = (string) imageHashTable["filename"];
					float imageX = (float)(double) imageHashTable["x"];
					float imageY = (float)(double) imageHashTable["y"];
					int imageDepth = (int)(double) imageHashTable["depth"];
				}
			}
		}
	}
}
