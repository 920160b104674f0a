/*
 * Runs a bilingual English/Welsh checklist app used by a patient and by a linked friend, keeping
 * its state in PlayerPrefs and talking to a server through coroutines. At startup a stored access
 * code decides between the ID screen and a home screen. When a code is entered, a chain of lookups
 * classifies it as a patient or friend code before the matching disclaimer and home screen are
 * shown. A checklist is a JSON list of cards that is fetched, cached and then walked: showcard
 * renders a card, populatebuttons spawns its buttons, and buttonpressed follows each press while
 * building a path string. Reaching an alert card uploads that path as CSV and sends an alert.
 * Offline uploads go to backlog keys retried in OnApplicationFocus, Update polls the server about
 * every ten seconds, and reminders are OneSignal notifications whose ids are stored so the
 * previous one can be deleted first.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using OneSignalPush.MiniJSON;

public class code : MonoBehaviour
{



    public Text versiontext;
    /// <summary>
    /// Parsed from versiontext in Start and sent as the appVersion query value when
    /// setofflinechecklist downloads a checklist.
    /// </summary>
    float versionfloat;
    public Text resettext;


    public GameObject lastchecklistobject;

    /// <summary>
    /// Starts far in the past so whenisnextchecklistdue does not treat today as finished until
    /// getlatestalert replaces it with the server's latest timestamp.
    /// </summary>
    private DateTime latestchecklistfinished = new DateTime(1978, 01, 01, 10, 00, 00);
    /// <summary>
    /// Mirrored in PlayerPrefs under "todayisdone" as a culture-formatted string. showcard sets it
    /// to now on an alert card, and the reminder code reads it back with Convert.ToDateTime to push
    /// the next reminder to tomorrow.
    /// </summary>
    private DateTime todayisdone;



    public GameObject questcanvas;
      public Text theirfeedback;
     public string feedbackstring;

	public GameObject feedbackbutton;
    public Text anyother;

    public Text qcancel;
    public Text qsubmit;
    public Text feedback;


    public GameObject qengselectedbutn;
    public GameObject qcymselectedbutn;

    public GameObject normalhoursbutton;
    public GameObject outofhoursbutton;
    /// <summary>
    /// Out-of-hours and care-team numbers are read from the first card in Startjson.
    /// createbuttonhours uses them as both the label and the number that is dialled.
    /// </summary>
    string outofhoursnum;
    string normalhoursnum;
    public GameObject logo_en;
    public GameObject logo_cy;
    public GameObject logob_en;
    public GameObject logob_cy;

    public Text questintrotext;

//********  QUESTIONNAIRE STUFFS  **********

    public GameObject qobj;
    public Transform questboxforparenting;
    /// <summary>
    /// Holds one slot per questionnaire question: questphp appends a zero for each question,
    /// sendanswerinfo overwrites a slot, tidyclosequest zeroes the slots and submitfeedback joins
    /// them into the upload.
    /// </summary>
    public List<int> myanswers = new List<int>();
    public Vector2 scrollinitsize;


//***  BUDDY STUFFS ***

public Vector2 scrollinitsizebuddy;

public RectTransform cancelbutn;
public RectTransform cancelbutn2;
public RectTransform acceptbutn;
public RectTransform acceptbutn2;

/// <summary>
/// Captured in Start from the accept buttons' starting positions; movedisclaimerbutns offsets both
/// button pairs downward from these fixed tops each time the disclaimer text changes.
/// </summary>
public Vector3 butntoppos;
public Vector3 butntopposfriend;


/// <summary>
/// Captured from disclaimscroll after the disclaimer loads. It restores both disclaimer scrolls in
/// resetdevice and the questionnaire scroll in tidyclosequest.
/// </summary>
public Vector3 scrollpos;
public Vector3 scrollposquest;



public Text lastgeneratedbuddycode;
public Text selectalltext;
public Text anotheridtext;
public Text checkingcodetext;
public Text continuetext1;
public Text continuetext2;
public Text accepttext;
public Text canceltext;
public Text internetnoticetext;
public Text friendnoticetext;
public Text disclaimertext;
public Text disclaimerfriendtext;

/// <summary>
/// Set while the friend's latest alert says the patient removed the link, so switchlang knows to
/// re-translate the disconnection message and reset label.
/// </summary>
public bool bluemode;

public GameObject disclaimer;
public GameObject disclaimerfriend;

public RectTransform scrollboxbuddy;
public RectTransform scrollbox;

/// <summary>
/// Filled from the disclaimer download and shown by registerbuddyonesignal when the server reports
/// that this friend replaced an earlier device.
/// </summary>
private string friendnoticestringeng;
private string friendnoticestringcym;

//bilingual
private string bilingualalert = "Your friend or relative has had an alert regarding their health. Mae eich ffrind neu'ch perthynas wedi derbyn rhybudd iechyd.";
private string disconnectwels = "Mae eich ffrind neu'ch perthynas wedi eich datgysylltu oddi wrth eu Ap. Ni fyddwch yn derbyn hysbysiadau ond gallwch barhau i wneud rhestrau gwirio. Os ydych yn derbyn côd newydd, tapiwch y botwm AIL GYCHWYN.";
private string disconnectedfriend = "Your friend or relative has disconnected you from their app. You will no longer receive notifications but can still do checklists. If you receive a new code tap RESET first.";
private string nointernetstringcym = "Dim Rhwydwaith.\n\nMae'r ap hwn angen cysylltiad rhwydwaith.\n\nCysylltwch i ddechrau.";
private string nointernetstringeng = "No Network Detected.\n\nThis application requires a network connection.\n\nPlease connect to a network to begin.";
private string disclaimerstringcym = string.Empty;
private string disclaimerstringeng = string.Empty;


//alerts
private string alertAbadstringeng = "Could you ask your friend or relative about their last checklist? Check that everything is ok.";
private string alertAgoodstringeng = "No Alerts.";
private string alertAbadstringcym = "A allech chi ofyn i'ch ffrind neu berthynas am eu rhestr wirio diwethaf? Gwiriwch fod popeth yn iawn.";
private string alertAgoodstringcym = "Dim Rhybuddion.";
private string alertBbadstringeng = "Could you ask your friend or relative about their checklist for today? They may be busy or unwell.";
/// <summary>
/// The good "B" strings end with a trailing space because whenisnextchecklistdue appends " today."
/// or " tomorrow." to them.
/// </summary>
private string alertBgoodstringeng = "Your friend or relative is due to complete another checklist ";
private string alertBbadstringcym = "A allech chi ofyn i'ch ffrind neu berthynas am restr wirio heddiw? Efallai eu bod yn brysur neu'n sâl";
private string alertBgoodstringcym = "Dylai eich ffrind neu'ch perthynas gwblhau'r rhestr wirio nesaf ";
private Color majorcolor = new Color(0.7647059f, 0.18431373f, 0.18431373f);
private Color redcolor = new Color(0.8039216f, 0.22352941f, 0.043137256f, 1f);
private Color ambercolor = new Color(0.84313726f, 0.5529412f, 0.13725491f);
private Color greencolor = new Color(0.36862746f, 0.627451f, 0.29803923f);
private Color bluecolor = new Color(0.28627452f, 0.3254902f, 0.827451f);

    public GameObject alertbar1a;
    public GameObject alertbar1b;
    public GameObject alertbar2a;
    public GameObject alertbar2b;
    public Text alerttext1a;
    public Text alerttext1b;
    public Text alerttext2a;
    public Text alerttext2b;

/// <summary>
/// Vertical positions for the patient and friend disclaimer buttons, computed by
/// movedisclaimerbutns from the preferred heights of the texts.
/// </summary>
private float butnshifter;
private float butnshifterbuddy;

    /// <summary>
    /// Set when the reminder hour parses to zero or the checklist download fails. allinonereminder
    /// and setlocalreminder then schedule nothing.
    /// </summary>
    private bool alarmbroken;
    /// <summary>
    /// Reminder time from the checklist's first reminder entry. An hour of 0 doubles as "no usable
    /// reminder", so a midnight reminder is treated the same way.
    /// </summary>
    private int alarmhour;
    private int alarmmin;
    private bool todaydone;
    string checklistid;


//FRIEND SEND CODE
    public GameObject checkingidtext;

public Text friendpend;
public GameObject engselectedbutn;
public GameObject cymselectedbutn;
public Text debugtext;
public Text debugtextandroid;

public GameObject internetnotice;

public string patientpath;

//buddy notifications
public GameObject newdevicenotice;

//idscreen
    public Text enterpatienttext;
    public Text starttxt;
    public Text enterid;
    //home screen 
    public Text dochecklist;
    public Text generatecode;
    public Text taphere;
    public Text sendcode;
    public Text removefriend;
    public Text fillout;
    public Text dochecklistonbehalf;
    public Text behalftxt;

    public GameObject alertbarforcolor;
	public GameObject resetbutn;
     public GameObject behalftext;


public Transform checklistforparenting;
    string buddycodetosend;
    public Text hoursagotext;
    public Text latestalerttext;

    public GameObject checklisttoshrink;
    public GameObject patientdeletebuddybits;
    public GameObject patientgetcodebits;
    public GameObject friendsmsbits;

    public Text buddycode;

    public Text placeholder;
    int multibuttoncount;
    /// <summary>
    /// Set by pressback just before showcard so that a backward move does not divert to queued
    /// multi-select links; showcard clears it again.
    /// </summary>
    bool backing;

    public GameObject startimage;
    public GameObject endimage;
    public GameObject starttext;
	/// <summary>
	/// Screen width divided by height. It is compared against 0.47 in Start to lift header objects
	/// and against 0.6 to squash buttons and tighten spacing on wider screens.
	/// </summary>
	float screenwidthoverheight;
	public GameObject[] moveup;
    public RectTransform questionobject;
    public GameObject anotherid;
    public GameObject wholeinputbox;
    public Text myinput;
    string myinputtext;

    //buttons
    public bool switched;
    public GameObject selectall;

    public Image bgimage;
    public Text questiontext;

    public int currentquestion;

    public GameObject maincanvas;


    /// <summary>
    /// Back-navigation stack: buttonpressed pushes the card being left, pressback pops it. showcard
    /// reads the top entry's card id as the id sent with an alert.
    /// </summary>
    public List<localcards> backbuttoncard = new List<localcards>();

    string alertid;


    IEnumerator coroutine;
    /// <summary>
    /// Queue of link ids collected from a multi-select card. showcard drains it from the front each
    /// time a card with level "top" is reached.
    /// </summary>
    public List<string> linktos;

    public Text infotext;
    public GameObject infobox;
    public GameObject backbutton;

    public GameObject textbox;


    public GameObject infobutton;
    public GameObject startbutton;
    public RectTransform butnforheight;



    public GameObject thechoicebutton;
    public GameObject choiceinstance;

    /// <summary>
    /// Horizontal scale relative to a 750-pixel-wide layout; for example, a screen 1125 pixels wide
    /// gives 1.5, which multiplies button scale and spacing.
    /// </summary>
    public float phonescreenratio;
    float ypos;

    /// <summary>
    /// Number of multi-select buttons currently selected (green). The "nondirect" press recounts it
    /// and the "switcher" press reads it to decide which path to follow.
    /// </summary>
    int selectedcount;

    /// <summary>
    /// The parsed checklist in use. Startjson reparses the PlayerPrefs cache only when this has no
    /// cards, so an already-downloaded checklist takes precedence.
    /// </summary>
    public jsoncontents contents;
    public jsonbuddycode buddyrequest;
    public jsonpatientorbuddy patientorbuddy;
    public jsonbuddydelete buddydelete;
    public jsoncontents testcontents;
    public jsonlatestalert latestalert;
    public jsonbuddyactivate patientonesignal;
    public jsonsendpatientonesignal sendpatientonesignal;
    public jsonsendbuddyonesignal sendbuddyonesignal;
    public jsonbuddyexists buddyexists;
    public jsonbuddyactive buddyactive;
    public jsonnotifcontents notifcontents;
    public jsondisclaimer disclaimercontents;
    public jsonquest questcontents;


    public GameObject idscreen;

    public GameObject patienthomescreen;
    public GameObject friendhomescreen;


    #region OneSignal


        /// <summary>
        /// Written with the serialized response by the notification post callbacks.
        /// </summary>
        private static string oneSignalDebugMessage;

    #endregion



    float timepassed;

    int countdots;

    private string localdisclaimtext_cy;
    private string localdisclaimtext_en;
    private string localbuddydisclaimtext_cy;
    private string localbuddydisclaimtext_en;

    public RectTransform disclaimscroll;
    public RectTransform disclaimscroll2;

    public RectTransform questscroll;

    public GameObject[] buttons;

    /// <summary>
    /// Text of the reminder sent to the friend's device an hour after the patient's usual time; it
    /// holds both languages because one "en" content field carries it.
    /// </summary>
    private string remindertext = "Your friend is an hour later than usual completing today's checklist. Mae eich ffrind awr yn hwyrach na'r arfer yn cwblhau rhestr wirio.";
    /// <summary>
    /// Text of the reminder posted to this device. removeallscheduledreminders finds old reminders
    /// by exact match on this text, so reminders posted with different wording are not matched.
    /// </summary>
    private string localremindertext = "It's time to do today's checklist. Mae'n amser cwblhau rhestr wirio.";


    
    /// <summary>
    /// Holds "english" or "welsh". Many branches test one value and use the other language in the
    /// else branch.
    /// </summary>
    public string lang = "english";

    /// <summary>
    /// The card currently on screen. buttonpressed pushes it onto backbuttoncard before moving on,
    /// and each navigation step reassigns it before calling showcard.
    /// </summary>
    public localcards oldcard = new localcards();


    string theirtext = string.Empty;






    #region OneSignal Callback Handler

        /// <summary>
        /// Shared post callbacks that record the outcome text. newonesignalcall passes its own
        /// lambdas with the same bodies instead of these fields.
        /// </summary>
        static OneSignal.OnPostNotificationSuccess OnPostSuccess = (Dictionary<string, object> responseSuccess) => {
            oneSignalDebugMessage = "Notification posted successful! .\n" + Json.Serialize(responseSuccess);
        };

        static OneSignal.OnPostNotificationFailure OnPostFailure = (Dictionary<string, object> responseFailure) => {
            oneSignalDebugMessage = "Notification failed to post:\n" + Json.Serialize(responseFailure);
        };

        static OneSignal.OnPostNotificationSuccess OnPost2Success = (Dictionary<string, object> responseSuccess) => {

        };

        static OneSignal.OnPostNotificationFailure OnPost2Failure = (Dictionary<string, object> responseFailure) => {
        };


    #endregion
    /// <summary>
    /// Stores one answer by question index. The index must be below myanswers.Count, which only
    /// grows after questphp has loaded questions, otherwise the list indexer throws.
    /// </summary>
    public void sendanswerinfo(int questionnum, int answernum)
    {
      myanswers[questionnum] = answernum;
  print("****************");
      foreach (int f in myanswers)
        {
          print("answeris " + f);
        }
    }


    /// <summary>
    /// Returns the questionnaire to a blank state: each "pinkbutn" button gets its unselected
    /// colours back, answers drop to zero and the comment box and scroll position reset.
    /// </summary>
    public void tidyclosequest()
    {
        foreach (GameObject qb in GameObject.FindGameObjectsWithTag("pinkbutn"))
        {
            qb.transform.GetComponent<Image>().color = new Color(1, 1, 1);
            qb.transform.GetChild(0).GetComponent<Text>().color = new Color((218f / 255f), (43f / 255f), (131f / 255f));
        }
        // Zeroes the answers instead of clearing the list, so the list keeps one slot per question
        // for later sendanswerinfo calls.
        for (int a = 0; a < myanswers.Count; a++)
        {
            myanswers[a] = 0;
        }

        theirfeedback.text = string.Empty;
        // Both the displayed Text and its parent InputField are cleared, because the InputField
        // would otherwise restore its stored text.
        theirfeedback.transform.parent.GetComponent<InputField>().text = string.Empty;
        questscroll.transform.localPosition = scrollpos;
        
    }

    void Update()
    {
        // GetKey is true on every frame the key is held, so the Escape or Android back key quits
        // the app from any screen.
        if (Input.GetKey(KeyCode.Escape))
        {
            Application.Quit();
        }


        // Animates the "checking" label by frame count: dots are added at frames 10, 20, 30 and
        // 40, and the counter resets at 40. The speed therefore depends on frame rate.
        if (checkingidtext.activeSelf)
        {
            countdots++;
            if (countdots == 10)
            {
                if (lang == "welsh")
                {
                    checkingidtext.GetComponent<Text>().text = "Gwirio'r côd";
                }
                else
                {
                    checkingidtext.GetComponent<Text>().text = "Checking ID";
                }
            }
            else if (countdots == 20)
            {
                if (lang == "welsh")
                {
                    checkingidtext.GetComponent<Text>().text = "Gwirio'r côd.";
                }
                else
                {
                    checkingidtext.GetComponent<Text>().text = "Checking ID.";
                }
            }
            else if (countdots == 30)
            {
                if (lang == "welsh")
                {
                    checkingidtext.GetComponent<Text>().text = "Gwirio'r côd..";
                }
                else
                {
                    checkingidtext.GetComponent<Text>().text = "Checking ID..";
                }
            }
            else if (countdots == 40)
            {
                if (lang == "welsh")
                {
                    checkingidtext.GetComponent<Text>().text = "Gwirio'r côd...";
                }
                else
                {
                    checkingidtext.GetComponent<Text>().text = "Checking ID...";
                }
                countdots = 0;
            }

        }

        // Polls once more than ten seconds of frame time have built up. Each poll rechecks the
        // friend link, asks whether the friend accepted until "buddyactive" is "true", and
        // refreshes the alert only on the friend home screen outside a checklist.
        if (timepassed > 10)
        {
            StartCoroutine(justcheckifbuddyexists());
            if (PlayerPrefs.GetString("buddyactive") != "true")
            {
                StartCoroutine(hasbuddyacceptedyet());
            }
            else
            {
            }
            if (friendhomescreen.activeSelf && !checklisttoshrink.activeSelf)
            {
                StartCoroutine(getlatestalert());
            }




            // The timer restarts in the same frame the requests start, and earlier requests are
            // not cancelled. A reply slower than ten seconds can therefore overlap with the next
            // poll.
            timepassed = 0;
        }
        else
        {
            timepassed += Time.deltaTime;
        }

    }


    #region OneSignal Methods


        private void HandleNotificationOpened(OSNotificationOpenedResult result)
        {
        }


    /// <summary>
    /// Runs when the subscription state changes and stores this device's OneSignal user id as
    /// "thisonesignal". Registration calls send that id to the server, and local reminders target
    /// it.
    /// </summary>
    private void OneSignal_subscriptionObserver(OSSubscriptionStateChanges stateChanges)
    {
        print("nactivated");

        Debug.Log("stateChanges: " + stateChanges);
        Debug.Log("stateChanges.to.userId: " + stateChanges.to.userId);
        Debug.Log("stateChanges.to.subscribed: " + stateChanges.to.subscribed);
        PlayerPrefs.SetString("thisonesignal", string.Empty + stateChanges.to.userId);
    }

    /// <summary>
    /// Initialises OneSignal and shows notifications even in the foreground. The subscription
    /// observer is attached only when no id is stored, so the id is captured on the first
    /// subscription only.
    /// </summary>
    void dotheonesignalstuff()
    {
        //declare it
        OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID").
            HandleNotificationOpened(HandleNotificationOpened).
            EndInit();

        OneSignal.SetSubscription(true);
        OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;




        if (PlayerPrefs.HasKey("thisonesignal"))
        {
        }
        else
        {
            OneSignal.subscriptionObserver += OneSignal_subscriptionObserver;
        }
    }

    #endregion
    /// <summary>
    /// Makes each disclaimer scroll content 200 units taller than its text's preferred height so
    /// the buttons below the text fit. It has to run after the text is assigned.
    /// </summary>
    private void adaptscrollboxsize()
    {
            scrollboxbuddy.sizeDelta = new Vector2(scrollboxbuddy.sizeDelta.x, disclaimerfriendtext.preferredHeight + 200);
            scrollbox.sizeDelta = new Vector2(scrollbox.sizeDelta.x, disclaimertext.preferredHeight + 200);
    }
    /// <summary>
    /// Places the disclaimer buttons 100 units below the end of the text. For example, a top y of 0
    /// and a text height of 800 put the buttons at y -900.
    /// </summary>
    private void movedisclaimerbutns()
    {
            butnshifter = butntoppos.y - (disclaimertext.preferredHeight +100);
            butnshifterbuddy = butntopposfriend.y - (disclaimerfriendtext.preferredHeight + 100);
            acceptbutn.localPosition = new Vector3(acceptbutn.localPosition.x, butnshifter, acceptbutn.localPosition.z);
            cancelbutn.localPosition = new Vector3(cancelbutn.localPosition.x, butnshifter, cancelbutn.localPosition.z);
            cancelbutn2.localPosition = new Vector3(cancelbutn.localPosition.x, butnshifterbuddy, cancelbutn.localPosition.z);
            acceptbutn2.localPosition = new Vector3(acceptbutn2.localPosition.x, butnshifterbuddy, acceptbutn2.localPosition.z);

    }

    void Start()
    {
		// float.Parse uses the current culture and throws if the version label is not a number,
		// which would stop the rest of Start.
		versionfloat = float.Parse(versiontext.text);
		print("VERSIOOOOOOOOOON" + versionfloat);
		
        StartCoroutine(justcheckifbuddyexists());

        //set to yesterday 7am
        if (PlayerPrefs.HasKey("todayisdone") && PlayerPrefs.GetString("todayisdone") != " ")
        {

        }
        else
        {
            todayisdone = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, 07, 00, 00);
            todayisdone = todayisdone.AddDays(-1);
            PlayerPrefs.SetString("todayisdone", string.Empty + todayisdone);
        }



        // The accept buttons' starting positions are captured before any disclaimer download can
        // move them. Later offsets are measured from these tops.
        butntoppos = acceptbutn.localPosition;
        butntopposfriend = acceptbutn2.localPosition;
        // Writes a first-run marker that nothing else here reads.
        if (!PlayerPrefs.HasKey("springclean6"))
        {
            PlayerPrefs.SetString("springclean6", "true");
        }
        else
        {
        }
        //english default


        lang = "english";


        // With no network, the "onesignaloffline" flag makes pressstart initialise OneSignal
        // later. The questionnaire and disclaimer are not downloaded in that session.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            PlayerPrefs.SetString("onesignaloffline", "true");
        }
        else
        {
            StartCoroutine(questphp());
            StartCoroutine(disclaimerphp());
            dotheonesignalstuff();
        }
        

        ypos = Screen.height / 2;
        phonescreenratio = Screen.width / 750f;
		// The cast makes the division floating point; two ints would truncate to 0. For example,
		// 750x1334 gives about 0.562, which is above 0.47, so the moveup objects are placed at
		// Screen.height / 1.02.
		screenwidthoverheight = (float)Screen.width / Screen.height;
		if(screenwidthoverheight > 0.47f)
		{
            foreach (GameObject g in moveup)
            {
                g.transform.position = new Vector3(g.transform.position.x, Screen.height / 1.02f, g.transform.position.z);
            }

        }
        // The home screen is chosen only after language, OneSignal and screen metrics are set up.
        resetapp();

    }

    /// <summary>
    /// Picks the screen from the stored code and role, then clears the navigation state and
    /// destroys the checklist buttons so the next checklist starts fresh.
    /// </summary>
    public void resetapp()
    {
        timepassed = 0;
        resetbutn.SetActive(false);
        startimage.SetActive(true);
        behalftext.SetActive(false);
		feedbackbutton.SetActive(true);





        if (idEntered())
        {
            feedbackbutton.SetActive(true);

            idscreen.SetActive(false);
            // Only the exact string "true" selects the patient screen; any other value, including
            // a missing key, shows the friend screen and fetches its latest alert.
            if (PlayerPrefs.GetString("isapatient") == "true")
            {
                friendhomescreen.SetActive(false);
                patienthomescreen.SetActive(true);
                lastgeneratedbuddycode.text = PlayerPrefs.GetString("buddycodetosend");
                // Once the code has been texted, the patient sees the remove/resend controls and
                // the app checks whether the friend has accepted yet.
                if (PlayerPrefs.GetString("sentsms") == "true")
                {
                    patientgetcodebits.SetActive(false);
                    patientdeletebuddybits.SetActive(true);

                    StartCoroutine(hasbuddyacceptedyet());
                }
                else
                {
                    patientgetcodebits.SetActive(true);
                    patientdeletebuddybits.SetActive(false);
                }
            }
            else
            {
                patienthomescreen.SetActive(false);
                friendhomescreen.SetActive(true);
                StartCoroutine(getlatestalert());
            }
        }
        else
        {
            feedbackbutton.SetActive(false);
            startbutton.SetActive(true);
            checkingidtext.SetActive(false);
            idscreen.SetActive(true);
            patienthomescreen.SetActive(false);
            friendhomescreen.SetActive(false);
        }
		
		

        endimage.SetActive(false);
        anotherid.SetActive(false);


        // Clearing the queued links and back stack stops a new checklist from inheriting detours
        // or back steps from the previous one.
        linktos.Clear();
        switched = false;
        backbuttoncard.Clear();
        // Buttons tagged "button" are the spawned checklist choices; destroying them removes every
        // choice left from the last card.
        buttons = GameObject.FindGameObjectsWithTag("button");
        foreach (GameObject b in buttons)
        {
            Destroy(b);
        }
        bgimage.color = new Color(.5f, .5f, .5f);
        checklisttoshrink.gameObject.SetActive(false);

        currentquestion = 0;
    }

    /// <summary>
    /// Checks only that the key exists, not its value. pressstart stores the code before the server
    /// validates it, and checkifpatientcode deletes it again when the server rejects it.
    /// </summary>
    public bool idEntered()
    {
        if (PlayerPrefs.HasKey("5digitcode"))
        {
            return true;
        }
        else
        {
            return false;
        }
    }


    /// <summary>
    /// Increments a persistent run counter (missing gives 1, then 2, and so on) that sendcsv
    /// attaches to every CSV upload. Uploads from one run therefore share an instance number.
    /// </summary>
    public void startpatientchecklist()
    {
        if (PlayerPrefs.HasKey("instance"))
        {
            PlayerPrefs.SetInt("instance", PlayerPrefs.GetInt("instance") + 1);
            
        }
        else
        {
            PlayerPrefs.SetInt("instance", 1);
        }
        patientpath = string.Empty;
        // The friend link is refreshed when a patient starts a checklist so "hasbuddy" is current
        // for the alert steps that follow.
        StartCoroutine(justcheckifbuddyexists());

 
        Startjson();
    }

    public void startfriendchecklist()
    {
        if (PlayerPrefs.HasKey("instance"))
        {
            PlayerPrefs.SetInt("instance", PlayerPrefs.GetInt("instance") + 1);

        }
        else
        {
            PlayerPrefs.SetInt("instance", 1);
        }
        // The path string is reset here because showcard and buttonpressed only append to it
        // during a run.
        patientpath = string.Empty;
        Startjson();
    }

    public void getabuddycode()
    {
        StartCoroutine( getbuddycode());

    }
    /// <summary>
    /// Marks the code as sent, switches the patient panel to remove/resend mode and opens the SMS
    /// composer with no recipient and the stored code in the body.
    /// </summary>
    public void sendsms()
    {
        PlayerPrefs.SetString("sentsms", "true");
        friendsmsbits.SetActive(false);

        print("falsifying_s");
        patientgetcodebits.SetActive(false);
        patientdeletebuddybits.SetActive(true);
        print("dj2");


        lastgeneratedbuddycode.text = PlayerPrefs.GetString("buddycodetosend");


        var sendcode1 = "";


        string sendcodemessage;

        sendcodemessage = "This is your Keep Me Safe friend code: " + PlayerPrefs.GetString("buddycodetosend");

       // The message is percent-encoded for the URL, so spaces and punctuation survive in the sms:
       // body parameter.
       var sms = string.Format("sms:{0}?body={1}", sendcode1, Uri.EscapeDataString(sendcodemessage));

        Application.OpenURL(sms);
    }

	/// <summary>
	/// Asks the server to delete one scheduled notification by id. The outcome is only logged, so
	/// callers continue either way.
	/// </summary>
	public IEnumerator simpledelete(string id)
	{
		string URL = "https://checklist-cms.example/cms/custom_unityscripts/superdeletenotification.php?id=" + id;
		WWW localWww = new WWW(URL);

		yield return localWww;

		if (localWww.error == null)
		{
			print("id deleted:"+id);
		}
		else
		{
			print("NOT deleted:"+id);
		}
	}
    /// <summary>
    /// Fetches the scheduled notification list and deletes each one whose first recipient is
    /// lookfordevice and whose English text equals the local reminder text, except notthisone.
    /// Called after a new reminder is posted, it leaves that one in place.
    /// </summary>
    public IEnumerator removeallscheduledreminders(string lookfordevice, string notthisone)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            print("connection Error.");
            //NO INTERNET CONNECTION
        }
        else
        {
            string URL = "https://checklist-cms.example/cms/custom_unityscripts/viewnotifications.php";

            print(URL);

            WWW localWww = new WWW(URL);

            yield return localWww;
            if (localWww.error == null)
            {
                print("no error");

                notifcontents = JsonUtility.FromJson<jsonnotifcontents>(localWww.text);
                foreach (localnotifications n in notifcontents.notifications)
                {
                    // Reads the first recipient id directly, so every listed notification needs at
                    // least one recipient id.
                    if(n.include_player_ids[0] == lookfordevice)
                    {
						if(n.contents.en == localremindertext)
						{
							if(n.id != notthisone)
							{
								StartCoroutine(simpledelete(n.id));
							}
						}
						
                    }
                }
            }
            else
            {
            }
        }
    }


    /// <summary>
    /// Wipes saved state while keeping the buddy code and this device's OneSignal id, then shows
    /// the ID screen again. An empty stored id is removed and OneSignal reinitialised so the
    /// observer can capture a fresh id.
    /// </summary>
    public void resetdevice()
    {
        bluemode = false;

        lastchecklistobject.SetActive(true);
        resetbutn.SetActive(false);
        disclaimscroll.localPosition = scrollpos;
        disclaimscroll2.localPosition = scrollpos;
        string v = string.Empty;

        if (PlayerPrefs.GetString("thisonesignal") == string.Empty)
        {
            print("had a blank key");

            PlayerPrefs.DeleteKey("thisonesignal");
            v = string.Empty;
        }
        else
        {
            v = PlayerPrefs.GetString("thisonesignal");
        }


        string buddystuff = PlayerPrefs.GetString("buddycodetosend");
        // DeleteAll also removes the access code, so the resetapp call at the end lands on the ID
        // screen.
        PlayerPrefs.DeleteAll();
        // "false" is the marker for "no friend reminder to delete", which allinonereminder checks
        // before posting a new one.
        PlayerPrefs.SetString("reminderid", "false");
        PlayerPrefs.SetString("buddycodetosend", buddystuff);

        if (v != string.Empty)
        {
            PlayerPrefs.SetString("thisonesignal", v);
        }
        else
        {
            dotheonesignalstuff();
        }




        // The completion date is set to this time yesterday so reminder scheduling treats today as
        // not yet done.
        DateTime newtime = DateTime.Now;
        newtime = newtime.AddDays(-1);
        PlayerPrefs.SetString("todayisdone", string.Empty + newtime);
        
        PlayerPrefs.SetString("hasbuddy", "false");
        if (lang == "welsh")
        {
            friendpend.text = "ail yrru côd";
        }
        else
        {
            friendpend.text = "resend code";
        }

        PlayerPrefs.SetString("reminderid", "false");

        

        if (lang == "english")
        {
            buddycode.text = "tap here for code";
        }
        else
        {
            buddycode.text = "tapiwch yma i dderbyn côd";
        }
        resetapp();
    }

    

    /// <summary>
    /// Stores the typed code before validation and starts the chain checkifbuddyexists then
    /// checkifpatientcode, which shows the right disclaimer or deletes the code if unknown.
    /// </summary>
    public void pressstart()
    {
        startbutton.SetActive(false);
        checkingidtext.SetActive(true);
        myinputtext = string.Empty + myinput.text;
        anotherid.SetActive(false);

        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            // OneSignal initialisation that was skipped in Start for lack of network is done on
            // the first connected start press.
            if (PlayerPrefs.HasKey("onesignaloffline"))
            {
                PlayerPrefs.DeleteKey("onesignaloffline");
                dotheonesignalstuff();
            }
            PlayerPrefs.SetString("5digitcode", myinputtext);
            StartCoroutine(checkifbuddyexists());
        }
        else
        {

            interneterroratstart();
        }
    }


    /// <summary>
    /// Pops the last card off the back stack and shows it. With an empty stack the app returns to
    /// its home screen.
    /// </summary>
    public void pressback()
    {
        print("press back");
		endimage.SetActive(false);

        if (backbuttoncard.Count == 0)
        {
            resetapp();
        }
        else
        {

            // The restored card becomes oldcard so that the next forward press pushes it back onto
            // the stack.
            oldcard = backbuttoncard[backbuttoncard.Count-1];
            print("showing " + backbuttoncard[backbuttoncard.Count - 1].name);
            // Set before showcard so that a queued multi-select link does not take over a backward
            // step onto a top-level card.
            backing = true;
            showcard(backbuttoncard[backbuttoncard.Count - 1]);
            backbuttoncard.RemoveAt(backbuttoncard.Count - 1);

        }
    }

    /// <summary>
    /// Uploads one alert as a JSON PUT with the access code, a culture-formatted timestamp, the
    /// alert type and the card id. On HTTP or network failure it only logs and stores nothing.
    /// </summary>
    IEnumerator sendalert(string alert, DateTime alertstamp, string thecardid)
    {
       
           

        print("SENDING");

        alertstuff data = new alertstuff();

data.access_key = string.Empty + PlayerPrefs.GetString("5digitcode");
        data.timestamp = string.Empty + alertstamp;
        data.alert_type = alert;


        data.overall_card_id = thecardid;



        byte[] formData = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(data));
        UnityWebRequest www = UnityWebRequest.Put("https://checklist-cms.example/cms/app_scripts/patient_alert_submit.php", formData);
        www.SetRequestHeader("Content-Type", "application/json");
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            print(www.error);
        }
        else
        {

            // Success clears any queued offline alert. For a real alert on a patient device it
            // refetches the checklist and notifies the friend through setofflinechecklistwithcall.
            PlayerPrefs.DeleteKey("alertbacklog");
            if (alert != "none")
            {
                if (PlayerPrefs.GetString("isapatient") == "true")
                {
                    StartCoroutine(setofflinechecklistwithcall());
                }
            }
            print("Upload complete!");
        }

    }

	
	
	
	/// <summary>
	/// Builds the feedback as comma-joined answers followed by the comment. For example, answers 3,
	/// 0, 5 with an empty box give "3,0,5,no comments".
	/// </summary>
	public void submitfeedback()
    {



		feedbackstring = string.Empty;
		foreach(int a in myanswers)
			{
				feedbackstring = feedbackstring + a + ",";
			}
			
			
        string theirtext = string.Empty;

        // An empty box or a single space is replaced by "no comments" so the upload always ends
        // with a comment field.
        if (theirfeedback.text == string.Empty || theirfeedback.text == " ")
        {
            theirtext = "no comments";
        }
        else
        {
            theirtext = theirfeedback.text;
        }

        print("********* " + feedbackstring + theirtext);
        StartCoroutine(sendquest(feedbackstring + theirtext, DateTime.Now));
    }


    /// <summary>
    /// Uploads the checklist path. Offline it saves only one backlog, so a second offline run
    /// overwrites the first. Online it sends an explicitly formatted timestamp with the run
    /// instance, code and checklist id.
    /// </summary>
    IEnumerator sendcsv(string csv, DateTime alertstamp)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            print("NO INTERWEB _ SAVING CSV SENDIN DATA");
            PlayerPrefs.SetString("csvbacklog", csv);
            PlayerPrefs.SetString("csvtimestamp", string.Empty + alertstamp);
        }
        else
        {
            print("TIMESTAMP:"+alertstamp.ToString("yyyy/MM/dd HH:mm:ss"));
            print("SENDING CSV instance " + PlayerPrefs.GetInt("instance"));

            csvstuff data = new csvstuff();
			
			
data.timestamp = string.Empty+alertstamp.ToString("yyyy/MM/dd HH:mm:ss");

			data.instance = string.Empty + PlayerPrefs.GetInt("instance");


            data.key = string.Empty + PlayerPrefs.GetString("5digitcode");
            data.checklist_id = PlayerPrefs.GetString("checklistid");
            data.csv = csv;
			



byte[] formData = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(data));
UnityWebRequest www = UnityWebRequest.Put("https://checklist-cms.example/cms/app_scripts/checklist_csv_submit.php", formData);
        www.SetRequestHeader("Content-Type", "application/json");
		yield return www.SendWebRequest();

			if (www.isNetworkError || www.isHttpError)
			{
				print(www.error);
			}
			else
			{
				
				// Only a successful upload clears the backlog; a failed request keeps any earlier
				// backlog for the next focus retry.
				PlayerPrefs.DeleteKey("csvbacklog");
				
				print("Upload complete!"); 
			}

        }
    }

	
	

    /// <summary>
    /// Uploads questionnaire feedback the same way sendcsv uploads a path, keeping a single
    /// overwriteable offline backlog and clearing it only on success.
    /// </summary>
    IEnumerator sendquest(string quest, DateTime alertstamp)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            print("NO INTERWEB _ SAVING CSV SENDIN DATA");
            PlayerPrefs.SetString("questbacklog", quest);
            PlayerPrefs.SetString("questtimestamp", string.Empty + alertstamp);
        }
        else
        {

            print("TIMESTAMP:" + alertstamp);

            queststuff data = new queststuff();
            data.timestamp = string.Empty + alertstamp.ToString("yyyy/MM/dd HH:mm:ss");

            print("TIMESTAMP FEL HYN:"+data.timestamp);


            data.key = string.Empty + PlayerPrefs.GetString("5digitcode");
            data.checklist_id = PlayerPrefs.GetString("checklistid");
            data.quest = quest;
			
			print("SENDING " + quest);

            byte[] formData = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(data));
            UnityWebRequest www = UnityWebRequest.Put("https://checklist-cms.example/cms/app_scripts/feedback_submit.php", formData);
            www.SetRequestHeader("Content-Type", "application/json");
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                print(www.error);
            }
            else
            {

                PlayerPrefs.DeleteKey("questbacklog");

                print("Upload complete!");
            }
        }
    }



    /// <summary>
    /// Sets the "next checklist" bar. If the patient finished today it shows tomorrow; if the time
    /// is still before the reminder time plus one hour it shows today; otherwise it shows the
    /// missed message on red.
    /// </summary>
    private void whenisnextchecklistdue()
    {

        string nextstring = string.Empty;
        Color alertbarcol = redcolor;

        if (latestchecklistfinished.Date == DateTime.Now.Date)
        {
            alertbarcol = new Color(0f, 0f, 0f, 0f);
            if (lang == "welsh")
            {
                nextstring = alertBgoodstringcym + " yfory.";

            }
            else
            {
                nextstring = alertBgoodstringeng + " tomorrow.";

            }
        }
        else if ((alarmhour + 1) > DateTime.Now.Hour || ( (alarmhour + 1) == DateTime.Now.Hour && alarmmin > DateTime.Now.Minute) )
        {
            alertbarcol = new Color(0f, 0f, 0f, 0f);
            if (lang == "welsh")
            {
                nextstring = alertBgoodstringcym + " heddiw.";

            }
            else
            {
                nextstring = alertBgoodstringeng + " today.";

            }

        }
        else 
        {
            alertbarcol = redcolor;
            if (lang == "welsh")
            {
                nextstring = alertBbadstringcym;

            }
            else
            {
                nextstring = alertBbadstringeng;

            }
            
        }

        // Writes to whichever bar pair getlatestalert made visible. The bad-alert layout uses bar
        // 1 and the no-alert layout uses bar 2.
        if(alertbar1a.activeSelf)
        {
            alertbar1b.GetComponent<Image>().color = alertbarcol;
            alerttext1b.text = nextstring;
        }
        else if(alertbar2a.activeSelf)
        {
            alerttext2b.text = nextstring;
            alertbar2b.GetComponent<Image>().color = alertbarcol;

        }

    }
    /// <summary>
    /// Friend-side refresh of the patient's latest alert: disconnection switches to blue reset
    /// mode, an invalid key changes nothing, and otherwise the bar is coloured by alert type before
    /// the next-due bar is computed from the alert time.
    /// </summary>
    public IEnumerator getlatestalert()
    {
        print("getlatestalert " + DateTime.Now);

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
                getalertnointernet();
                print("connection Error.");
            //NO INTERNET CONNECTION
        }
        else
        {
            print("Internet fine, getting json");



            string URL = "https://checklist-cms.example/cms/app_scripts/latest_patient_alert.php?key=" + PlayerPrefs.GetString("5digitcode");

            WWW localWww = new WWW(URL);

            yield return localWww;
            if (localWww.error == null)
            {
                print("no error");

                print("rawness" + localWww.text);
                print("WA:" + (JsonUtility.FromJson<jsonlatestalert>(localWww.text)));

                {
                    latestalert = JsonUtility.FromJson<jsonlatestalert>(localWww.text);

                    // A missing timestamp is replaced by the current time in the same "yyyy-MM-dd
                    // HH:mm:ss" layout, so the fixed-position parsing below still works.
                    if (latestalert.latest_patient_alert.timestamp == string.Empty)
                    {
                        print("FAKING IT");
                        latestalert.latest_patient_alert.timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    }
                    idscreen.SetActive(false);
                    friendhomescreen.SetActive(true);
                    // The patient removed the link: only the first bar stays, coloured blue, the
                    // last-checklist panel is hidden and the reset button appears.
                    if (latestalert.latest_patient_alert.alert_type == "BUDDY_KEY_DELETED")
                    {
                        bluemode = true;
                        print("ablu:" + bluemode);
                        lastchecklistobject.SetActive(false);
                        resetbutn.SetActive(true);
                        alertbar1a.SetActive(true);
                        alertbar1b.SetActive(false);
                        alertbar2a.SetActive(false);
                        alertbar2b.SetActive(false);

                        alertbar1a.GetComponent<Image>().color = bluecolor;
                        if (lang == "welsh")
                        {
                            resettext.text = "AIL GYCHWYN";
                            alerttext1a.text = disconnectwels;
                        }
                        else
                        {
                            resettext.text = "RESET";
                            alerttext1a.text = disconnectedfriend;
                        }
                        alerttext1b.text = string.Empty;

                        
                    }
                    else if (latestalert.latest_patient_alert.alert_type == "NOT_A_VALID_BUDDY_KEY")
                    {

                        bluemode = false;
                        print("not a valid key");
                    }
                    else
                    {
                        lastchecklistobject.SetActive(true);
                        bluemode = false;
                        string nextstring = string.Empty;
                        Color alertbarcol = redcolor;

                        // A "none" alert switches to the second bar pair with the timestamp in
                        // bold above the no-alerts text, and sets the first bar to grey.
                        if (latestalert.latest_patient_alert.alert_type == "none")
                        {
                            if (lang == "welsh")
                            {
                                nextstring = alertAgoodstringcym ;

                            }
                            else
                            {
                                nextstring = alertAgoodstringeng;

                            }

                            alertbar1a.SetActive(false);
                            alertbar2a.SetActive(true);
                            alertbar2b.SetActive(true);

                            alerttext2a.text = "<b>" + latestalert.latest_patient_alert.timestamp + "</b>\n" + nextstring;
                            alertbar1a.GetComponent<Image>().color = new Color(103f/255, 103f/255, 103f/255);
                        }
                        else
                        {
                            alertbar1a.SetActive(true);
                            alertbar1b.SetActive(true);

                            alertbar2a.SetActive(false);

                            if (lang == "welsh")
                            {
                                nextstring = alertAbadstringcym;

                            }
                            else
                            {
                                nextstring = alertAbadstringeng;

                            }
                            // Only "major", "red" and "amber" change the bar colour; any other
                            // alert type keeps the colour from before.
                            if (latestalert.latest_patient_alert.alert_type == "major")
                            {
                                alertbar1a.GetComponent<Image>().color = majorcolor;
                            }
                            else if (latestalert.latest_patient_alert.alert_type == "red")
                            {
                                alertbar1a.GetComponent<Image>().color = redcolor;
                            }
                            else if (latestalert.latest_patient_alert.alert_type == "amber")
                            {
                                alertbar1a.GetComponent<Image>().color = ambercolor;
                            }
                            alerttext1a.text = "<b>" + latestalert.latest_patient_alert.timestamp + "</b>\n" + nextstring;

                        }



                        print("HERE YES");
                        print("fix:" + latestalert.latest_patient_alert.timestamp);

                        // The timestamp is parsed by fixed positions, as in "YYYY-MM-DD hh:mm:ss":
                        // year from 0, month from 5, day from 8, hour from 11 and minute from 14.
                        // A shorter or differently laid out string makes Substring or int.Parse
                        // throw.
                        int year = int.Parse(latestalert.latest_patient_alert.timestamp.Substring(0, 4));
                        int month = int.Parse(latestalert.latest_patient_alert.timestamp.Substring(5, 2));
                        int day = int.Parse(latestalert.latest_patient_alert.timestamp.Substring(8, 2));
                        int hour = int.Parse(latestalert.latest_patient_alert.timestamp.Substring(11, 2));
                        int min = int.Parse(latestalert.latest_patient_alert.timestamp.Substring(14, 2));
                        print("tHERE YES");
                        latestchecklistfinished = new DateTime(year, month, day, hour, min, 00);
                        whenisnextchecklistdue();
                    }

                }

            }
            else
            {
                getalertnointernet();
                print("error using www.");
            }
        }
    }


    /// <summary>
    /// Language buttons set the language, move the selection marker and relabel the whole interface
    /// through switchlang.
    /// </summary>
    public void pressenglish()
    {
        print("english");
		lang = "english";
        engselectedbutn.SetActive(true);
        cymselectedbutn.SetActive(false);
        switchlang();
    }
    public void presswelsh()
    {
        print("welsh");
		lang = "welsh";
        engselectedbutn.SetActive(false);
        cymselectedbutn.SetActive(true);
        switchlang();
    }
	
	
	
	/// <summary>
	/// Shows the no-network notice in the current language. Network failures in the login and
	/// polling coroutines also call this.
	/// </summary>
	private void interneterroratstart()
    {
        if(lang == "welsh")
        {
            internetnoticetext.text = nointernetstringcym;
            continuetext1.text = "parhau";
        }
        else
        {
            internetnoticetext.text = nointernetstringeng;
            continuetext1.text = "continue";
        }
        internetnotice.SetActive(true);
    }

    private void getalertnointernet()
    {
        if (lang == "welsh")
        {
            hoursagotext.text = "Dim rhwydwaith ar hyn o bryd. Efallai na fydd yr isod yn gyfoes...";
        }
        else
        {
            hoursagotext.text = "No network connection currently. Information may not be up to date...";
            
        }
    }
    /// <summary>
    /// Queues an alert for sendalert to retry when focus returns. On a patient device with an
    /// active friend it also queues the friend notification text.
    /// </summary>
    private void offlinecmsalert(string alerttype, DateTime stamp, string thecardid)
    {

        PlayerPrefs.SetString("alertbacklog", alerttype);
        PlayerPrefs.SetString("stampbacklog", string.Empty + stamp);
        PlayerPrefs.SetString("thecardid", thecardid);
        print("setting up" + alerttype + "alert upload to cms");

        if (PlayerPrefs.GetString("isapatient") == "true" && PlayerPrefs.GetString("buddyactive") == "true")
        {
            offlinebuddyalert(bilingualalert);
        }
        

    }
   private void offlinebuddyalert(string alertstring)
    {
        PlayerPrefs.SetString("buddyalertbacklog", alertstring);
        print("need to try again sending this buddy alert later");
    }


    /// <summary>
    /// Asks the server to remove the friend link. "NO_BUDDY_EXISTS_ANYWAY" counts as success, so
    /// the local flags and labels return to the no-friend state either way.
    /// </summary>
    public IEnumerator buddydeleter()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            print("connection Error.");
            //NO INTERNET CONNECTION
        }
        else
        {
            print("Internet fine, getting json");



            string URL = "https://checklist-cms.example/cms/app_scripts/delete_buddy.php?key=" + PlayerPrefs.GetString("5digitcode");

            WWW localWww = new WWW(URL);

            yield return localWww;
            if (localWww.error == null)
            {
                print("no error");
                buddydelete = JsonUtility.FromJson<jsonbuddydelete>(localWww.text);
                print("here:" + buddydelete.buddy_deleted);
                if (buddydelete.buddy_deleted == "NO_BUDDY_EXISTS_ANYWAY" || buddydelete.buddy_deleted == "true")
                {
                    friendsmsbits.SetActive(false);
                    patientgetcodebits.SetActive(true);
                    patientdeletebuddybits.SetActive(false);
                    PlayerPrefs.DeleteKey("otheronesignal");
					PlayerPrefs.SetString("hasbuddy", "false");
                    PlayerPrefs.SetString("buddyactive", "false");
                    PlayerPrefs.SetString("sentsms", "false");

					// Both labels are reset from the current language so the patient sees the
					// get-code controls in the right language.
					if (lang == "welsh")
					{
						friendpend.text = "ail yrru côd";
					}
					else
					{
						friendpend.text = "resend code";
					}
					
					if (lang == "english")
					{
						buddycode.text = "tap here for code";
					}
					else
					{
						buddycode.text = "tapiwch yma i dderbyn côd";
					}
                }
                else
                {
                    print("nope");
                }
            }
            else
            {
                print("error using www.");
            }
        }
    }

	
	/// <summary>
	/// Friend-side step after the disclaimer: fetches the patient's OneSignal id, stores it as the
	/// notification target, then registers this device's id with the server.
	/// </summary>
	public IEnumerator buddyactivated()
	{
         print("buddyactivated " + DateTime.Now);
		if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            print("connection Error.");
            //NO INTERNET CONNECTION
        }
        else
        {
            print("Internet fine, getting json");
			


			string URL = "https://checklist-cms.example/cms/app_scripts/buddy_added_timestamp.php?key=" + PlayerPrefs.GetString("5digitcode");

            WWW localWww = new WWW(URL);

			yield return localWww;
			if(localWww.error == null)
			{
				print("no error");
				patientonesignal = JsonUtility.FromJson<jsonbuddyactivate>(localWww.text);
				if(patientonesignal.patient_onesignal_id == "NOT_A_VALID_KEY")
				{
					print("not valid key");
				}
				else
				{
					print("will be sending to :"+patientonesignal.patient_onesignal_id);
					PlayerPrefs.SetString("otheronesignal", patientonesignal.patient_onesignal_id);
                    StartCoroutine(registerbuddyonesignal());
				}
			}
			else
			{
				print("error using www.");
			}
		}
	}

    /// <summary>
    /// Patient-side check of whether the friend has activated their device. Once they have, it
    /// switches the panel to "remove friend" and refetches the checklist, which schedules
    /// reminders; otherwise it shows "resend code".
    /// </summary>
    public IEnumerator hasbuddyacceptedyet()
    {
		if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            print("connection Error.");

        }
        else
        {

            string URL = "https://checklist-cms.example/cms/app_scripts/buddy_device_activation.php?key=" + PlayerPrefs.GetString("5digitcode");
            WWW localWww = new WWW(URL);
            yield return localWww;
            if(localWww.error == null)
        {
            buddyactive = JsonUtility.FromJson<jsonbuddyactive>(localWww.text);
            if (buddyactive.buddy_device_activated == "true")
            {
                PlayerPrefs.SetString("sentsms", "true");
                lastgeneratedbuddycode.text = PlayerPrefs.GetString("buddycodetosend");
                patientgetcodebits.SetActive(false);
                patientdeletebuddybits.SetActive(true);
                if (lang == "welsh")
                {
                    friendpend.text = "dileu ffrind";
                }
                else
                {
                    friendpend.text = "remove friend";
                }
                PlayerPrefs.SetString("buddyactive", "true");
                // Refetching here lets the checklist response supply the friend's OneSignal id now
                // that "buddyactive" is "true".
                StartCoroutine(setofflinechecklist());



            }
            else
            {
                if (lang == "welsh")
                {
                    friendpend.text = "ail yrru côd";
                }
                else
                {
                    friendpend.text = "resend code";
                }
                PlayerPrefs.SetString("buddyactive", "false");
            }
            }
            else
            {
                // Update calls this every poll until the friend is active, so each failed request
                // shows the no-network notice again.
                interneterroratstart();
                print("error using www.");
            }
		}
    }

    /// <summary>
    /// Relabels the already-built question boxes in the current language. It assumes six fixed
    /// children come before the boxes, so question 1 is child 6; child 1 holds the title and child
    /// 4 the intro.
    /// </summary>
    public void openquestions()
    {
        int questionnum = 1;
        foreach (localquest q in questcontents.questions)
        {
            print(questboxforparenting.GetChild(questionnum + 5).name);
            print(q.question_en);
            if (lang == "welsh")
            {
                questboxforparenting.GetChild(questionnum + 5).transform.GetChild(0).GetChild(0).GetComponent<Text>().text = q.question_cy;
                questboxforparenting.GetChild(questionnum + 5).transform.GetChild(0).GetChild(1).GetComponent<Text>().text = q.metric_cy;

            }
            else
            {
                questboxforparenting.GetChild(questionnum + 5).transform.GetChild(0).GetChild(0).GetComponent<Text>().text = q.question_en;
                questboxforparenting.GetChild(questionnum + 5).transform.GetChild(0).GetChild(1).GetComponent<Text>().text = q.metric_en;

            }
            questionnum++;
        }
        if (lang == "welsh")
        {
            questintrotext.text = questcontents.intro_cy;
        }
        else
        {
            questintrotext.text = questcontents.intro_en;
        }
        
        if (lang == "welsh")
        {
            qsubmit.text = "anfon";
            qcancel.text = "yn ôl";
            anyother.text = "unrhyw sylwadau eraill?";
            questboxforparenting.GetChild(1).GetComponent<Text>().text = "Adborth";
            questboxforparenting.GetChild(4).GetComponent<Text>().text = questcontents.intro_cy;
        }
        else
        {
            qsubmit.text = "send";
            qcancel.text = "cancel";
            anyother.text = "any other comments?";
            questboxforparenting.GetChild(1).GetComponent<Text>().text = "Feedback";
            questboxforparenting.GetChild(4).GetComponent<Text>().text = questcontents.intro_en;
        }

    }
    /// <summary>
    /// Reschedules the friend's lateness reminder. If a previous reminder id is stored, it is
    /// deleted first, and only a successful delete leads to a new one. Patients without an active
    /// friend get only the local reminder, and friend devices schedule nothing.
    /// </summary>
    public IEnumerator allinonereminder()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            print("connection Error.");
        }
        else
        {
            if (!alarmbroken)
            {
                if (alarmhour != 0)
                {
                    // Built from today's date and the reminder time; the branches below may add a
                    // day and add the one-hour grace period.
                    DateTime remindtime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, alarmhour, alarmmin, 00);

                    if (PlayerPrefs.GetString("reminderid") != "false")
                    {

                        print("----------- DELETING " + PlayerPrefs.GetString("reminderid"));

                        string URL = "https://checklist-cms.example/cms/custom_unityscripts/superdeletenotification.php?id=" + PlayerPrefs.GetString("reminderid");
                        WWW localWww = new WWW(URL);
                        yield return localWww;
                        if (localWww.error == null)
                        {
                            if (PlayerPrefs.GetString("isapatient") == "true")
                            {
                                if (PlayerPrefs.GetString("buddyactive") == "true")
                                {
                                    todayisdone = Convert.ToDateTime(PlayerPrefs.GetString("todayisdone"));
                                    // For a 9:00 reminder: if today's checklist is done, or the
                                    // time is 10:00 or later, the friend reminder goes to tomorrow
                                    // at 10:00; at 9:40 with nothing done it goes to today at
                                    // 10:00.
                                    if (todayisdone.Day == DateTime.Now.Day || (alarmhour + 1) < DateTime.Now.Hour || ((alarmhour + 1) == DateTime.Now.Hour && alarmmin <= DateTime.Now.Minute))
                                    {
                                        print("NEXT REMINDER TOMORROW CHAPS");
                                        remindtime = remindtime.AddDays(1);
                                        remindtime = remindtime.AddHours(1);
                                        onesignalreminder(remindertext, remindtime);
                                    }
                                    else
                                    {
                                        print("NEXT RMENDER TODAY MAYBE");
                                        remindtime = remindtime.AddHours(1);
                                        onesignalreminder(remindertext, remindtime);

                                    }
                                }
                                else
                                {
                                    setlocalreminder();
                                }

                            }


                        }
                        else
                        {
                            print("error using www." + localWww.error);

                        }

                    }
                    else
                    {
                        if (PlayerPrefs.GetString("isapatient") == "true")
                        {
                            if (PlayerPrefs.GetString("buddyactive") == "true")
                            {
                                todayisdone = Convert.ToDateTime(PlayerPrefs.GetString("todayisdone"));
                                if (todayisdone.Day == DateTime.Now.Day || (alarmhour + 1) < DateTime.Now.Hour || ((alarmhour + 1) == DateTime.Now.Hour && alarmmin <= DateTime.Now.Minute))
                                {
                                    remindtime = remindtime.AddDays(1);
                                    remindtime = remindtime.AddHours(1);
                                    onesignalreminder(remindertext, remindtime);
                                }
                                else
                                {
                                    remindtime = remindtime.AddHours(1);
                                    onesignalreminder(remindertext, remindtime);
                                }
                            }
                            else
                            {
                                setlocalreminder();
                            }

                        }

                    }
                }
            }
        }
    }


    /// <summary>
    /// Deletes the stored local reminder and, only if that succeeds, posts a new one at the given
    /// time. When the stored id is "false" no request is made and nothing is posted.
    /// </summary>
    public IEnumerator allinoneandroidreminder(DateTime alarm)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            print("connection Error.");
        }
        else
        {
            if (PlayerPrefs.GetString("androidreminderid") != "false")
            {

                print("deleting " + PlayerPrefs.GetString("androidreminderid"));
                string URL = "https://checklist-cms.example/cms/custom_unityscripts/superdeletenotification.php?id=" + PlayerPrefs.GetString("androidreminderid");
                WWW localWww = new WWW(URL);
                yield return localWww;
                if (localWww.error == null)
                {
                    androidreminder(alarm);
                }
                else
                {
                    print("error using www." + localWww.error);

                }

            }
        }
    }

    /// <summary>
    /// Downloads the questionnaire and builds one box per question under the questionnaire panel,
    /// then sizes the panel and moves its first child below the last box.
    /// </summary>
    public IEnumerator questphp()
    {

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            print("connection Error.");
        }
        else
        {

            string URL = "https://checklist-cms.example/cms/custom_unityscripts/quest.php";

            WWW localWww = new WWW(URL);

            yield return localWww;
            if (localWww.error == null)
            {
                questcontents = JsonUtility.FromJson<jsonquest>(localWww.text);

                int i = 0;
                float lastypos = 0;
                float ysize = 0;
                foreach (localquest loopquest in questcontents.questions)
                {
                    // Each successful download appends new answer slots and boxes, so calling this
                    // again adds to those already present.
                    myanswers.Add(0);
                    GameObject newquestion = Instantiate(qobj);
                    newquestion.name = "qbox" + i;
                    newquestion.SetActive(true);
                    newquestion.transform.parent = questboxforparenting;
                    newquestion.transform.localScale = new Vector3(1, 1, 1);
                    // Boxes step down by 1.05 of the template height: with a height of 200, box 0
                    // sits at the template's y, box 1 at y - 210 and box 2 at y - 420.
                    newquestion.transform.localPosition = new Vector3(qobj.transform.localPosition.x, qobj.transform.localPosition.y - (i * 1.05f * qobj.GetComponent<RectTransform>().sizeDelta.y), qobj.transform.localPosition.z);

                    ysize = 145f+newquestion.GetComponent<RectTransform>().sizeDelta.y;
                    if (lang == "welsh")
                    {
                        newquestion.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = loopquest.question_cy;
                        newquestion.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = loopquest.metric_cy;

                    }
                    else
                    {
                        newquestion.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = loopquest.question_en;
                        newquestion.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = loopquest.metric_en;

                    }
                    lastypos = newquestion.transform.localPosition.y - (ysize * 1.05f);
                    i++;
                }
                // Content height is 1.05 × (questions + 1) × ysize, where ysize is 145 more than a
                // box height. For 5 boxes of height 200 that is 1.05 × 6 × 345 = 2173.5.
                questboxforparenting.GetComponent<RectTransform>().sizeDelta = new Vector2(questboxforparenting.GetComponent<RectTransform>().sizeDelta.x, 1.05f * (i + 1) * ysize);
                questboxforparenting.transform.GetChild(0).localPosition = new Vector3(questboxforparenting.transform.GetChild(0).localPosition.x, lastypos, questboxforparenting.transform.GetChild(0).localPosition.z);
                if (lang == "welsh")
                {
                    questintrotext.text = questcontents.intro_cy;
                }
                else
                {
                    questintrotext.text = questcontents.intro_en;
                }

                if (lang == "welsh")
                {
                    qsubmit.text = "anfon";
                    qcancel.text = "yn ôl";
                    anyother.text = "unrhyw sylwadau eraill?";
                    questboxforparenting.GetChild(1).GetComponent<Text>().text = "Adborth";
                    questboxforparenting.GetChild(4).GetComponent<Text>().text = questcontents.intro_cy;
                }
                else
                {
                    qsubmit.text = "send";
                    qcancel.text = "cancel";
                    anyother.text = "any other comments?";
                    questboxforparenting.GetChild(1).GetComponent<Text>().text = "Feedback";
                    questboxforparenting.GetChild(4).GetComponent<Text>().text = questcontents.intro_en;
                }
			}
			else
			{
				print("error using www." + localWww.error);
				
			}
		}
	}
		


	
	
	
	/// <summary>
	/// Downloads the disclaimers and server-controlled friend alert texts, caches both languages so
	/// switchlang can swap them offline, then resizes the disclaimer panels to fit.
	/// </summary>
	public IEnumerator disclaimerphp()
    {
		if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            print("connection Error.");
        }
        else
        {
			
            string URL = "https://checklist-cms.example/cms/custom_unityscripts/disclaimer.php";
			
			WWW localWww = new WWW(URL);
			
			yield return localWww;
			if (localWww.error == null)
            {
				disclaimercontents = JsonUtility.FromJson<jsondisclaimer>(localWww.text);
                localbuddydisclaimtext_cy = disclaimercontents.disclaimerbuddy_cy;
                localbuddydisclaimtext_en = disclaimercontents.disclaimerbuddy_en;
                localdisclaimtext_en = disclaimercontents.disclaimer_en;
                localdisclaimtext_cy = disclaimercontents.disclaimer_cy;

                friendnoticestringeng = disclaimercontents.newdevice_en;
                friendnoticestringcym = disclaimercontents.newdevice_cy;

                //alerts
                alertAbadstringcym = disclaimercontents.friendalert_cy;
                alertAbadstringeng = disclaimercontents.friendalert_en;
                alertBbadstringcym = disclaimercontents.missedchecklistbuddy_cy;
                alertBbadstringeng = disclaimercontents.missedchecklistbuddy_en;
                if (lang == "welsh")
                {
                    disclaimerfriendtext.text = disclaimercontents.disclaimerbuddy_cy;
                    disclaimertext.text = disclaimercontents.disclaimer_cy;
                }
                else
                {
                    disclaimerfriendtext.text = disclaimercontents.disclaimerbuddy_en;
                    disclaimertext.text = disclaimercontents.disclaimer_en;
                }
                // The resting scroll position is captured here so resetdevice and tidyclosequest
                // can scroll back to the top.
                scrollpos = disclaimscroll.localPosition;
                adaptscrollboxsize();
                movedisclaimerbutns();
                
            }
            else
            {
				print("error using www." + localWww.error);
				
			}
		}
    }

    /// <summary>
    /// Relabels the interface in the current language. State-carrying labels such as the friend
    /// button and the code prompt are translated only when they hold a known phrase, so their
    /// meaning is preserved.
    /// </summary>
    private void switchlang()
    {
        if (bluemode)
        {
            if (lang == "welsh")
            {
                resettext.text = "AIL GYCHWYN";
                alerttext1a.text = disconnectwels;
            }
            else
            {
                resettext.text = "RESET";
                alerttext1a.text = disconnectedfriend;
            }
        }

        if (lang == "welsh")
        {
            feedback.text = "anfon adborth";
        }
        else
        {
            feedback.text = "send feedback";
        }

        // Only an explicit "false" role refetches the friend's alert; a device with no role stored
        // skips it.
        if(PlayerPrefs.GetString("isapatient") == "false")
            {
            StartCoroutine(getlatestalert());
        }
        if (lang == "welsh")
        {
            
            logo_en.SetActive(false);
            logob_en.SetActive(false);
            logo_cy.SetActive(true);
            logob_cy.SetActive(true);

            disclaimerfriendtext.text = localbuddydisclaimtext_cy;
            disclaimertext.text = localdisclaimtext_cy;
            selectalltext.text = "dewisiwch y rhai sy'n berthnasol";
            anotheridtext.text = "nid yw'r côd yma yn bodoli";
            checkingcodetext.text = "Gwirio'r côd...";
            enterpatienttext.text = "Rhowch eich côd unigryw:";
            starttxt.text = "Dechrau";
            enterid.text = "Eich côd...";

            dochecklist.text = "Gwneud rhestr wirio";
            if(generatecode.text == "Generate a code to add a friend:")
            {
                generatecode.text = "Creu côd i ychwanegu ffrind:";
            }
            
            taphere.text = "Tapiwch yma i dderbyn côd";
            sendcode.text = "gyrru côd";
            if(friendpend.text == "remove friend")
            {
                friendpend.text = "dileu ffrind";
            }
            else if(friendpend.text == "resend code")
            {
                friendpend.text = "ail yrru côd";
            }
            fillout.text = "Cwblhau rhestr wirio ar gyfer eich ffrind";
            dochecklistonbehalf.text = "cwblhau rhestr wirio";
            hoursagotext.text = "Y rhestr wirio diweddaraf a dderbyniwyd:";
                behalftxt.text = "Rydych yn cwblhau rhestr wirio ar ran ffrind neu berthynas.";
        }
        else if (lang == "english")
        {
            logo_en.SetActive(true);
            logob_en.SetActive(true);
            logo_cy.SetActive(false);
            logob_cy.SetActive(false);
            disclaimerfriendtext.text = localbuddydisclaimtext_en;
            disclaimertext.text = localdisclaimtext_en;

            selectalltext.text = "select all that apply to you";
            anotheridtext.text = "please enter a valid ID";
            checkingcodetext.text = "Checking ID...";
            enterpatienttext.text = "Enter your patient code:";
            starttxt.text = "Start";
            enterid.text = "Enter ID...";

            dochecklist.text = "do a checklist";
            if (generatecode.text == "Creu côd i ychwanegu ffrind:")
            {
                generatecode.text = "Generate a code to add a friend:";
            }
            
            taphere.text = "tap here for code";
            sendcode.text = "send code";
            if (friendpend.text == "dileu ffrind")
            {
                friendpend.text = "remove friend";
            }
            else if(friendpend.text == "ail yrru côd")
            {
                friendpend.text = "resend code";
            }
            fillout.text = "Fill out a checklist on behalf of your friend";
            dochecklistonbehalf.text = "do a checklist";
            hoursagotext.text = "Last checklist received:";
            behalftxt.text = "you are completing a checklist on behalf of a friend or relative.";
        }

        // Disclaimer text changes length between languages, so the panels are resized and the
        // buttons moved after every switch.
        adaptscrollboxsize();
        movedisclaimerbutns();
    }
	
	
	
		
		
   

    /// <summary>
    /// Polled link check: when the server says no friend exists, it runs buddydeleter so local link
    /// state and labels return to the no-friend state.
    /// </summary>
    public IEnumerator justcheckifbuddyexists()
    {
        print("justcheckifbuddyexists " + DateTime.Now);
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            print("connection Error.");
            interneterroratstart();
            //NO INTERNET CONNECTION
        }
        else
        {
            print("Internet fine, getting json");
            string URL = "https://checklist-cms.example/cms/app_scripts/check_buddy_exists.php?key=" + PlayerPrefs.GetString("5digitcode");
            WWW localWww = new WWW(URL);

            yield return localWww;
            if (localWww.error == null)
            {
                print("no error");
                buddyexists = JsonUtility.FromJson<jsonbuddyexists>(localWww.text);
                if (buddyexists.buddy_exists == "true")
                {
                    PlayerPrefs.SetString("hasbuddy", "true");
                    buddycode.text = PlayerPrefs.GetString("buddycodetosend");
                }
                else
                {
                    StartCoroutine(buddydeleter());
                    PlayerPrefs.SetString("hasbuddy", "false");
                }
            }
            else
            {
                interneterroratstart();
                print("error using www.");
            }
        }
    }

    /// <summary>
    /// First step of code entry: records whether a friend exists and then always classifies the
    /// code with checkifpatientcode, so "hasbuddy" is set before that step reads it.
    /// </summary>
    public IEnumerator checkifbuddyexists()
    {
        print("checkifbuddyexists " + DateTime.Now);
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            print("connection Error.");
            interneterroratstart();
            //NO INTERNET CONNECTION
        }
        else
        {
            string URL = "https://checklist-cms.example/cms/app_scripts/check_buddy_exists.php?key=" + PlayerPrefs.GetString("5digitcode");
            WWW localWww = new WWW(URL);

            yield return localWww;
            if (localWww.error == null)
            {
                buddyexists = JsonUtility.FromJson<jsonbuddyexists>(localWww.text);
                if (buddyexists.buddy_exists == "true")
                {
                    PlayerPrefs.SetString("hasbuddy", "true");
                }
                else
                {
                    PlayerPrefs.SetString("hasbuddy", "false");
                }
                StartCoroutine(checkifpatientcode());
            }
            else
            {
                interneterroratstart();
                print("error using www.");
            }
        }
    }

    /// <summary>
    /// Starts the 30-day questionnaire timer, then finishes linking by role: a friend registers for
    /// notifications and a patient checks whether a friend has accepted.
    /// </summary>
    public void acceptdisclaimer()
    {
		feedbackbutton.SetActive(true);
		setquestionnairereminder();
        if (PlayerPrefs.GetString("isapatient") == "false")
        {
            print("budddd");
            StartCoroutine(buddyactivated());
        }
        else
        {
            StartCoroutine(hasbuddyacceptedyet());
        }
    }
	


    /// <summary>
    /// Classifies the stored code. "buddy" shows the friend disclaimer and loads the friend
    /// checklist and alert, "patient" shows the patient disclaimer and home screen, and anything
    /// else deletes the code and asks for another ID.
    /// </summary>
    public IEnumerator checkifpatientcode()
    {
        print("checkifpatientcode " + DateTime.Now);
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            print("connection Error.");
            interneterroratstart();
            //NO INTERNET CONNECTION
        }
        else
        {

            string URL = "https://checklist-cms.example/cms/app_scripts/patient_buddy_identifier.php?key=" + PlayerPrefs.GetString("5digitcode");
            WWW localWww = new WWW(URL);
            yield return localWww;
            if (localWww.error == null)
            {
                patientorbuddy = JsonUtility.FromJson<jsonpatientorbuddy>(localWww.text);
                if (patientorbuddy.patient_buddy_identifier == "buddy")
                {
                    print("buddy code");
                    disclaimerfriend.SetActive(true);
                    if (lang == "welsh")
                    {
                        accepttext.text = "derbyn";
                        canceltext.text = "yn ôl";
                    }
                    else
                    {
                        accepttext.text = "accept";
                        canceltext.text = "cancel";
                    }
                    PlayerPrefs.SetString("isapatient", "false");
                    StartCoroutine(setofflinechecklist());
                    StartCoroutine(getlatestalert());
                }
                else if (patientorbuddy.patient_buddy_identifier == "patient")
                {
                    disclaimer.SetActive(true);
                    if (lang == "welsh")
                    {
                        accepttext.text = "derbyn";
                        canceltext.text = "yn ôl";
                    }
                    else
                    {
                        accepttext.text = "accept";
                        canceltext.text = "cancel";
                    }

                    idscreen.SetActive(false);
                    patienthomescreen.SetActive(true);
                    PlayerPrefs.SetString("isapatient", "true");
                    StartCoroutine(setofflinechecklist());
                    // "hasbuddy" was just set by checkifbuddyexists, and it decides whether the
                    // remove controls or the get-code controls appear.
                    if (PlayerPrefs.GetString("hasbuddy") == "true")
                    {
                        patientdeletebuddybits.SetActive(true);
                        patientgetcodebits.SetActive(false);
                        lastgeneratedbuddycode.text = PlayerPrefs.GetString("buddycodetosend");

                    }
                    else
                    {
                        patientdeletebuddybits.SetActive(false);
                        patientgetcodebits.SetActive(true);
                        friendsmsbits.SetActive(false);
                    }

                }
                else
                {
                    PlayerPrefs.DeleteKey("5digitcode");
                    startbutton.SetActive(true);
                    checkingidtext.SetActive(false);
                    anotherid.SetActive(true);
                }
            }
            else
            {
                interneterroratstart();
                print("error using www.");
            }
        }
    }

    /// <summary>
    /// Sends this device's OneSignal id for the friend role. "new" or "replace" notifies the
    /// patient that the link was accepted, and "replace" also shows the replaced-device notice.
    /// </summary>
    public IEnumerator registerbuddyonesignal()
    {
        print("registerbuddyonesignal " + DateTime.Now);
        print("getbuddy");
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            print("connection Error.");
            //NO INTERNET CONNECTION
        }
        else
        {
            print("Internet fine, getting json");
            print("onesig:" + PlayerPrefs.GetString("thisonesignal"));
            string URL = "https://checklist-cms.example/cms/app_scripts/register_buddy_onesignal_id.php?key=" + PlayerPrefs.GetString("5digitcode") + "&onesignal_id=" + PlayerPrefs.GetString("thisonesignal");
            WWW localWww = new WWW(URL);

            yield return localWww;
            if (localWww.error == null)
            {
                print("no error");
                sendbuddyonesignal = JsonUtility.FromJson<jsonsendbuddyonesignal>(localWww.text);

                print(sendbuddyonesignal.buddy_onesignal_id_saved);
                if (sendbuddyonesignal.buddy_onesignal_id_saved == "NOT_A_VALID_PATIENT_KEY")
                {
                    print("not a valid key");
                }
                else if (sendbuddyonesignal.buddy_onesignal_id_saved == "new" || sendbuddyonesignal.buddy_onesignal_id_saved == "replace")
                {
                        print("about TO CALL ONE SIGNAL done");
                     newonesignalcall("Your friend or relative has accepted your link request. Mae eich ffrind wedi derbyn eich cais i gysylltu.");
                    if (sendbuddyonesignal.buddy_onesignal_id_saved == "replace")
                    {
                        newdevicenotice.SetActive(true);
                        if (lang == "welsh")
                        {
                            continuetext2.text = "parhau";
                            friendnoticetext.text = friendnoticestringcym;
                        }
                        else
                        {
                            continuetext2.text = "continue";
                            friendnoticetext.text = friendnoticestringeng;
                        }
                    }

                }
                else if (sendbuddyonesignal.buddy_onesignal_id_saved == "false")
                {
                    print("did not send");
                }
            }
            else
            {
                print("error using www.");
            }
        }
    }

    /// <summary>
    /// Sends this device's OneSignal id for the patient role; every outcome is only logged.
    /// </summary>
    public IEnumerator registerpatientonesignal()
    {
        print("getbuddy");
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            print("connection Error.");
            //NO INTERNET CONNECTION
        }
        else
        {
            print("Internet fine, getting json");

            string URL = "https://checklist-cms.example/cms/app_scripts/register_patient_onesignal_id.php?key=" + PlayerPrefs.GetString("5digitcode") + "&onesignal_id=" + PlayerPrefs.GetString("thisonesignal");
            WWW localWww = new WWW(URL);

            yield return localWww;
            if (localWww.error == null)
            {
print("no error");
				sendpatientonesignal = JsonUtility.FromJson<jsonsendpatientonesignal>(localWww.text);

				if (sendpatientonesignal.patient_onesignal_id_saved == "NOT_A_VALID_PATIENT_KEY")
				{
					print("not a valid key");
				}
				else if (sendpatientonesignal.patient_onesignal_id_saved == "true")
				{
					print("done");
				}
				else if (sendpatientonesignal.patient_onesignal_id_saved == "false")
				{
					print("did not send");
				}
			}
			else
			{
				print("error using www.");
			}
		}

	}

    /// <summary>
    /// Requests a new friend code. It is kept and shown only when this device already has a
    /// OneSignal id, and the patient id is registered at the same time so the friend can reach it.
    /// </summary>
    public IEnumerator getbuddycode()
    {
        print("getbuddy");
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            print("connection Error.");
            interneterroratstart();
            //NO INTERNET CONNECTION
        }
        else
        {
            print("Internet fine, getting json");

            string URL = "https://checklist-cms.example/cms/app_scripts/request_buddy_code.php?key=" + PlayerPrefs.GetString("5digitcode");
            WWW localWww = new WWW(URL);

            yield return localWww;
            if (localWww.error == null)
            {
                print("no error");

                buddyrequest = JsonUtility.FromJson<jsonbuddycode>(localWww.text);

                if (buddyrequest.new_buddy_access_key == "NOT_A_VALID_KEY")
                {
                    print("not a valid key");
                }
                else
                {
                    if (PlayerPrefs.HasKey("thisonesignal"))
                    {
                        StartCoroutine(registerpatientonesignal());
                        buddycodetosend = buddyrequest.new_buddy_access_key;
                        buddycode.text = buddyrequest.new_buddy_access_key;
                        PlayerPrefs.SetString("buddycodetosend", buddycodetosend);
                        friendsmsbits.SetActive(true);
                    }
                    else
                    {
                        print("can't find this device's patient onesignal id");
                    }
                }
            }
            else
            {  
                interneterroratstart();
                print("error using www.");
            }
        }
    }

	
	//offline check
     public IEnumerator setofflinechecklistwithcall()
    {
		// Refreshes the cached patient checklist and, for a patient with an active friend, takes
		// the friend's id from the response and notifies them right away. sendalert calls this
		// after a real alert uploads.
		if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            print("connection Error.");
            //NO INTERNET CONNECTION
        }
        else
        {
            string URL = "https://checklist-cms.example/cms/app_scripts/patient_json_checklist.php?key=" + PlayerPrefs.GetString("5digitcode");

            WWW localWww = new WWW(URL);

            yield return localWww;
            if (localWww.error == null)
            {
                print("no error");
                string rawText = string.Empty + localWww.text;
                contents = JsonUtility.FromJson<jsoncontents>(rawText);
                // The first card's checklist id is stored with the raw JSON so later uploads can
                // send it and Startjson can rebuild the checklist offline.
                checklistid = string.Empty + contents.cards[0].checklist_id;

                PlayerPrefs.SetString("checklistid", checklistid);
                PlayerPrefs.SetString("offlinechecklist", rawText);

                if (PlayerPrefs.GetString("isapatient") == "true" && PlayerPrefs.GetString("buddyactive") == "true")
                {
                    PlayerPrefs.SetString("otheronesignal", contents.buddy_onesignal_id);
                    newonesignalcall(bilingualalert);
                }
                else
                {
                    print("problem with otheronesignal. isapatient=" + PlayerPrefs.GetString("isapatient") + "buddyactive=" + PlayerPrefs.GetString("buddyactive"));
                }

            }
            else
            {
                print("error using www.");

            }
        }
	}

 public IEnumerator setofflinechecklistwithreminder()
    {
        // Refreshes the cached patient checklist and the friend's notification id without
        // notifying the friend.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            print("connection Error.");
            //NO INTERNET CONNECTION
        }
        else
        {
            string URL = "https://checklist-cms.example/cms/app_scripts/patient_json_checklist.php?key=" + PlayerPrefs.GetString("5digitcode");

            WWW localWww = new WWW(URL);

            yield return localWww;
            if (localWww.error == null)
            {
                print("no error");
                string rawText = string.Empty + localWww.text;
                contents = JsonUtility.FromJson<jsoncontents>(rawText);
                checklistid = string.Empty + contents.cards[0].checklist_id;

                PlayerPrefs.SetString("checklistid", checklistid);
                PlayerPrefs.SetString("offlinechecklist", rawText);

                if (PlayerPrefs.GetString("isapatient") == "true" && PlayerPrefs.GetString("buddyactive") == "true")
                {
                    PlayerPrefs.SetString("otheronesignal", contents.buddy_onesignal_id);
                }
                else
                {
                    print("problem with otheronesignal. isapatient=" + PlayerPrefs.GetString("isapatient") + "buddyactive=" + PlayerPrefs.GetString("buddyactive"));
                }

            }
            else
            {
                print("error using www.");

            }
        }

    }

    /// <summary>
    /// Downloads the checklist for the current role, caches the raw JSON and checklist id, takes
    /// the friend's id when linked, parses the reminder time and reschedules reminders.
    /// </summary>
    public IEnumerator setofflinechecklist()
    {
        print("setofflinechecklist " + DateTime.Now);
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            print("connection Error.");
            //NO INTERNET CONNECTION
        }
        else
        {
            print("SETTING OFFLINE CECKLIST");
            string URL;
			if (PlayerPrefs.GetString("isapatient") == "true")
			{
				URL = "https://checklist-cms.example/cms/app_scripts/patient_json_checklist.php?appVersion=" + versionfloat + "&key=" + PlayerPrefs.GetString("5digitcode");
				
			}
			else
			{

                // Friend devices show the checklist at three-quarter scale; populatebuttons
                // applies the same scale again after laying out buttons.
                checklisttoshrink.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
                URL = "https://checklist-cms.example/cms/app_scripts/buddy_json_checklist.php?appVersion=" + versionfloat + "&key=" + PlayerPrefs.GetString("5digitcode");
            }
            
            
            
            
            WWW localWww = new WWW(URL);

            yield return localWww;
            if (localWww.error == null)
            {
                print("no error");
                string rawText = string.Empty + localWww.text;
                contents = JsonUtility.FromJson<jsoncontents>(rawText);
                checklistid = string.Empty + contents.cards[0].checklist_id;

                PlayerPrefs.SetString("checklistid", checklistid);
                PlayerPrefs.SetString("offlinechecklist", rawText);

                if (PlayerPrefs.GetString("isapatient") == "true" && PlayerPrefs.GetString("buddyactive") == "true")
                {
                    print("isapatient and buddyactive");
                    PlayerPrefs.SetString("otheronesignal", contents.buddy_onesignal_id);
                }
                else
                {
                    print("problem with otheronesignal. isapatient=" + PlayerPrefs.GetString("isapatient") + "buddyactive=" + PlayerPrefs.GetString("buddyactive"));
                }
				alarmhour = 0;
				// The reminder time is read as "HH:MM": for "09:30" the hour text is "09" and the
				// minute text "30", giving 9 and 30. Text that fails to parse becomes 0.
				string tstring = string.Empty + contents.reminders[0].time.Substring(0, 2);
				string tminstring = string.Empty + contents.reminders[0].time.Substring(3, 2);
				alarmhour = Int32.TryParse(tstring, out alarmhour) ? alarmhour : 0;
				alarmmin = Int32.TryParse(tminstring, out alarmmin) ? alarmmin : 0;
                if (alarmhour == 0)
                {
                    alarmbroken = true;
                }
                else
                {
                    alarmbroken = false;
                }
                StartCoroutine(allinonereminder());

            }
            else
            {
                // A failed download marks the alarm unusable so the reminder code schedules
                // nothing from stale values.
                alarmbroken = true;
                print("error using www.");

            }
        }

    }

    /// <summary>
    /// Opens a checklist run from the in-memory checklist, or from the cached JSON when nothing is
    /// loaded. It hides the home screens and shows the fifth card in the list as the entry card.
    /// </summary>
    public void Startjson()
    {
print("startjson " + DateTime.Now);

        string rawText = PlayerPrefs.GetString("offlinechecklist");
        if (contents.cards.Count == 0)
        {
            contents = JsonUtility.FromJson<jsoncontents>(rawText);
        }

		// The first card carries the care-team and out-of-hours numbers used later by the
		// alert-card call buttons.
		normalhoursnum = contents.cards[0].care_team_no;
		outofhoursnum = contents.cards[0].out_of_hours_no;


		friendhomescreen.SetActive(false);
        patienthomescreen.SetActive(false);
		feedbackbutton.SetActive(false);

		startimage.SetActive(false);
        behalftext.SetActive(true);

        resetbutn.SetActive(false);

        checklisttoshrink.gameObject.SetActive(true);

        if(lang == "welsh")
        {
            logob_en.SetActive(false);
            logob_cy.SetActive(true);
        }
        else
        {
            logob_en.SetActive(true);
            logob_cy.SetActive(false);
        }



        // The entry card is made current without being pushed onto the back stack, so pressing
        // back on it returns home.
        oldcard = contents.cards[4];
        showcard(contents.cards[4]);
    }

    /// <summary>
    /// The friend button's label acts as its state: "remove friend" in either language deletes the
    /// link, and any other label texts the code again.
    /// </summary>
    public void removebuddy()
    {
        if (friendpend.text == "remove friend" || friendpend.text == "dileu ffrind")
        {
            StartCoroutine(buddydeleter());
        }
        else
        {
            buddycodetosend = PlayerPrefs.GetString("buddycodetosend");


            sendsms();
        }
    }
	
	/// <summary>
	/// Stores a point 30 days from now as a culture-formatted string. OnApplicationFocus opens the
	/// questionnaire once that point passes and sets a new one.
	/// </summary>
	private void setquestionnairereminder()
	{
		DateTime start = DateTime.Now;
		DateTime questtime = start.AddDays(30);
        PlayerPrefs.SetString("questiontime", string.Empty+questtime);
	}
	
    /// <summary>
    /// Schedules this device's reminder at the reminder time today, or tomorrow if that time has
    /// passed or today's checklist is done. For an 8:15 reminder checked at 9:00, it goes to
    /// tomorrow at 8:15.
    /// </summary>
    private void setlocalreminder()
    {
        if (!alarmbroken)
        {
            if (alarmhour != 0)
            {
                DateTime start = DateTime.Now;
                DateTime end = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, alarmhour, alarmmin, 00);

                // A positive result means now is later than today's reminder time.
                int result = DateTime.Compare(start, end);

                PlayerPrefs.SetInt("alarmhour", alarmhour);
                PlayerPrefs.SetInt("alarmminute", alarmmin);


                todayisdone = Convert.ToDateTime(PlayerPrefs.GetString("todayisdone"));
                if (result > 0 || todayisdone.Day == DateTime.Now.Day)
                {
                    end = end.AddDays(1);
                }

                StartCoroutine(allinoneandroidreminder(end));




                print("******* NEXT LOCAL REMINDER AT " + end);



            }
        }

    }



    /// <summary>
    /// Regaining focus rechecks the friend link, may open the questionnaire, retries every backlog
    /// and refreshes the checklist outside a run. Losing focus during a checklist uploads the path
    /// so far.
    /// </summary>
    public void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            StartCoroutine(justcheckifbuddyexists());
			
			if (PlayerPrefs.HasKey("questiontime"))
			{
				DateTime start = DateTime.Now;
				DateTime end = Convert.ToDateTime(PlayerPrefs.GetString("questiontime"));
				int result = DateTime.Compare(start, end);

				if (result > 0)
				{
					questcanvas.SetActive(true);
                    setquestionnairereminder();
				}
			}
			
			
			
			

            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                print("still no interwebs");

            }
            else
            {
                if (PlayerPrefs.HasKey("buddyalertbacklog"))
                {
                    // A queued friend alert is posted again; newonesignalcall clears the key
                    // before it posts.
                    newonesignalcall(PlayerPrefs.GetString("buddyalertbacklog"));
                }
                if (PlayerPrefs.HasKey("questbacklog"))
                {
                    print("backlog of quest here, sending again");
                    // The coroutine field is reused for each retry, but all started coroutines
                    // keep running independently.
                    coroutine = sendquest(PlayerPrefs.GetString("questbacklog"), Convert.ToDateTime(PlayerPrefs.GetString("questtimestamp")));
                    StartCoroutine(coroutine);
                }
                if (PlayerPrefs.HasKey("csvbacklog"))
                {
                    print("backlog of csv here, sending again");
                    coroutine = sendcsv(PlayerPrefs.GetString("csvbacklog"), Convert.ToDateTime(PlayerPrefs.GetString("csvtimestamp")));
                    StartCoroutine(coroutine);
                }
                if (PlayerPrefs.HasKey("alertbacklog"))
                {
                    coroutine = sendalert(PlayerPrefs.GetString("alertbacklog"), Convert.ToDateTime(PlayerPrefs.GetString("stampbacklog")), PlayerPrefs.GetString("thecardid"));
                    StartCoroutine(coroutine);
                }
                // The checklist is refreshed only when no run is on screen, so cards in use are
                // not swapped out mid-checklist.
                if (idEntered() && !checklisttoshrink.gameObject.activeSelf)
                {
                    StartCoroutine(setofflinechecklist());
                }
                
            }

        }
        else
        {
            if (checklisttoshrink.gameObject.activeSelf)
            {
                // An interrupted run still reports the steps taken; sendcsv stores it as a backlog
                // if there is no network.
                StartCoroutine(sendcsv(patientpath, DateTime.Now));

            }

        }
    }
    /// <summary>
    /// Posts a notification to the friend's stored id, scheduled one second ahead. The friend
    /// backlog key is removed before posting, so a failed post is not queued again, and offline
    /// calls send nothing.
    /// </summary>
    public void newonesignalcall(string alertstring)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {

        }
        else
        {
            if (PlayerPrefs.HasKey("buddyalertbacklog"))
            {
                PlayerPrefs.DeleteKey("buddyalertbacklog");
            }
            string playerid = PlayerPrefs.GetString("otheronesignal");

                Dictionary<string, object> notification = new Dictionary<string, object>();

                notification["contents"] = new Dictionary<string, string>() {
                            {"en", alertstring}
                        };
                notification["include_player_ids"] = new List<string>() { playerid };
                notification["send_after"] = System.DateTime.Now.ToUniversalTime().AddSeconds(1).ToString("U");

                OneSignal.PostNotification(notification, (responseSuccess) =>
                {
                    oneSignalDebugMessage = "Notification posted successful! .\n" + Json.Serialize(responseSuccess);
                }, (responseFailure) =>
                {
                    oneSignalDebugMessage = "Notification failed to post:\n" + Json.Serialize(responseFailure);
                }
                );

            }
    }



    /// <summary>
    /// Posts the local reminder text to this device at the given time. On success it stores the new
    /// id and deletes other scheduled reminders with the same text for this device; failure is
    /// ignored.
    /// </summary>
    public void androidreminder(DateTime alarmtime)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {

        }
        else
        {
            string playerid = PlayerPrefs.GetString("thisonesignal");

            Dictionary<string, object> notification = new Dictionary<string, object>();

            notification["contents"] = new Dictionary<string, string>() {
                            {"en", localremindertext}
            };

            notification["include_player_ids"] = new List<string>() { playerid };
            // The send time is converted to UTC and written with the "U" format.
            notification["send_after"] = alarmtime.ToUniversalTime().ToString("U");


            OneSignal.PostNotification(notification, (responseSuccess) =>
             {
                 onesignalsuccess id = JsonUtility.FromJson<onesignalsuccess>(Json.Serialize(responseSuccess));
                 PlayerPrefs.SetString("androidreminderid", id.id);
                 StartCoroutine(removeallscheduledreminders(playerid, id.id));


             }, (responseFailure) =>
             {
             }
             );
        }
    }


    /// <summary>
    /// Posts the lateness reminder to the friend's device at the given time, storing its id for the
    /// next deletion. Success and failure both then schedule this device's own reminder.
    /// </summary>
    public void onesignalreminder(string alertstring, DateTime alarmtime)
    {

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {

        }
        else
        {
            print("newone signal reminder:" + alertstring);

            string playerid = PlayerPrefs.GetString("otheronesignal");
            Dictionary<string, object> notification = new Dictionary<string, object>();

            notification["contents"] = new Dictionary<string, string>() {
                            {"en", alertstring}
            };

            notification["include_player_ids"] = new List<string>() { playerid };
            notification["send_after"] = alarmtime.ToUniversalTime().ToString("U");

            OneSignal.PostNotification(notification, (responseSuccess) =>
             {
                 onesignalsuccess id = JsonUtility.FromJson<onesignalsuccess>(Json.Serialize(responseSuccess));
                 PlayerPrefs.SetString("reminderid", id.id);
                 setlocalreminder();



             }, (responseFailure) =>
             {
                 setlocalreminder();
             }
             );
        }
    }


    /// <summary>
    /// Handles a choice button by its type: call buttons dial and upload the path, "end" uploads
    /// and resets, "direct" follows a link, "nondirect" toggles a multi-select item, and "switcher"
    /// leaves a multi-select card.
    /// </summary>
    public void buttonpressed(string buttontext, string buttontype, string linktoid, string phonenum)
    {

        
        // Any press with a real link, including alert buttons whose link is null, pushes the
        // current card for back navigation; toggling a multi-select item does not.
        if (linktoid != "0" && buttontype != "nondirect")
        {
            //back button
            backbuttoncard.Add(oldcard);
            print("adding to the list :" + oldcard.name);
        }

        {
            if (buttontype == "callred")
            {
                {
                    print("should call " + phonenum);
                    // Each path entry ends with a comma, matching the comma-separated layout that
                    // sendcsv uploads.
                    patientpath = patientpath + "button press(call - emergency),";
                    Application.OpenURL("tel:" + phonenum);
                    StartCoroutine(sendcsv(patientpath, DateTime.Now));
                }
            }
            else if (buttontype == "callamber")
            {
                
                    print("should call " + phonenum);
					patientpath = patientpath + "button press(call - care team),";
                // Spaces are removed so the tel: URL contains only the number as dialled.
                phonenum = phonenum.Replace(" ", string.Empty);
                    Application.OpenURL("tel:" + phonenum);
                    StartCoroutine(sendcsv(patientpath, DateTime.Now));
                
            }
            else if (buttontype == "end")
            {
                patientpath = patientpath + "return to menu";
                StartCoroutine(sendcsv(patientpath, DateTime.Now));

                resetapp();
            }
            else if (buttontype == "direct")
            {
                // A direct button without a link ends the run by returning home.
                if (linktoid == null)
                {
                    resetapp();
                }
                else
                {
                    // Commas in the label become dashes so they cannot split the path entry.
                    buttontext = buttontext.Replace(",", "-");
                    patientpath = patientpath + buttontext + ",";


                    // If no card has the linked id, nothing new is shown and the old card's
                    // buttons stay.
                    foreach (localcards l in contents.cards)
                    {
                        if (l.overall_card_id == linktoid)
                        {
                            oldcard = l;
                            showcard(l);
                            break;
                        }

                    }
                }
            }
            else if (buttontype == "nondirect")
            {

                // Selection is read from each button's Image colour being exactly Color.green. The
                // last created button, which is the "none of these" switcher, is relabelled
                // "continue" once anything is selected.
                buttons = GameObject.FindGameObjectsWithTag("button");
                selectedcount = 0;
                print("selectedcoont:" + selectedcount);
                foreach (GameObject b in buttons)
                {
                    if (b.GetComponent<Image>().color == Color.green)
                    {
                        selectedcount++;
                    }
                }
                if (selectedcount > 0)
                {
                    if (lang == "english")
                    {
                        choiceinstance.GetComponent<buttonpress>().label.text = "continue";
                    }
                    else
                    {
                        choiceinstance.GetComponent<buttonpress>().label.text = "parhau";
                    }
                }
                else
                {
                    if (lang == "english")
                    {
                        choiceinstance.GetComponent<buttonpress>().label.text = "none of these";
                    }
                    else
                    {
                        choiceinstance.GetComponent<buttonpress>().label.text = "dim o'r rhain";
                    }
                }
               
            }
            else if (buttontype == "switcher")
            {
                // With selections, appends "A+B+continue," to the path, queues the selected links
                // and shows the first one. For example, links 12 and 15 show card 12 and leave 15
                // for the next top-level card.
                print("switcher");
                if (selectedcount > 0)
                {

                    buttons = GameObject.FindGameObjectsWithTag("button");
                    int i = 0;
                    print("a");
                    foreach (GameObject b in buttons)
                    {
                        if (b.GetComponent<Image>().color == Color.green)
                        {
                            string bn = string.Empty + b.GetComponent<buttonpress>().buttontext;
                            patientpath = patientpath + bn + "+";
                            // Inserting by position puts the new links ahead of any still queued:
                            // with 20 already queued, selecting 12 and 15 gives 12, 15, 20.
                            linktos.Insert(i, b.GetComponent<buttonpress>().linktoid);
                            i++;
                        }
                    }

                    patientpath = patientpath + choiceinstance.GetComponent<buttonpress>().label.text + ",";
                    foreach (localcards l in contents.cards)
                    {
                        if (l.overall_card_id == linktos[0])


                        {
                            selectedcount = 0;
                            linktos.RemoveAt(0);
                            oldcard = l;
                            showcard(l);
                            break;
                        }

                    }
                }
                else
                {
                    // With nothing selected the switcher acts like a direct button and follows the
                    // card's own link.
                    patientpath = patientpath + buttontext + ",";
                    
                    print("b");
                    print(linktoid);
                    foreach (localcards l in contents.cards)
                    {
                        if (l.overall_card_id == linktoid)
                        {
                            oldcard = l;
                            showcard(l);
                            break;
                        }

                    }
                }

            }

        }
    }












	/// <summary>
	/// Spawns a normal-hours or out-of-hours call button with a translated sub-label. The phone
	/// number is the main label and also the number dialled.
	/// </summary>
	private void createbuttonhours(bool outofhours, float buttonypos, string label, string buttontype, string linktoid)
	{
		if (outofhours == true)
		{
			choiceinstance = Instantiate(outofhoursbutton);
            if (lang == "welsh")
            {
                choiceinstance.transform.GetChild(1).GetComponent<Text>().text = "Tu allan i oriau";
            }
            else
            {
                choiceinstance.transform.GetChild(1).GetComponent<Text>().text = "Out of hours";
            }
		}
		else
		{
			choiceinstance = Instantiate(normalhoursbutton);
            if (lang == "welsh")
            {
                choiceinstance.transform.GetChild(1).GetComponent<Text>().text = "Oriau arferol";
            }
            else
            {
                choiceinstance.transform.GetChild(1).GetComponent<Text>().text = "Normal office hours";
            }
		}
				choiceinstance.GetComponent<buttonpress>().buttontype = buttontype;
        choiceinstance.GetComponent<buttonpress>().linktoid = linktoid;
        choiceinstance.GetComponent<buttonpress>().buttontext = label;

        // A link id of "0" gets a fixed label instead of the supplied text.
        if (linktoid == "0")
        {
            choiceinstance.GetComponent<buttonpress>().label.text = "link to card in cms";
        }
        else
        {
            choiceinstance.GetComponent<buttonpress>().label.text = label;
        }

        choiceinstance.GetComponent<buttonpress>().phonenum = label;
        choiceinstance.GetComponent<buttonpress>().label.color = bgimage.color;
        choiceinstance.transform.parent = checklistforparenting;
        // Buttons are scaled by the screen ratio, and on screens wider than 0.6 of their height
        // their height is squashed a further 15%.
        choiceinstance.transform.localScale = choiceinstance.transform.localScale * phonescreenratio;
		if (screenwidthoverheight > 0.6f)
		{
			print("ipone4");
			choiceinstance.transform.localScale = new Vector3(choiceinstance.transform.localScale.x, choiceinstance.transform.localScale.y * 0.85f, choiceinstance.transform.localScale.z);
		}
        // The position is given in screen pixels, centred horizontally at the computed height.
        choiceinstance.transform.position = new Vector3(Screen.width / 2, buttonypos, 0);
	}
    private void createbutton(float buttonypos, string label, string buttontype, string linktoid)
    {
        


        choiceinstance = Instantiate(thechoicebutton);
        choiceinstance.GetComponent<buttonpress>().buttontype = buttontype;
        choiceinstance.GetComponent<buttonpress>().linktoid = linktoid;
        choiceinstance.GetComponent<buttonpress>().buttontext = label;

        if (linktoid == "0")
        {
            choiceinstance.GetComponent<buttonpress>().label.text = "link to card in cms";
        }
        else
        {
            choiceinstance.GetComponent<buttonpress>().label.text = label;
        }

        choiceinstance.GetComponent<buttonpress>().phonenum = label;
        choiceinstance.GetComponent<buttonpress>().label.color = bgimage.color;
        choiceinstance.transform.parent = checklistforparenting;
        choiceinstance.transform.localScale = choiceinstance.transform.localScale * phonescreenratio;
        if (screenwidthoverheight > 0.6f)
		{
			print("ipone4");
			choiceinstance.transform.localScale = new Vector3(choiceinstance.transform.localScale.x, choiceinstance.transform.localScale.y*0.85f, choiceinstance.transform.localScale.z);
		}
        
        choiceinstance.transform.position = new Vector3(Screen.width / 2, buttonypos, 0);
    }

    /// <summary>
    /// Lays out the current card's buttons below the question text. Spacing is the button height
    /// times its scale and the screen ratio, with a small extra gap of 20% of that, or 7.5% on
    /// wider screens.
    /// </summary>
    private void populatebuttons(localcards card)
    {
        checklisttoshrink.transform.localScale = new Vector3(1, 1, 1);

        // For example, a button height of 100 at scale 1 with ratio 1.5 gives a gap of 150 and an
        // extra 30, so choices sit at ypos, ypos - 180, ypos - 360.
        ypos = questiontext.gameObject.transform.position.y - questionobject.sizeDelta.y * questionobject.localScale.y * phonescreenratio;
        float gapsize = butnforheight.sizeDelta.y * butnforheight.localScale.y * phonescreenratio;
        float littlesize = gapsize*0.2f;
		if (screenwidthoverheight > 0.6f)
		{
			littlesize = gapsize*0.075f;
		}
        if (card.type == "alert")
        {
            selectall.SetActive(false);
            print("ALERT TYPE");
            if (card.alert_type == "major_alert")
            {
                print("major yo");
                // On alert cards the end button sits at a fixed 1.4 gaps above the bottom of the
                // screen, whatever the length of the text above it.
                createbutton(ypos - (gapsize), "999", "callred", null);
                createbutton(gapsize * 1.4f, "end", "end", null);
            }
            else if (card.alert_type == "red_alert")
            {
                //add off hours too if it exists
                createbuttonhours(false, ypos - (gapsize), normalhoursnum, "callamber", null);
                if (outofhoursnum == string.Empty || outofhoursnum == " ")
                {

                }
                else
                {

                    // The out-of-hours button is added only when a number exists, 2.75 gaps below
                    // the question area.
                    createbuttonhours(true, ypos - (2.75f * gapsize), outofhoursnum, "callamber", null);
                }
                createbutton(gapsize * 1.4f, "end", "end", null);
            }
            else if (card.alert_type == "amber_alert")
            {
                //generate a call care team branch if it exists
                createbuttonhours(false, ypos - (gapsize), normalhoursnum, "callamber", null);
                if (outofhoursnum == string.Empty || outofhoursnum == " ")
                {

                }
                else
                {

                    createbuttonhours(true, ypos - (2.75f * gapsize), outofhoursnum, "callamber", null);
                }

                if(lang == "english")
                {
                    createbutton(gapsize * 1.4f, "end", "end", null);
                }
                else
                {
                    createbutton(gapsize * 1.4f, "dychwelyd", "end", null);
                }
                
            }
            else if (card.alert_type == "no_alert")
            {
                if (lang == "english")
                {
                    createbutton(gapsize * 1.4f, "end", "end", null);
                }
                else
                {
                    createbutton(gapsize * 1.4f, "dychwelyd", "end", null);
                }

            }
        }
        else if (card.type == "info")
        {
            if (lang == "english")
            {
                createbutton(ypos, "continue", "direct", card.link_to);
            }
            else
            {
                createbutton(ypos, "parhau", "direct", card.link_to);
            }

            
            selectall.SetActive(false);
        }
        else if (card.type == "multiple")
        {
            if (screenwidthoverheight < 0.6f)
            {
                ypos = ypos - gapsize;
            }
            
            // A tick-all card builds toggle buttons, then a "None of these" switcher at one gap
            // plus the extra space above the bottom with the select-all header half a gap above
            // it. Being created last makes the switcher the button that "nondirect" presses
            // relabel.
            if (card.choose_all_tickbox == "1")
            {
                selectedcount = 0;
                foreach (choices b in card.choices)
                {

                    if(lang == "english")
                    {
                        createbutton(ypos, b.choice, "nondirect", b.link_to);
                    }
                    else
                    {
                        createbutton(ypos, b.choice_cym, "nondirect", b.link_to);
                    }
                    


                    ypos = ypos - gapsize - littlesize;
                   
                }
                float selecty = ypos + (gapsize + littlesize);
                ypos = gapsize + littlesize;
                
                selecty = ypos + (gapsize / 2);
                selectall.transform.position = new Vector3(selectall.transform.position.x, selecty, 0);
                selectall.SetActive(true);
                //add none of the above button
                

                if (lang == "english")
                {
                    createbutton(ypos, "None of these", "switcher", card.link_to);
                }
                else
                {
                    createbutton(ypos, "Dim o'r rhain", "switcher", card.link_to);
                }
            }
            else
            {
                selectall.SetActive(false);
                foreach (choices b in card.choices)
                {
                    if (lang == "english")
                    {
                        createbutton(ypos, b.choice, "direct", b.link_to);

                    }
                    else
                    {
                        createbutton(ypos, b.choice_cym, "direct", b.link_to);
                    }
                    ypos = ypos - gapsize - littlesize;
                }
            }
        }
        else if (card.type == "boolean")
        {
            selectall.SetActive(false);
            ypos = ypos - gapsize;
            foreach (choices b in card.choices)
            {

                if (lang == "english")
                {
                    createbutton(ypos, b.choice, "direct", b.link_to);
                }
                else
                {
                    
                        createbutton(ypos, b.choice_cym, "direct", b.link_to);
                }
                ypos = ypos - gapsize - littlesize;
            }
			
        }
    // The shrink is applied after layout because this method first restores full scale for
    // measuring.
    if(PlayerPrefs.GetString("isapatient") == "false")
        {
            checklisttoshrink.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
        }
    }


    void results(string id, string alerttype, string cardid)
    {

        Hashtable mystuff = new Hashtable();
        mystuff.Add("patient_hospital_id", id);
        mystuff.Add("timestamp", DateTime.Now);
        mystuff.Add("alert_type", alerttype);
        mystuff.Add("overall_card_id", cardid);
    }

    /// <summary>
    /// SetAsLastSibling draws the info box above its siblings.
    /// </summary>
    public void moreinfo()
    {
        infobox.SetActive(true);
        infobox.transform.SetAsLastSibling();

    }

    public void closeinfo()
    {
        infobox.SetActive(false);
    }

    /// <summary>
    /// Shows a card after destroying the previous buttons. A top-level card reached going forward
    /// with links queued is skipped in favour of the first queued link. Otherwise the card is
    /// rendered, and alert cards also record completion, upload and send the alert.
    /// </summary>
    void showcard(localcards card)
    {
        switched = false;
        buttons = GameObject.FindGameObjectsWithTag("button");
        foreach (GameObject b in buttons)
        {
            Destroy(b);
        }
        if (linktos.Count > 0 && card.level == "top" && !backing)
        {
            foreach (localcards l in contents.cards)
            {
                if (l.overall_card_id == linktos[0])
                {
                    linktos.RemoveAt(0);
                    oldcard = l;
                    showcard(l);
                    break;
                }

            }
        }
        else
        {
            backing = false;

            if (card.type == "alert")
            {

                // Completion is recorded before rescheduling so the reminder code moves today's
                // reminders to tomorrow.
                todayisdone = DateTime.Now;
                PlayerPrefs.SetString("todayisdone", string.Empty + todayisdone);
                StartCoroutine(allinonereminder());

                string alerttype = string.Empty;


                // The alert type is put both before and after the path. For example, "Q1:yes,Q2:"
                // with red_alert becomes "red_alert,Q1:yes,Q2:red_alert:".
                patientpath = card.alert_type + "," + patientpath + card.alert_type + ":";
                print("HWN:" + patientpath);

                StartCoroutine(sendcsv(patientpath, DateTime.Now));
                infobutton.SetActive(false);
                if (card.alert_type == "no_alert")
                {
                    alerttype = "none";
                    endimage.SetActive(true);
                    bgimage.color = greencolor;
                }
                else if (card.alert_type == "amber_alert")
                {
                    alerttype = "amber";
                    bgimage.color = ambercolor;
                }
                else if (card.alert_type == "red_alert")
                {
                    alerttype = "red";
                    bgimage.color = redcolor;
                }
                else if (card.alert_type == "major_alert")
                {
                    alerttype = "major";
                    bgimage.color = majorcolor;
                }

                // The alert carries the card id from the top of the back stack, so the stack must
                // be non-empty whenever an alert card is shown.
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    //NO INTERNET CONNECTION
                    offlinecmsalert(alerttype, DateTime.Now, backbuttoncard[backbuttoncard.Count - 1].overall_card_id);
                }
                else
                {
                    print("RIDDLE***********************");
                    print(DateTime.Now);
                    coroutine = sendalert(alerttype, DateTime.Now, backbuttoncard[backbuttoncard.Count - 1].overall_card_id);
                    StartCoroutine(coroutine);
                }
                if (lang == "english")
                {
                    questiontext.text = card.custom_text_1 + "\n\n" + card.custom_text_2;
                }
                else
                {
                    questiontext.text = card.custom_text_1_cym + "\n\n" + card.custom_text_2_cym;
                }
            }
            else
            {
                print("card.more_info info is:" + card.more_info);
                if (card.more_info == string.Empty)
                {
                    infobutton.SetActive(false);
                }
                else
                {
                    infobutton.SetActive(true);

                }


                // Card names have commas replaced and end with ":", so a button label appended
                // after them reads "name:label,".
                string pname = card.name.Replace(",", "-");

                patientpath = patientpath + pname + ":";



                if (lang == "english")
                {
                    infotext.text = card.more_info;
                }
                else
                {
                    infotext.text = card.more_info_cym;
                }

                if (card.type == "info")
                {
                    if (lang == "english")
                    {
                        questiontext.text = card.text;
                    }
                    else
                    {
                        questiontext.text = card.text_cym;
                    }
                }
                else
                {
                    if (lang == "english")
                    {
                        questiontext.text = card.question;
                    }
                    else
                    {
                        questiontext.text = card.question_cym;
                    }
                }

                Color newCol;
                // A colour string that fails to parse leaves the previous background colour.
                if (ColorUtility.TryParseHtmlString(card.color, out newCol))
                {
                    bgimage.color = newCol;
                }

            }


            // Buttons are built last, after the text and colours for this card are set.
            populatebuttons(card);
        }

    }
}
