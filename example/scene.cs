// The start: does the scene's and the player's part. It builds the scene's objects in code, runs the player loop
// and reads commands, one a line, that do what a user's touch or the phone does; after each it prints the screen.
// dotnet run --project example -- PORT [offline]: the app against the replacement server of stubs/cms on that port.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds a named tree of GameObjects in code, binds every same-named field of the app's code
/// component to it by reflection, and then drives that app one text command at a time. The
/// constructor makes one object per name from the code's fields and from layout, and parents them.
/// It then adds the components the app reads, sets the fields, attaches the handler scripts, hides
/// the overlays and runs frames until the Player is idle. Main, and the tests through run, send
/// each command to the matching input, touch, reachability, focus or key press. After every
/// command, run settles the frames again and returns screen(), a text dump of what is active. The
/// objects dictionary and app are the state that run, touch and screen share, together with the
/// static Player flags quit, busy and opened.
/// </summary>
public class scene
{
    // the objects' children in order; code's other objects stand under maincanvas
    static string[] layout =
    {
        "maincanvas: bgimage logo_en logo_cy english welsh idscreen patienthomescreen friendhomescreen checklisttoshrink startimage endimage starttext feedbackbutton disclaimer disclaimerfriend internetnotice newdevicenotice infobox questcanvas",
        "english: engselectedbutn", "welsh: cymselectedbutn",
        "idscreen: enterpatienttext wholeinputbox startbutton checkingidtext anotherid versiontext",
        "wholeinputbox: enterid myinput placeholder", "startbutton: starttxt", "anotherid: anotheridtext",
        "patienthomescreen: dochecklist patientgetcodebits patientdeletebuddybits",
        "patientgetcodebits: generatecode buddycode taphere friendsmsbits", "friendsmsbits: sendcode",
        "patientdeletebuddybits: lastgeneratedbuddycode friendpend removefriend",
        "friendhomescreen: fillout dochecklistonbehalf lastchecklistobject alertbarforcolor alertbar1a alertbar2a resetbutn",
        "lastchecklistobject: hoursagotext latestalerttext",
        "alertbar1a: alerttext1a alertbar1b", "alertbar1b: alerttext1b", "alertbar2a: alerttext2a alertbar2b", "alertbar2b: alerttext2b",
        "resetbutn: resettext",
        "checklisttoshrink: logob_en logob_cy behalftext questionobject checklistforparenting selectall infobutton backbutton butnforheight textbox",
        "behalftext: behalftxt", "questionobject: questiontext", "selectall: selectalltext", "feedbackbutton: feedback",
        "disclaimer: disclaimscroll acceptbutn cancelbutn", "disclaimscroll: scrollbox", "scrollbox: disclaimertext",
        "acceptbutn: accepttext", "cancelbutn: canceltext",
        "disclaimerfriend: disclaimscroll2 acceptbutn2 cancelbutn2", "disclaimscroll2: scrollboxbuddy", "scrollboxbuddy: disclaimerfriendtext",
        "internetnotice: internetnoticetext continuetext1", "newdevicenotice: friendnoticetext continuetext2", "infobox: infotext",
        "questcanvas: questscroll qengselectedbutn qcymselectedbutn", "questscroll: questboxforparenting",
        "questboxforparenting: commentbox title qsubmit qcancel questintrotext qobj", "commentbox: theirfeedback anyother",
    };

    /// <summary>
    /// The constructor deactivates these objects last, so the first screen shows only the id
    /// screen, the English logo and what the app itself turns on.
    /// </summary>
    static string hidden = "disclaimer disclaimerfriend internetnotice newdevicenotice infobox questcanvas qobj logo_cy logob_cy cymselectedbutn qcymselectedbutn selectall alertbar1a alertbar2a";
    /// <summary>
    /// screen() prints these names, in this order, in its bracketed first line when they are
    /// active, e.g. "[patienthomescreen disclaimer logo_en]".
    /// </summary>
    static string panels = "idscreen patienthomescreen friendhomescreen checklisttoshrink disclaimer disclaimerfriend internetnotice newdevicenotice infobox questcanvas logo_en logo_cy";

