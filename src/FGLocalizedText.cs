/*
 * Swaps the attached Text for its first translation when FGMenu.language is 1 and one exists.
 */
using UnityEngine; 
using UnityEngine.UI; 

public class FGLocalizedText : MonoBehaviour
{ 
	public string[] translate; 
	void Start () 
	{
		if (FGMenu.language == 1 && translate.Length > 0)
		GetComponent<Text>().text = translate[0];
	} 
}
