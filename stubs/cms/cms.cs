// Replacement for the app's CMS (the PHP scripts under /cms/) and for the OneSignal push service (/players, /notifications),
// in memory. Its content is read from content/. Start: dotnet run --project stubs/cms -- PORT
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

public class cms
{
    public class patient
    {
        public string code;
        public string onesignal = string.Empty;
        public string buddy;
        public DateTime? accepted;
        public string buddyonesignal = string.Empty;
    }

    public Dictionary<string, patient> patients = new Dictionary<string, patient>();
    public Dictionary<string, patient> retired = new Dictionary<string, patient>();
    public List<JsonObject> alerts = new List<JsonObject>();
    public List<JsonObject> checklists = new List<JsonObject>();
    public List<JsonObject> feedback = new List<JsonObject>();
    public List<JsonObject> notifications = new List<JsonObject>();
    public HashSet<string> players = new HashSet<string>();
    public JsonObject checklist;
    string quest;
    string disclaimer;
    HttpListener listener = new HttpListener();
    Random random = new Random();

    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
        new cms(port);
        Console.WriteLine("CMS and push service on http://127.0.0.1:" + port);
        Thread.Sleep(Timeout.Infinite);
    }

    public cms(int port)
    {
        string dir = Path.Combine(AppContext.BaseDirectory, "content");
        foreach (string code in JsonSerializer.Deserialize<string[]>(File.ReadAllText(Path.Combine(dir, "patients.json"))))
        {
            patients[code] = new patient { code = code };
        }
        checklist = JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "checklist.json"))).AsObject();
        quest = File.ReadAllText(Path.Combine(dir, "quest.json"));
        disclaimer = File.ReadAllText(Path.Combine(dir, "disclaimer.json"));
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        new Thread(serve) { IsBackground = true }.Start();
    }

    public void stop()
    {
        listener.Close();
    }

    void serve()
    {
        while (listener.IsListening)
        {
            try
            {
                HttpListenerContext context = listener.GetContext();
                int status = 200;
                string json;
                lock (this)
                {
                    json = answer(context.Request, ref status);
                }
                byte[] bytes = Encoding.UTF8.GetBytes(json);
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes);
                context.Response.Close();
            }
            catch (Exception e)
            {
                if (listener.IsListening)
                {
                    Console.Error.WriteLine(e);
                }
            }
        }
    }

    string answer(HttpListenerRequest request, ref int status)
    {
        string key = request.QueryString["key"] ?? string.Empty;
        string id = request.QueryString["onesignal_id"] ?? string.Empty;
        string body = new StreamReader(request.InputStream).ReadToEnd();
        patient p = patients.GetValueOrDefault(key);
        patient b = patients.Values.FirstOrDefault(x => x.buddy == key);
        object json;
        switch (request.Url.AbsolutePath.Split('/').Last())
        {
            case "patient_buddy_identifier.php":
                json = new { patient_buddy_identifier = p != null ? "patient" : b != null ? "buddy" : "NOT_A_VALID_KEY" };
                break;
            case "check_buddy_exists.php":
                json = new { buddy_exists = p?.buddy != null || b != null ? "true" : "false" };
                break;
            case "request_buddy_code.php":
                json = new { new_buddy_access_key = p == null ? "NOT_A_VALID_KEY" : newcode(p) };
                break;
            case "register_patient_onesignal_id.php":
                json = new { patient_onesignal_id_saved = p == null ? "NOT_A_VALID_PATIENT_KEY" : id == string.Empty ? "false" : "true" };
                if (p != null && id != string.Empty)
                {
                    p.onesignal = id;
                }
                break;
            case "buddy_added_timestamp.php":
                json = new { patient_onesignal_id = b == null ? "NOT_A_VALID_KEY" : b.onesignal };
                if (b != null)
                {
                    b.accepted = DateTime.Now;
                }
                break;
            case "register_buddy_onesignal_id.php":
                json = new { buddy_onesignal_id_saved = b == null ? "NOT_A_VALID_PATIENT_KEY" : id == string.Empty ? "false" : b.buddyonesignal == string.Empty || b.buddyonesignal == id ? "new" : "replace" };
                if (b != null && id != string.Empty)
                {
                    b.buddyonesignal = id;
                }
                break;
            case "buddy_device_activation.php":
                json = new { buddy_device_activated = p?.buddy != null && p.accepted != null ? "true" : "false" };
                break;
            case "delete_buddy.php":
                json = new { buddy_deleted = p == null ? "NOT_A_VALID_KEY" : p.buddy == null ? "NO_BUDDY_EXISTS_ANYWAY" : "true" };
                if (p?.buddy != null)
                {
                    retire(p);
                }
                break;
            case "latest_patient_alert.php":
                JsonObject newest = alerts.Where(a => a["patient"].ToString() == b?.code).OrderBy(a => time(a["timestamp"])).LastOrDefault();
                string type = b == null ? (retired.ContainsKey(key) ? "BUDDY_KEY_DELETED" : "NOT_A_VALID_BUDDY_KEY") : newest?["alert_type"]?.ToString() ?? "none";
                json = new { latest_patient_alert = new { alert_type = type, timestamp = newest == null ? string.Empty : time(newest["timestamp"]).ToString("yyyy-MM-dd HH:mm:ss") } };
                break;
            case "patient_json_checklist.php":
            case "buddy_json_checklist.php":
                JsonObject c = checklist.DeepClone().AsObject();
                c["buddy_onesignal_id"] = (p ?? b)?.buddyonesignal ?? string.Empty;
                json = c;
                break;
            case "patient_alert_submit.php":
                json = store(alerts, body, "access_key", "alert");
                break;
            case "checklist_csv_submit.php":
                json = store(checklists, body, "key", "checklist");
                break;
            case "feedback_submit.php":
                json = store(feedback, body, "key", "feedback");
                break;
            case "quest.php":
                return quest;
            case "disclaimer.php":
                return disclaimer;
            case "viewnotifications.php":
                json = new { notifications = notifications.Where(n => time(n["send_after"]) > DateTime.UtcNow).ToList() };
                break;
            case "superdeletenotification.php":
                json = new { deleted = notifications.RemoveAll(n => n["id"].ToString() == request.QueryString["id"]) > 0 ? "true" : "false" };
                break;
            case "players":
                // Any body is accepted and no app is checked, unlike OneSignal, which needs an
                // app_id to add a device.
                string player = Guid.NewGuid().ToString();
                players.Add(player);
                json = new { success = true, id = player };
                break;
            case "notifications":
                JsonObject notification = JsonNode.Parse(body).AsObject();
                if (!notification["include_player_ids"].AsArray().Any(x => players.Contains(x?.ToString() ?? string.Empty)))
                {
                    status = 400;
                    json = new { errors = new[] { "All included players are not subscribed" } };
                    break;
                }
                notification["id"] = Guid.NewGuid().ToString();
                notification["queued_at"] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
                // The app_id sent is replaced by an empty string and no API key is checked, unlike
                // OneSignal, which rejects a notification for an unknown app.
                notification["app_id"] = string.Empty;
                // Nothing reaches a device: the notification is only kept in the list, where
                // OneSignal pushes it at send_after or at once.
                notifications.Add(notification);
                Console.WriteLine("notification " + notification.ToJsonString());
                // recipients is always 1 here, whatever number of players was included, unlike
                // OneSignal, which counts the players reached.
                json = new { id = notification["id"].ToString(), recipients = 1 };
                break;
            default:
                status = 404;
                json = new { error = "not found" };
                break;
        }
        return JsonSerializer.Serialize(json);
    }

    string newcode(patient p)
    {
        string code;
        do
        {
            code = random.Next(10000, 100000).ToString();
        }
        while (patients.ContainsKey(code) || retired.ContainsKey(code) || patients.Values.Any(x => x.buddy == code));
        if (p.buddy != null)
        {
            retire(p);
        }
        p.buddy = code;
        return code;
    }

    void retire(patient p)
    {
        retired[p.buddy] = p;
        p.buddy = null;
        p.accepted = null;
        p.buddyonesignal = string.Empty;
    }

    // a record comes with a patient's code or a friend's; it is stored for that patient
    object store(List<JsonObject> list, string body, string keyname, string kind)
    {
        JsonObject record = JsonNode.Parse(body).AsObject();
        string key = record[keyname]?.ToString() ?? string.Empty;
        patient owner = patients.GetValueOrDefault(key) ?? patients.Values.FirstOrDefault(x => x.buddy == key) ?? retired.GetValueOrDefault(key);
        if (owner == null)
        {
            Console.WriteLine(kind + " with an unknown key, not stored: " + body);
            return new { saved = "false" };
        }
        record["patient"] = owner.code;
        list.Add(record);
        Console.WriteLine(kind + " " + record.ToJsonString());
        return new { saved = "true" };
    }

    static DateTime time(JsonNode text)
    {
        return DateTime.TryParse(text?.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out DateTime d) ? d : DateTime.MaxValue;
    }
}
