using UnityEngine;
using UnityEngine.UI;

public class UIPopupCommonMessage : Popup
{
    public Text TextMessage; 
	
    /// <summary>
    /// Only replaces the shown text. TextMessage must be assigned in the inspector.
    /// </summary>
    public void SetMessage (string msg)
    {
        TextMessage.text = msg;
    }

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}
}
