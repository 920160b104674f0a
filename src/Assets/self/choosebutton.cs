/*
 * Makes one button in a group act like a radio button and reports the chosen answer. On press it
 * recolours siblings 2 to 6 of its parent, highlighting the one sharing its name and resetting the
 * rest, then sends two numbers parsed from names to the shared code component.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class choosebutton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {


    public code globals;


    public void OnPointerDown(PointerEventData eventData)
    { 

        // Only child indices 2 to 6 are treated as answers; the parent needs at least seven
        // children or GetChild throws.
        for (int a = 2; a < 7; a++)
        {
            if (gameObject.name == gameObject.transform.parent.GetChild(a).name)
            {

                gameObject.transform.parent.GetChild(a).GetComponent < Image >().color = new Color(218f/255f, 43f/255f, 131f/255f);
                gameObject.transform.parent.GetChild(a).GetChild(0).GetComponent<Text>().color = new Color(1f, 1f, 1f);
            }
            else
            {
                gameObject.transform.parent.GetChild(a).GetComponent<Image>().color = new Color(1f, 1f, 1f);
                gameObject.transform.parent.GetChild(a).GetChild(0).GetComponent<Text>().color = new Color(218f / 255f, 43f / 255f, 131f / 255f);
            }
        }
        
        print (gameObject.transform.parent.parent.name.Substring(4) + " pressed " + int.Parse (gameObject.name.Substring(1)));
        // The first number is the grandparent's name after four characters, the second this
        // object's name after one, e.g. a button named b3 gives 3; int.Parse throws on non-digits.
        globals.sendanswerinfo(int.Parse (gameObject.transform.parent.parent.name.Substring(4)),int.Parse(gameObject.name.Substring(1)));
    }

    public void OnPointerUp(PointerEventData eventData)
    {

    }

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
