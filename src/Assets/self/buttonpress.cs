/*
 * On release, a button of type nondirect toggles its tint, and every button then forwards its
 * text, type, link target and phone number to the shared code component, which Start finds on the
 * scene object named code.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class buttonpress : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

	public code globals;
	public string linktoid;
	public string buttontype;
	public string phonenum;
	public string buttontext;
	public Text label;


    public void OnPointerDown(PointerEventData eventData)
    {
 
    }

    public void OnPointerUp(PointerEventData eventData)
    {

        if (buttontype == "nondirect")
        {
            // Only exact white counts as unselected, so any other starting tint turns white on the
            // first release.
            if (this.gameObject.GetComponent<Image>().color == Color.white)
            {
                this.gameObject.GetComponent<Image>().color = Color.green;
            }
            else
            {
                this.gameObject.GetComponent<Image>().color = Color.white;
            }

        }
        // Runs for every button type, after any toggle, so the receiver sees the tint already
        // changed.
        globals.buttonpressed(buttontext, buttontype, linktoid, phonenum);
    }

 

	// Use this for initialization
	void Start () {
		globals = GameObject.Find ("code").GetComponent<code> ();
    }
	
	// Update is called once per frame
	void Update () {
		
	} 
} 
