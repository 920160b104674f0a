using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class canceldisclaimer : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

 
    public GameObject self;
    /// <summary>
    /// Must be set in the Inspector; Start never looks it up.
    /// </summary>
    public code globals;


    public void OnPointerDown(PointerEventData eventData)
    {
 
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Resets before the panel is hidden.
        globals.resetdevice();
        self.SetActive(false);
    }

 
 

	// Use this for initialization
	void Start () {
   
    }
	
	// Update is called once per frame
	void Update () {
		
	} 
} 
