using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class clickwelsh : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

	/// <summary>
	/// Must be set in the Inspector; Start never looks it up.
	/// </summary>
	public code globals;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
    public void OnPointerDown(PointerEventData eventData)
    {
  
    }

    /// <summary>
    /// Acts on release.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
       globals.presswelsh();
    }








}
