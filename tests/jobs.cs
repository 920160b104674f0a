/*
 * Drives the app the way a user would through one device after another, with one test for each
 * job. Each test starts a named device, sends commands through run and checks three things: the
 * printed screen, the saved PlayerPrefs and what the server recorded. The server records alerts,
 * checklists, notifications, feedback and patients. pair() leaves the friend's device running, so
 * later PlayerPrefs reads and screens belong to the friend until start switches device.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

// one test for each of the app's jobs, driven as a user drives it
public class jobs : device
{
    /// <summary>
    /// sent() matches notifications by these English prefixes to find the ids they went to.
    /// </summary>
    const string accepted = "Your friend or relative has accepted";
    const string alerted = "Your friend or relative has had an alert";

    [Fact]
    public void start_shows_the_id_screen_loads_the_content_and_registers_for_push()
    {
        string screen = start("patient");
        Assert.Contains("[idscreen logo_en]", screen);
        Assert.Contains("enterpatienttext: Enter your patient code:", screen);
        // Exactly one player is registered at the server, and its id is the one this device saved.
        Assert.Equal(server.players.Single(), PlayerPrefs.GetString("thisonesignal"));
        Assert.StartsWith("Keep Me Safe does not replace your care team.", phone.app.disclaimertext.text);
        Assert.Equal("Did the app help you feel safe?", phone.app.questcontents.questions[1].question_en);
        run("type 11111", "tap startbutton");
        // Starting the same device again reads the same settings file, so the saved code skips the
        // id screen.
        Assert.Contains("[patienthomescreen logo_en]", start("patient"));
    }

    [Fact]
    public void a_patients_code_shows_the_patient_disclaimer_then_home()
    {
        start("patient");
        run("type 11111");
        // pressstart is called directly with no settle, so the checking text is visible before any
        // frame; "wait 0" then runs only run's settle.
        phone.app.pressstart();
        Assert.Equal("Checking ID...", phone.app.checkingcodetext.text);
        Assert.Contains("[patienthomescreen disclaimer logo_en]", run("wait 0"));
        Assert.Contains("[patienthomescreen logo_en]", run("tap acceptbutn"));
    }

    [Fact]
    public void accepting_the_disclaimer_as_friend_activates_the_code_and_tells_the_patient()
    {
        start("patient");
        run("type 11111", "tap startbutton", "tap acceptbutn");
        // Accepting the disclaimer sets the feedback due date 30 days ahead; only the dates are
        // compared.
        Assert.Equal(DateTime.Now.AddDays(30).Date, Convert.ToDateTime(PlayerPrefs.GetString("questiontime")).Date);
        // After pair the friend's device is running, so thisonesignal below is read from the
        // friend's settings.
        pair();
        cms.patient patient = server.patients["11111"];
        Assert.NotNull(patient.accepted);
        Assert.Equal(PlayerPrefs.GetString("thisonesignal"), patient.buddyonesignal);
        // Exactly one "accepted" notification was sent, and it went to the patient's id.
        Assert.Equal(new[] { patient.onesignal }, sent(accepted));
    }

    [Fact]
    public void cancelling_the_disclaimer_forgets_the_code()
    {
        start("patient");
        run("type 11111", "tap startbutton");
        Assert.Contains("[idscreen logo_en]", run("tap cancelbutn"));
        Assert.False(PlayerPrefs.HasKey("5digitcode"));
    }

    [Fact]
    public void welsh_switches_every_text_and_reads_the_friends_alert_again()
    {
        pair();
        // The friend's home re-renders its alert texts in Welsh, including the due-day line.
        string screen = run("tap welsh");
        Assert.Contains("[friendhomescreen logo_cy]", screen);
        Assert.Contains("fillout: Cwblhau rhestr wirio ar gyfer eich ffrind", screen);
        Assert.Contains("Dim Rhybuddion.", screen);
        Assert.Contains("yfory.", screen);
        screen = run("tap english");
        Assert.Contains("[friendhomescreen logo_en]", screen);
        Assert.Contains("No Alerts.", screen);
    }

    [Fact]
    public void a_patients_checklist_ends_in_an_alert_with_its_call_buttons_and_is_sent()
    {
        start("patient");
        run("type 11111", "tap startbutton", "tap acceptbutn");
        Assert.Contains("1. continue", run("tap dochecklist"));
        // Continue, Yes, None of these and Severe lead to the emergency card; the csv at the end
        // records these four answers in order.
        string screen = run("choose 1", "choose 1", "choose 3", "choose 3");
        Assert.Contains("questiontext: Call 999 now. /  / This is an emergency.", screen);
        Assert.Contains("bgimage: #C32F2F", screen);
        Assert.Contains("1. 999 #FFFFFF\n  2. end #FFFFFF", screen);
        // Each button press on the alert card is appended to the csv, and the second press returns
        // home.
        Assert.Contains("phone opens tel:999", run("choose 1"));
        Assert.Contains("[patienthomescreen logo_en]", run("choose 2"));
        Assert.Equal("major_alert,Welcome:continue,Feeling:Yes,Symptoms:None of these,Pain:Severe,major_alert:button press(call - emergency),return to menu", server.checklists.Last()["csv"].ToString());
        Assert.Equal("major", server.alerts.Single()["alert_type"].ToString());
        Assert.Equal("4", server.alerts.Single()["overall_card_id"].ToString());
    }

    [Fact]
    public void getting_a_friend_code_shows_it_with_send_code()
    {
        start("patient");
        run("type 11111", "tap startbutton", "tap acceptbutn");
        string screen = run("tap taphere");
        // The friend code the server holds is exactly five digits.
        Assert.Matches("^[0-9]{5}$", server.patients["11111"].buddy);
        Assert.Contains("buddycode: " + server.patients["11111"].buddy, screen);
        Assert.Contains("sendcode: send code", screen);
    }

    [Fact]
    public void sending_the_code_opens_an_sms_and_home_offers_resend()
    {
        start("patient");
        run("type 11111", "tap startbutton", "tap acceptbutn", "tap taphere");
        string code = server.patients["11111"].buddy;
        string screen = run("tap sendcode");
        Assert.Contains("phone opens sms:?body=This%20is%20your%20Keep%20Me%20Safe%20friend%20code%3A%20" + code, screen);
        Assert.Contains("lastgeneratedbuddycode: " + code, screen);
        Assert.Contains("friendpend: resend code", screen);
    }

    [Fact]
    public void the_patients_home_learns_within_ten_seconds_that_the_friend_accepted()
    {
        start("patient");
        run("type 11111", "tap startbutton", "tap acceptbutn", "tap taphere", "tap sendcode");
        // The server marks the code accepted; the home shows it only after the second wait, 11
        // seconds in all.
        server.patients["11111"].accepted = DateTime.Now;
        Assert.Contains("friendpend: resend code", run("wait 5"));
        Assert.Contains("friendpend: remove friend", run("wait 6"));
    }

    [Fact]
    public void resend_sends_the_code_again_and_remove_friend_deletes_it()
    {
        string code = pair();
        start("patient");
        // On a paired patient friendpend calls removebuddy, which clears the code at the server
        // and brings back the get-code prompt.
        string screen = run("tap friendpend");
        Assert.Contains("taphere: tap here for code", screen);
        Assert.Null(server.patients["11111"].buddy);
        run("tap taphere", "tap sendcode");
        Assert.Contains("phone opens sms:", run("tap friendpend"));
    }

    [Fact]
    public void the_friends_home_shows_the_patients_latest_alert_and_when_the_next_is_due()
    {
        pair();
        // With no checklist yet, the friend's home shows today's date in bold and "No Alerts.".
        Assert.Contains("alerttext2a: <b>" + DateTime.Now.ToString("yyyy-MM-dd"), phone.screen());
        Assert.Contains("</b> / No Alerts.", phone.screen());
        start("patient");
        // Continue then No gives an amber alert, which notifies the friend.
        run("tap dochecklist", "choose 1", "choose 2");
        // The patient's device is running, so otheronesignal is the friend's id.
        string friend = PlayerPrefs.GetString("otheronesignal");
        start("friend");
        Assert.Equal(new[] { friend }, sent(alerted));
        string time = DateTime.Parse(server.alerts.Single()["timestamp"].ToString(), CultureInfo.InvariantCulture).ToString("yyyy-MM-dd HH:mm:ss");
        // Waiting 11 seconds lets the friend's home refresh and show the new amber alert.
        string screen = run("wait 11");
        Assert.Contains("alertbar1a: #D78D23", screen);
        Assert.Contains("alerttext1a: <b>" + time + "</b> / Could you ask your friend or relative about their last checklist?", screen);
        Assert.Contains("alerttext1b: Your friend or relative is due to complete another checklist  tomorrow.", screen);
    }

    [Fact]
    public void the_friends_checklist_is_shrunk_and_sent_under_the_friend_code()
    {
        string code = pair();
        run("tap dochecklistonbehalf");
        // A checklist filled in on a friend's behalf is scaled to 0.75.
        Assert.Equal(0.75f, phone.app.checklisttoshrink.transform.localScale.x);
        Assert.Contains("bgimage: #D78D23", run("choose 1", "choose 2"));
        // The alert carries the friend code as access_key and the patient's code.
        Assert.Equal(code, server.alerts.Single()["access_key"].ToString());
        Assert.Equal("11111", server.alerts.Single()["patient"].ToString());
        Assert.Equal("amber_alert,Welcome:continue,Feeling:No,amber_alert:", server.checklists.Single()["csv"].ToString());
    }

    [Fact]
    public void feedback_answers_and_comment_are_sent()
    {
        start("patient");
        run("type 11111", "tap startbutton", "tap acceptbutn", "tap feedbackbutton");
        // "answer 2 4" marks answer 4 on qbox1, which is question 2.
        Assert.Contains("qbox1: answer 4", run("answer 2 4"));
        run("answer 1 2", "comment easy to use", "tap qsubmit");
        // Answers are sent in question order with 0 for an unanswered question, and the comment
        // comes last.
        Assert.Equal("2,4,0,easy to use", server.feedback.Single()["quest"].ToString());
        run("answer 3 5", "tap qsubmit");
        // The earlier answers and the comment survive the first submit, so the second submit adds
        // only question 3.
        Assert.Equal("2,4,5,easy to use", server.feedback.Last()["quest"].ToString());
    }

    [Fact]
    public void offline_results_are_kept_and_sent_when_the_app_comes_back_online()
    {
        pair();
        start("patient");
        // Everything here happens offline, so nothing reaches the server yet.
        run("offline", "tap dochecklist", "choose 1", "choose 2", "choose 3", "tap feedbackbutton", "answer 1 5", "tap qsubmit");
        Assert.Empty(server.alerts);
        Assert.Empty(server.checklists);
        Assert.Empty(sent(alerted));
        // Going back online and regaining focus sends the stored alert, checklist, feedback and
        // friend notification; an empty comment is sent as "no comments".
        run("online", "focus");
        Assert.Equal("amber", server.alerts.Single()["alert_type"].ToString());
        Assert.Equal("amber_alert,Welcome:continue,Feeling:No,amber_alert:return to menu", server.checklists.Single()["csv"].ToString());
        Assert.Equal("5,0,0,no comments", server.feedback.Single()["quest"].ToString());
        Assert.Contains(PlayerPrefs.GetString("otheronesignal"), sent(alerted));
    }

    [Fact]
    public void reminders_stand_at_the_reminder_time_and_move_to_the_next_day_once_done()
    {
        // The reminder time is set before pair so that both devices read 23:30.
        server.checklist["reminders"][0]["time"] = "23:30";
        DateTime alarm = DateTime.Today.AddHours(23.5);
        pair();
        start("patient");
        string patient = PlayerPrefs.GetString("thisonesignal");
        string friend = PlayerPrefs.GetString("otheronesignal");
        // The patient's reminder is today at 23:30 when that is still ahead, otherwise tomorrow;
        // the friend's late notice is an hour after today's 23:30.
        reminded(patient, friend, alarm > DateTime.Now ? alarm : alarm.AddDays(1), alarm.AddHours(1));
        run("tap dochecklist", "choose 1", "choose 2");
        // After a checklist, both notifications move to the next day.
        reminded(patient, friend, alarm.AddDays(1), alarm.AddDays(1).AddHours(1));
    }

    /// <summary>
    /// Each text must match exactly one notification, sent to the expected id at the expected time.
    /// </summary>
    void reminded(string patient, string friend, DateTime local, DateTime late)
    {
        foreach (var (text, to, at) in new[] { ("It's time to do today's checklist.", patient, local), ("Your friend is an hour later than usual", friend, late) })
        {
            var n = server.notifications.Single(n => n["contents"]["en"].ToString().StartsWith(text));
            Assert.Equal(to, n["include_player_ids"][0].ToString());
            // send_after is read as UTC and compared with the local time converted to UTC.
            Assert.Equal(at.ToUniversalTime(), DateTime.Parse(n["send_after"].ToString(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal));
        }
    }

    [Fact]
    public void the_back_key_quits()
    {
        start("patient");
        run("back");
        // Escape sets Player.quit, which ends Main's loop.
        Assert.True(Player.quit);
    }
}
