/*
 * Checks the rules the jobs rest on, one test at a time, through the same device base: a scene per
 * device and the server's recorded data. The tests cover code checks, tick-all checklists, back
 * and info, alert colours and buttons, the friend's home states, Welsh text, offline behaviour,
 * feedback and reminders. Several tests edit the server's checklist before starting a device so
 * the app loads the changed content.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

// the rules that the jobs rest on
public class rules : device
{
    /// <summary>
    /// An unknown code and an empty code are refused in the same way.
    /// </summary>
    [Theory]
    [InlineData("99999")]
    [InlineData("")]
    public void a_wrong_or_empty_code_asks_for_a_valid_id(string code)
    {
        start("patient");
        string screen = run("type " + code, "tap startbutton");
        Assert.Contains("[idscreen logo_en]", screen);
        Assert.Contains("anotheridtext: please enter a valid ID", screen);
        Assert.Contains("starttxt: Start", screen);
        // The checking text is gone once the frames have settled.
        Assert.DoesNotContain("checkingidtext", screen);
        Assert.False(PlayerPrefs.HasKey("5digitcode"));
    }

    [Fact]
    public void a_friend_code_shows_the_friend_disclaimer_then_friend_home_and_a_second_device_the_new_device_notice()
    {
        start("patient");
        run("type 11111", "tap startbutton", "tap acceptbutn", "tap taphere", "tap sendcode");
        string code = server.patients["11111"].buddy;
        start("friend");
        // A friend code leads to friend home with the friend disclaimer on top.
        Assert.Contains("[friendhomescreen disclaimerfriend logo_en]", run("type " + code, "tap startbutton"));
        Assert.Contains("[friendhomescreen logo_en]", run("tap acceptbutn2"));
        // A third device takes over the same code: after accepting it shows the new-device notice,
        // and the server then holds this device's id.
        start("newfriend");
        string screen = run("type " + code, "tap startbutton", "tap acceptbutn2");
        Assert.Contains("[friendhomescreen newdevicenotice logo_en]", screen);
        Assert.Contains("friendnoticetext: This friend code was in use on another device.", screen);
        Assert.Contains("[friendhomescreen logo_en]", run("tap continuetext2"));
        Assert.Equal(PlayerPrefs.GetString("thisonesignal"), server.patients["11111"].buddyonesignal);
    }

    [Fact]
    public void tick_all_follows_each_ticked_link_in_turn_then_the_top_card()
    {
        start("patient");
        run("type 11111", "tap startbutton", "tap acceptbutn", "tap dochecklist", "choose 1");
        // Yes leads to the symptoms card, whose third button is "None of these".
        Assert.Contains("3. None of these #FFFFFF", run("choose 1"));
        string screen = run("choose 1");
        // A ticked item turns green and a continue button takes the third place.
        Assert.Contains("1. Fever #00FF00", screen);
        Assert.Contains("3. continue", screen);
        // Tapping the first item again unticks it, and the third button changes back.
        Assert.Contains("3. none of these", run("choose 1"));
        // Fever and Cough are ticked, then continue is chosen; their linked cards follow in tick
        // order and the pain card comes after them.
        screen = run("choose 1", "choose 2", "choose 3");
        Assert.Contains("questiontext: Is your temperature above 38C?", screen);
        Assert.Contains("questiontext: Drink plenty of water for your cough.", run("choose 2"));
        Assert.Contains("questiontext: How is your pain?", run("choose 1"));
        run("choose 1");
        // The ticks are joined with "+" in the csv, followed by each linked card's answer.
        Assert.Equal("no_alert,Welcome:continue,Feeling:Yes,Symptoms:Fever+Cough+continue,Fever:No,Cough:continue,Pain:None,no_alert:", server.checklists.Single()["csv"].ToString());
    }

    [Fact]
    public void back_shows_the_previous_card_or_home_and_more_info_the_cards_more_info()
    {
        start("patient");
        run("type 11111", "tap startbutton", "tap acceptbutn", "tap dochecklist");
        // More info opens infobox over the checklist; tapping its text climbs to infobox's close
        // handler.
        string screen = run("tap infobutton");
        Assert.Contains("[checklisttoshrink infobox logo_en]", screen);
        Assert.Contains("infotext: Answer each question about how you feel today.", screen);
        Assert.Contains("[checklisttoshrink logo_en]", run("tap infotext"));
        Assert.DoesNotContain("infobutton", run("choose 1"));
        // Back returns to the previous card, and from the first card back returns home.
        Assert.Contains("questiontext: Let's do today's checklist.", run("tap backbutton"));
        Assert.Contains("[patienthomescreen logo_en]", run("tap backbutton"));
    }

    [Theory]
    [InlineData("choose 1,choose 3,choose 1", "#5EA04C", "Thank you. You have no alerts today. /  / See you tomorrow.", "1. end #FFFFFF\n")]
    [InlineData("choose 2", "#D78D23", "Please call your care team today. /  / Tell them how you feel.", "1. 01632 960123 / Normal office hours #FFFFFF\n  2. 111 / Out of hours #FFFFFF\n  3. end")]
    [InlineData("choose 1,choose 1,choose 3,choose 1", "#CD390B", "Call your care team now. /  / Out of hours, call 111.", "1. 01632 960123 / Normal office hours #FFFFFF\n  2. 111 / Out of hours #FFFFFF\n  3. end")]
    public void each_alert_has_its_colour_texts_and_call_buttons(string path, string colour, string texts, string buttons)
    {
        start("patient");
        run("type 11111", "tap startbutton", "tap acceptbutn", "tap dochecklist", "choose 1");
        string screen = run(path.Split(','));
        Assert.Contains("bgimage: " + colour, screen);
        Assert.Contains("questiontext: " + texts, screen);
        Assert.Contains(buttons, screen);
        // The end image is shown only for the green result.
        Assert.Equal(colour == "#5EA04C", phone.app.endimage.activeSelf);
        // When there is a phone number the first button calls it; otherwise it is end and returns
        // home.
        Assert.Contains(buttons.Contains("01632") ? "phone opens tel:01632960123" : "[patienthomescreen", run("choose 1"));
    }

    [Fact]
    public void without_an_out_of_hours_number_there_is_no_out_of_hours_button()
    {
        server.checklist["cards"][0]["out_of_hours_no"] = string.Empty;
        start("patient");
        string screen = run("type 11111", "tap startbutton", "tap acceptbutn", "tap dochecklist", "choose 1", "choose 2");
        // With an empty out-of-hours number, end moves up to button 2.
        Assert.Contains("1. 01632 960123 / Normal office hours #FFFFFF\n  2. end #FFFFFF\n", screen);
    }

    [Fact]
    public void only_an_alert_tells_the_friend()
    {
        pair();
        start("patient");
        // This path ends with alert type "none", which sends the friend nothing.
        run("tap dochecklist", "choose 1", "choose 1", "choose 3", "choose 1");
        Assert.Equal("none", server.alerts.Single()["alert_type"].ToString());
        Assert.Empty(sent("Your friend or relative has had an alert"));
    }

    [Fact]
    public void the_friends_home_says_due_today_late_and_disconnected()
    {
        pair();
        // A red alert from yesterday is put straight into the server's list.
        server.alerts.Add(new JsonObject { ["patient"] = "11111", ["alert_type"] = "red", ["timestamp"] = DateTime.Now.AddDays(-1).ToString() });
        server.checklist["reminders"][0]["time"] = "23:30";
        start("friend");
        string screen = run("wait 11");
        Assert.Contains("alertbar1a: #CD390B", screen);
        // With today's checklist not yet due, the second bar is transparent and says "today".
        Assert.Contains("alertbar1b: #00000000\nalerttext1b: Your friend or relative is due to complete another checklist  today.", screen);
        // Only after 02:00 does a 01:00 reminder make the patient more than an hour late, so
        // earlier in the night this step is skipped.
        if (DateTime.Now.Hour >= 2)
        {
            server.checklist["reminders"][0]["time"] = "01:00";
            screen = run("focus", "wait 11");
            Assert.Contains("alertbar1b: #CD390B\nalerttext1b: Could you ask your friend or relative about their checklist for today? They may be busy or unwell.", screen);
        }
        start("patient");
        // The patient removes the friend, so the friend's home then reports the disconnection and
        // hides the last-checklist text.
        run("tap friendpend");
        start("friend");
        screen = run("wait 11");
        Assert.Contains("alertbar1a: #4953D3\nalerttext1a: Your friend or relative has disconnected you from their app.", screen);
        Assert.DoesNotContain("hoursagotext", screen);
        Assert.Contains("[idscreen logo_en]", run("tap resettext"));
    }

    [Fact]
    public void the_checklist_in_welsh()
    {
        start("patient");
        string screen = run("type 11111", "tap startbutton", "tap acceptbutn", "tap welsh");
        Assert.Contains("dochecklist: Gwneud rhestr wirio", screen);
        screen = run("tap dochecklist");
        Assert.Contains("questiontext: Gadewch i ni wneud rhestr wirio heddiw.", screen);
        Assert.Contains("1. parhau", screen);
        Assert.Contains("2. Nac ydw", run("choose 1"));
        Assert.Contains("3. Dim o'r rhain", run("choose 1"));
        Assert.Contains("3. parhau", run("choose 1"));
        screen = run("choose 3", "choose 2", "choose 2");
        Assert.Contains("questiontext: Ffoniwch eich tîm gofal heddiw. /  / Dywedwch wrthyn nhw sut ydych chi'n teimlo.", screen);
        Assert.Contains("1. 01632 960123 / Oriau arferol #FFFFFF\n  2. 111 / Tu allan i oriau #FFFFFF\n  3. dychwelyd", screen);
    }

    [Fact]
    public void offline_the_app_shows_the_network_notice_the_friend_home_says_so_leaving_mid_checklist_sends_the_path_and_the_saved_checklist_runs()
    {
        // Starting without a network shows the internet notice over the id screen.
        Application.internetReachability = NetworkReachability.NotReachable;
        string screen = start("patient");
        Assert.Contains("[idscreen internetnotice logo_en]", screen);
        Assert.Contains("internetnoticetext: No Network Detected.", screen);
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        pair();
        // The friend's home, offline for 11 seconds, says so in the last-checklist text.
        screen = run("offline", "wait 11");
        Assert.Contains("hoursagotext: No network connection currently. Information may not be up to date...", screen);
        run("online");
        start("patient");
        // Leaving in the middle of a checklist sends the path taken so far.
        run("tap dochecklist", "choose 1", "leave");
        Assert.Equal("Welcome:continue,Feeling:", server.checklists.Single()["csv"].ToString());
        Application.internetReachability = NetworkReachability.NotReachable;
        start("patient");
        // Offline, the notice is dismissed and the checklist still starts from the content already
        // saved.
        Assert.Contains("questiontext: Let's do today's checklist.", run("tap continuetext1", "tap dochecklist"));
    }

    [Fact]
    public void feedback_cancel_clears_the_answers_and_comment_and_the_form_opens_itself_when_due()
    {
        start("patient");
        run("type 11111", "tap startbutton", "tap acceptbutn", "tap feedbackbutton", "answer 1 3", "comment later");
        // Cancel clears the chosen answer and the comment, so neither shows when the form reopens.
        string screen = run("tap qcancel", "tap feedbackbutton");
        Assert.DoesNotContain("answer", screen);
        Assert.DoesNotContain("theirfeedback", screen);
        run("answer 2 4", "tap qsubmit");
        // Only question 2 was answered after the cancel, and the empty comment is sent as "no
        // comments".
        Assert.Equal("0,4,0,no comments", server.feedback.Single()["quest"].ToString());
        run("tap qcancel");
        // Focus opens the form only once questiontime has passed, and then sets the time about 30
        // days ahead.
        Assert.DoesNotContain("questcanvas", run("focus"));
        PlayerPrefs.SetString("questiontime", DateTime.Now.AddMinutes(-1).ToString());
        Assert.Contains("questcanvas", run("focus"));
        Assert.True(Convert.ToDateTime(PlayerPrefs.GetString("questiontime")) > DateTime.Now.AddDays(29));
    }

    [Fact]
    public void without_a_friend_only_the_patients_reminder_is_set_and_an_older_one_of_the_device_goes()
    {
        server.checklist["reminders"][0]["time"] = "23:30";
        start("patient");
        // Cancelling and entering the code again still leaves exactly one reminder, sent to this
        // device, and no late notice, since there is no friend.
        run("type 11111", "tap startbutton", "tap cancelbutn", "type 11111", "tap startbutton", "tap acceptbutn");
        Assert.Equal(new[] { PlayerPrefs.GetString("thisonesignal") }, sent("It's time to do today's checklist."));
        Assert.Empty(sent("Your friend is an hour later"));
    }
}
