// Stand-in for the management server that the alert service asks; that server can't be had here.
// Its data is server.json beside the binaries, read on each call; what the real server would
// mail is written to standard output.
using ApiMsg;
using CvEntitiesMsg;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace GALLANIX.WebHandler.AlertClient
{
    public static class UtilsforAlertProcessing
    {
        static JsonElement ReadServer()
        {
            return JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "server.json"))).RootElement;
        }

        public static string GetWebconsoleUrl()
        {
            return ReadServer().GetProperty("webconsoleUrl").GetString();
        }

        public static NTGetAlertNotifDetailsResp GetAlertDetailsForNotif(NTGetAlertNotifDetailsReq req)
        {
            JsonElement server = ReadServer();
            NTGetAlertNotifDetailsResp resp = new NTGetAlertNotifDetailsResp();
            resp.adminEmail = server.GetProperty("adminEmail").GetString();
            resp.shareResp = new List<NTShareDetailResp>();
            foreach (JsonElement share in server.GetProperty("shares").EnumerateArray())
            {
                int shareId = share.GetProperty("id").GetInt32();
                if (req.shareIds != null && req.shareIds.Contains(shareId))
                {
                    NTShareDetailResp detail = new NTShareDetailResp();
                    detail.shareEntity = new GenericEntity();
                    detail.shareEntity.shareId = shareId;
                    detail.shareEntity.shareName = share.GetProperty("name").GetString();
                    detail.syncPath = share.GetProperty("syncPath").GetString();
                    resp.shareResp.Add(detail);
                }
            }
            return resp;
        }

        public static void SendDetectedAlertDetails(AppMsg.DetectedAlertsData msg)
        {
            Console.WriteLine(JsonSerializer.Serialize(msg, new JsonSerializerOptions
            {
                WriteIndented = true,
                IncludeFields = true,
                DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
            }));
        }
    }
}
