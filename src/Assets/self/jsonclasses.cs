/*
 * Holds only data: each class is marked Serializable with public fields, so Unity's serializer
 * maps every field to a JSON key of the same name when reading or writing. Nested classes and List
 * fields mirror nested objects and arrays, so the JSON shape must match these names exactly or
 * fields stay at their defaults.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

[Serializable]
public class onesignalsuccess
{
    public string id;
}

[Serializable]
public class jsoncontents
{
    /// <summary>
    /// Field names must match the JSON keys exactly, underscores included; a key absent from the
    /// JSON leaves its field at the default.
    /// </summary>
    public List<localreminders> reminders;
    public string buddy_onesignal_id;
    public List<localcards> cards;
}

[Serializable]
public class jsonnotifcontents
{
    public List<localnotifications> notifications;
}

[Serializable]
public class localnotifications
{
    /// <summary>
    /// Timestamps and ids are kept as strings, so any date or number parsing is left to the caller.
    /// </summary>
    public string send_after;
    public string queued_at;
    public string app_id;
    public string id;
    public localnotifcontents contents;
    public List<string> include_player_ids;
}

[Serializable]
public class localnotifcontents
{
    /// <summary>
    /// Only the en key of the contents object is captured; other keys in that object are ignored
    /// when read.
    /// </summary>
    public string en;
}

[Serializable]
public class localreminders
{
    public string time;
    public string daily;
    public string weekly;
}

[Serializable]
public class jsonbuddycode
{
    public string new_buddy_access_key;
}

[Serializable]
public class jsonbuddyexists
{
    public string buddy_exists;
}

[Serializable]
public class jsonbuddyactivate
{
    public string patient_onesignal_id;
}

[Serializable]
public class jsonbuddyactive
{
    public string buddy_device_activated; 

} 

[Serializable]
public class jsonbuddydelete
{
    public string buddy_deleted;
}

[Serializable]
public class jsonpatientorbuddy
{
    public string patient_buddy_identifier;

}

[Serializable]
public class jsonsendpatientonesignal
{
    public string patient_onesignal_id_saved;

}

[Serializable]
public class jsonsendbuddyonesignal
{
    public string buddy_onesignal_id_saved;

}

[Serializable]
public class alertstuff
{
    /// <summary>
    /// Renaming any of these fields changes the JSON key written or read, so both sides must change
    /// together.
    /// </summary>
    public string access_key;
    public string timestamp;
    public string alert_type;
    public string overall_card_id;
}

[Serializable]
public class csvstuff
{
    public string key; 
    public string instance;
    public string checklist_id;
    public string csv;
    public string timestamp;
}

[Serializable] 
public class queststuff
{
    public string key;
    public string checklist_id;
    public string quest;
    public string timestamp;
}

[Serializable]
public class jsonlatestalert
{
    /// <summary>
    /// Wraps a single localalert, so the object under latest_patient_alert fills its alert_type and
    /// timestamp.
    /// </summary>
    public localalert latest_patient_alert;
}

[Serializable]
public class jsonquest
{
    public string intro_en;
    public string intro_cy;

    public string metric_en;
    public string metric_cy;

    /// <summary>
    /// Each question repeats the paired text and metric fields, one pair per language, alongside
    /// the intro pair above.
    /// </summary>
    public List<localquest> questions;

}

[Serializable]
public class localquest
{
    public string question_en;
    public string question_cy;

    public string metric_en;
    public string metric_cy;

}

[Serializable]
public class jsondisclaimer
{
    public string disclaimer_en;
    public string disclaimer_cy;

    public string disclaimerbuddy_en;
    public string disclaimerbuddy_cy;

    public string newdevice_en;
    public string newdevice_cy;

    /// <summary>
    /// Pairs are declared in mixed order, which does not matter because matching is by name, not
    /// position.
    /// </summary>
    public string friendalert_cy;
    public string friendalert_en;

    public string missedchecklistbuddy_cy;
    public string missedchecklistbuddy_en;

}

[Serializable]
public class localalert
{
    public string alert_type;
    public string timestamp;
}

[Serializable]
public class localcards
{
    public string overall_card_id;
    public string checklist_id;
    public string name;
    public string name_cym;
    public string more_info;
    public string more_info_cym;
    public string color;
    public string question;
    public string question_cym;
    /// <summary>
    /// Flags and levels are strings rather than bools or numbers, so callers compare them as text.
    /// </summary>
    public string choose_all_tickbox;
    public string link_to;
    public string type;
    /// <summary>
    /// Each choice carries its own link_to, separate from the card-level link_to above.
    /// </summary>
    public List<choices> choices;
    public string alert_type;
    public string custom_text_1;
    public string custom_text_1_cym;
    public string custom_text_2;
    public string custom_text_2_cym;
    public string text;
    public string text_cym;
    public string level;
    public string emergency_no;
    public string care_team_no;
    public string out_of_hours_no;
}

[Serializable]
public class choices
{
    public string choice;
    public string choice_cym;
    public string link_to;
} 