    // the texts the scene shows before the code sets them
    static Dictionary<string, string> texts = new Dictionary<string, string>
    {
        ["versiontext"] = "1.0", ["english"] = "English", ["welsh"] = "Cymraeg", ["enterpatienttext"] = "Enter your patient code:",
        ["enterid"] = "Enter ID...", ["starttxt"] = "Start", ["anotheridtext"] = "please enter a valid ID", ["checkingidtext"] = "Checking ID...",
        ["dochecklist"] = "do a checklist", ["generatecode"] = "Generate a code to add a friend:", ["buddycode"] = "tap here for code",
        ["taphere"] = "tap here for code", ["sendcode"] = "send code", ["friendpend"] = "resend code",
        ["fillout"] = "Fill out a checklist on behalf of your friend", ["dochecklistonbehalf"] = "do a checklist",
        ["hoursagotext"] = "Last checklist received:", ["resettext"] = "RESET", ["selectalltext"] = "select all that apply to you",
        ["behalftxt"] = "you are completing a checklist on behalf of a friend or relative.", ["infobutton"] = "more info", ["backbutton"] = "back",
        ["feedback"] = "send feedback", ["accepttext"] = "accept", ["canceltext"] = "cancel", ["continuetext1"] = "continue",
        ["continuetext2"] = "continue", ["title"] = "Feedback", ["qsubmit"] = "send", ["qcancel"] = "cancel", ["anyother"] = "any other comments?",
    };

    // what the scene's buttons call when tapped
    static Dictionary<string, Action<code>> clicks = new Dictionary<string, Action<code>>
    {
        ["startbutton"] = c => c.pressstart(), ["dochecklist"] = c => c.startpatientchecklist(), ["buddycode"] = c => c.getabuddycode(),
        ["taphere"] = c => c.getabuddycode(), ["sendcode"] = c => c.sendsms(), ["friendpend"] = c => c.removebuddy(),
        ["infobutton"] = c => c.moreinfo(), ["backbutton"] = c => c.pressback(), ["qsubmit"] = c => c.submitfeedback(),
        ["feedbackbutton"] = c => { c.questcanvas.SetActive(true); c.openquestions(); }, ["resetbutn"] = c => c.resetdevice(),
        ["continuetext1"] = c => c.internetnotice.SetActive(false), ["continuetext2"] = c => c.newdevicenotice.SetActive(false),
    };

    /// <summary>
    /// This is the code component whose fields the constructor fills; touch passes it to every
    /// clicks entry.
    /// </summary>
    public code app;
    /// <summary>
    /// Holds exactly one object per name, because TryAdd keeps the first object made when a name is
    /// both a field and a layout entry.
    /// </summary>
    Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();

    public static void Main(string[] args)
    {
        // With no argument the port is 5080; a first argument that is not a number makes int.Parse
        // throw before anything is built.
        pointat(args.Length > 0 ? int.Parse(args[0]) : 5080);
        // The reachability is set before the scene is constructed, so the app already sees no
        // network on its first frames.
        if (args.Contains("offline"))
        {
            Application.internetReachability = NetworkReachability.NotReachable;
        }
        var s = new scene();
        // The start screen is printed once before any command is read.
        Console.WriteLine(s.screen());
        string line;
        // The loop ends on the quit command, which sets Player.quit, or when input ends and
        // ReadLine returns null.
        while (!Player.quit && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine(s.run(line));
        }
    }

    // the CMS and the push service are the replacement server on this machine
    public static void pointat(int port)
    {
        Environment.SetEnvironmentVariable("UNITY_URL_MAP", "https://checklist-cms.example=http://127.0.0.1:" + port);
        Environment.SetEnvironmentVariable("ONESIGNAL_URL", "http://127.0.0.1:" + port);
    }

