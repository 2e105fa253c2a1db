/*
 * At start, sets the attached GUIText to a fixed Danish prompt inviting a comment on the current
 * tour stop.
 */
using UnityEngine;

public class TextForGUI : MonoBehaviour
{
	private string txt = "Du kan nu vælge at skrive en kommentar til\ndette punkt i den Guidede Tour i fritekst-\nfeltet længere nede på siden eller du kan\ngå direkte tilbage til udstillingen og\nfortsætte ophængningen.";

	// Use this for initialization
	void Start ()
	{
		guiText.text = txt;
	}
}
