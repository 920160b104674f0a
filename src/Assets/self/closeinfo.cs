/*
 * On pointer release, asks the shared code component to close the info view; Start finds that
 * component on the scene object named code, replacing any Inspector value.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class closeinfo : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

    public code globals;



    public void OnPointerDown(PointerEventData eventData)
    { 
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        globals.closeinfo();
    }

    public Text label;

    // Use this for initialization
    void Start()
    {
        globals = GameObject.Find("code").GetComponent<code>();
    }

    // Update is called once per frame
    void Update()
    {

    } 
} 