    // builds the scene and starts the app, as the phone starts it
    public scene()
    {
        // This comes first because the tests build several scenes in one process, one for each
        // device start.
        Player.clear();
        Type[] kinds = { typeof(GameObject), typeof(Text), typeof(Image), typeof(Transform), typeof(RectTransform) };
        // Only public fields of the listed Unity types are bound; choiceinstance is left out, and
        // checkingcodetext is set separately at the end of the wiring.
        FieldInfo[] fields = typeof(code).GetFields().Where(f => kinds.Contains(f.FieldType) && f.Name != "choiceinstance" && f.Name != "checkingcodetext").ToArray();
        // Parent and child names both come from layout once the colon is stripped, so every name
        // in a layout line gets an object.
        foreach (string name in fields.Select(f => f.Name).Concat(layout.SelectMany(l => l.Replace(":", string.Empty).Split(' '))))
        {
            objects.TryAdd(name, new GameObject(name));
        }
        foreach (string line in layout)
        {
            // For "english: engselectedbutn" this gives ["english", "engselectedbutn"]; the first
            // word is the parent and the rest are its children in order.
            string[] names = line.Replace(":", string.Empty).Split(' ');
            foreach (string name in names.Skip(1))
            {
                objects[name].transform.parent = objects[names[0]].transform;
            }
        }
        // The parentless objects are collected into a list first and only then moved, so objects
        // that came from the fields alone end up as maincanvas children.
        foreach (GameObject g in objects.Values.Where(g => g.transform.parent == null && g.name != "maincanvas").ToList())
        {
            g.transform.parent = objects["maincanvas"].transform;
        }
        // These get Images so that screen() can print their colours; they carry no Text.
        foreach (string name in "bgimage alertbar1a alertbar1b alertbar2a alertbar2b".Split(' '))
        {
            objects[name].AddComponent<Image>();
        }
        foreach (var t in texts)
        {
            // Each key in texts must be an object name, otherwise the indexer throws here.
            objects[t.Key].AddComponent<Text>().text = t.Value;
        }
        // run's "comment" command sets this InputField's text alongside the theirfeedback Text,
        // which sits under commentbox.
        objects["commentbox"].AddComponent<InputField>();
        question(objects["qobj"]);

        // The component is created only after the tree exists, so each field below can be assigned
        // its object.
        app = new GameObject("code").AddComponent<code>();
        foreach (FieldInfo f in fields)
        {
            GameObject g = objects[f.Name];
            // A GameObject field gets the object itself and a Text field gets the existing or a
            // new Text. An Image field gets whatever Image is already attached, or null, and any
            // other listed type gets the transform.
            f.SetValue(app, f.FieldType == typeof(GameObject) ? g : f.FieldType == typeof(Text) ? g.GetComponent<Text>() ?? g.AddComponent<Text>() : f.FieldType == typeof(Image) ? g.GetComponent<Image>() : g.transform);
        }
        // The layout names this object checkingidtext, so it is bound by hand to a field with a
        // different name.
        app.checkingcodetext = objects["checkingidtext"].GetComponent<Text>();
        foreach (string name in new[] { "thechoicebutton", "normalhoursbutton", "outofhoursbutton" })
        {
            // These names appear in no layout line, so they exist only as code fields;
            // thechoicebutton gets no caption and the two hours buttons do.
            prefab(objects[name], name != "thechoicebutton");
        }

        // None of these handler objects has a clicks entry, so a tap can reach them only through a
        // pointer handler on the attached script.
        objects["english"].AddComponent<clickenglish>().globals = app;
        objects["welsh"].AddComponent<clickwelsh>().globals = app;
        objects["dochecklistonbehalf"].AddComponent<checklistfriend>().globals = app;
        objects["infobox"].AddComponent<closeinfo>().globals = app;
        closeself close = objects["qcancel"].AddComponent<closeself>();
        close.self = app.questcanvas;
        close.globals = app;
        // The empty suffix wires acceptbutn and cancelbutn to the patient disclaimer, and "2"
        // wires acceptbutn2 and cancelbutn2 to the friend disclaimer.
        foreach (string n in new[] { string.Empty, "2" })
        {
            GameObject self = n == string.Empty ? app.disclaimer : app.disclaimerfriend;
            acceptdisclaimer accept = objects["acceptbutn" + n].AddComponent<acceptdisclaimer>();
            accept.self = self;
            accept.globals = app;
            canceldisclaimer cancel = objects["cancelbutn" + n].AddComponent<canceldisclaimer>();
            cancel.self = self;
            cancel.globals = app;
        }
        foreach (string name in hidden.Split(' '))
        {
            objects[name].SetActive(false);
        }

        // The app gains focus between two settles, so the start frames finish before the focus and
        // the focus work finishes before the constructor returns.
        settle();
        Player.focus(true);
        settle();
    }

