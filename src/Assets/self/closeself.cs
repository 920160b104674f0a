/*
 * On pointer release, calls tidyclosequest on the shared code component and then hides the
 * assigned self object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class closeself : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

    public GameObject self;
    public code globals;



    public void OnPointerDown(PointerEventData eventData)
    { 
    }

    public void OnPointerUp(PointerEventData eventData)
    {


        // Called before hiding, so the tidy-up runs while self is still active.
        globals.tidyclosequest();
        self.SetActive(false);
    }


    // Use this for initialization
    void Start()
    {
        // Replaces any Inspector value for globals; self still has to be assigned in the
        // Inspector.
        globals = GameObject.Find("code").GetComponent<code>();
    }

    // Update is called once per frame
    void Update()
    {

    } 
} 