    static GameObject child(GameObject parent, string name)
    {
        var g = new GameObject(name);
        g.transform.parent = parent.transform;
        return g;
    }

    // a checklist button: an Image, a buttonpress whose label is its first child, and for the hours buttons a caption
    static void prefab(GameObject g, bool caption)
    {
        // The "button" tag is how choose N finds buttons and how screen() takes them and their
        // children out of the plain list to number them.
        g.tag = "button";
        g.AddComponent<Image>();
        // buttonpress.label is the Text on the button's first child, named label; a caption, when
        // there is one, follows it as the second child.
        g.AddComponent<buttonpress>().label = child(g, "label").AddComponent<Text>();
        if (caption)
        {
            child(g, "caption").AddComponent<Text>();
        }
        Player.asset(g);
    }

    // the question template: its first child holds the question, the metric and the answers 1 to 5
    static void question(GameObject qobj)
    {
        // qholder is created first so it is child 0, which the loop below reads with GetChild(0);
        // the answers a1 to a5 therefore sit under qholder next to question and metric.
        GameObject holder = child(qobj, "qholder");
        child(holder, "question").AddComponent<Text>();
        child(holder, "metric").AddComponent<Text>();
        for (int a = 1; a <= 5; a++)
        {
            GameObject answer = child(qobj.transform.GetChild(0).gameObject, "a" + a);
            // screen() prints a pinkbutn object only when its colour is no longer white, and it
            // never prints its number text.
            answer.tag = "pinkbutn";
            answer.AddComponent<Image>();
            answer.AddComponent<choosebutton>();
            child(answer, "number").AddComponent<Text>().text = a.ToString();
        }
    }

    /// <summary>
    /// Always runs at least two frames, then keeps going while Player.busy is set, and stops at 100
    /// frames in any case.
    /// </summary>
    void settle()
    {
        int frames = 0;
        do
        {
            Player.frame();
        }
        while ((++frames < 2 || Player.busy) && frames < 100);
    }

    public string run(string line)
    {
        // The line is split into at most two parts, so the argument keeps its spaces: "comment
        // easy to use" gives rest "easy to use".
        string[] words = line.Trim().Split(' ', 2);
        string rest = words.Length > 1 ? words[1] : string.Empty;
        // A failing command is only logged; the frames still settle and a screen is still
        // returned.
        try
        {
            switch (words[0])
            {
                case "type":
                    app.myinput.text = rest;
                    break;
                case "tap":
                    // The search runs over the same objects screen() lists, then climbs parents to
                    // the first object with a clicks entry or a pointer-up handler: tap resettext
                    // reaches resetbutn, and tap infotext reaches infobox.
                    GameObject g = Player.scene().FirstOrDefault(o => o.name == rest);
                    while (g != null && !clicks.ContainsKey(g.name) && g.GetComponent<IPointerUpHandler>() == null)
                    {
                        g = g.transform.parent?.gameObject;
                    }
                    if (g == null)
                    {
                        return "nothing to tap named " + rest;
                    }
                    touch(g);
                    break;
                case "choose":
                    // N counts from 1 in the order FindGameObjectsWithTag returns, which is the
                    // numbering screen() prints.
                    touch(GameObject.FindGameObjectsWithTag("button")[int.Parse(rest) - 1]);
                    break;
                case "answer":
                    string[] qa = rest.Split(' ');
                    // "answer 2 4" touches a4 whose grandparent is named qbox1; the question
                    // number is one more than the qbox suffix.
                    touch(Player.scene().First(o => o.name == "a" + qa[1] && o.transform.parent.parent.name == "qbox" + (int.Parse(qa[0]) - 1)));
                    break;
                case "comment":
                    app.theirfeedback.text = rest;
                    app.theirfeedback.transform.parent.GetComponent<InputField>().text = rest;
                    break;
                case "wait":
                    // The frame count is seconds divided by Time.deltaTime, so "wait 0" runs no
                    // frames here and only the settle after the switch.
                    for (int i = 0; i < float.Parse(rest) / Time.deltaTime; i++)
                    {
                        Player.frame();
                    }
                    break;
                case "offline":
                case "online":
                    Application.internetReachability = words[0] == "offline" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
                    break;
                case "leave":
                case "focus":
                    Player.focus(words[0] == "focus");
                    break;
                case "back":
                    Player.press(KeyCode.Escape);
                    break;
                case "quit":
                    Player.quit = true;
                    break;
                default:
                    // An unknown word or an empty line returns this help text without settling or
                    // printing a screen.
                    return "commands: type TEXT, tap NAME, choose N, answer Q A, comment TEXT, wait SECONDS, offline, online, leave, focus, back, quit";
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }
        // Settling after the command lets any work it starts finish, so the returned screen shows
        // its result.
        settle();
        return screen();
    }

    // a touch: pointer down and up on the object's handler script, else the call its button makes
    void touch(GameObject g)
    {
        var data = new PointerEventData();
        // Without a pointer-up handler the button's clicks entry is called by name; if choose or
        // answer touches an object with neither, the lookup throws and run logs it.
        if (g.GetComponent<IPointerUpHandler>() == null)
        {
            clicks[g.name](app);
            return;
        }
        // Down is sent before up with the same event data, as in a real touch.
        g.GetComponent<IPointerDownHandler>().OnPointerDown(data);
        g.GetComponent<IPointerUpHandler>().OnPointerUp(data);
    }

    // the active panels, each visible text and colour, the checklist's buttons and what the phone opened
    public string screen()
    {
        List<GameObject> shown = Player.scene().ToList();
        var s = new StringBuilder("[" + string.Join(" ", panels.Split(' ').Where(p => shown.Contains(objects[p]))) + "]\n");
        // Buttons and their direct children are skipped here because they are listed, numbered,
        // after this loop.
        foreach (GameObject g in shown.Where(g => g.tag != "button" && g.transform.parent?.gameObject.tag != "button"))
        {
            Text t = g.GetComponent<Text>();
            Image i = g.GetComponent<Image>();
            if (g.tag == "pinkbutn")
            {
                // A chosen answer prints as its grandparent and number, e.g. "qbox1: answer 4";
                // Substring(1) drops the leading "a".
                s.Append(i.color != Color.white ? g.transform.parent.parent.name + ": answer " + g.name.Substring(1) + "\n" : string.Empty);
            }
            else if (t != null && !string.IsNullOrEmpty(t.text) && g.transform.parent?.gameObject.tag != "pinkbutn")
            {
                // Line breaks show as " / ", so a text of "a", two line breaks and "b" prints as
                // "a /  / b".
                s.Append(g.name + ": " + t.text.Replace("\n", " / ") + "\n");
            }
            else if (i != null)
            {
                // An object with an Image and no visible text prints its colour instead.
                s.Append(g.name + ": " + hex(i.color) + "\n");
            }
        }
        int n = 1;
        foreach (GameObject b in GameObject.FindGameObjectsWithTag("button"))
        {
            // The labels are the shown children's texts, label first and then caption, e.g. "111 /
            // Out of hours".
            var labels = shown.Where(c => c.transform.parent == b.transform).Select(c => c.GetComponent<Text>().text);
            s.Append("  " + n++ + ". " + string.Join(" / ", labels) + " " + hex(b.GetComponent<Image>().color) + "\n");
        }
        foreach (string url in Player.opened)
        {
            s.Append("phone opens " + url + "\n");
        }
        // The list is cleared so each opened URL is printed only once.
        Player.opened.Clear();
        return s.ToString();
    }

    static string hex(Color c)
    {
        // Each channel becomes two hex digits from 0 to 255, and alpha is added only when below 1:
        // white gives #FFFFFF and transparent black gives #00000000.
        return "#" + string.Concat((c.a < 1 ? new[] { c.r, c.g, c.b, c.a } : new[] { c.r, c.g, c.b }).Select(v => ((int)Math.Round(v * 255)).ToString("X2")));
    }
}
