/*
 * Reads a JSON array of detected alerts and uses it twice. First, each alert goes to a new
 * CvEdgeAlertProcessor once for every entry in its genericEntities, and each token result is
 * printed as JSON. Then every alert feeds a single CvEdgeAlertDigestProcessor, which is asked once
 * at the end to produce its digest. One set of serializer options serves both reading and
 * printing.
 */
using AppMsg;
using CvEntitiesMsg;
using GALLANIX.WebHandler.AlertClient.Model;
using GALLANIX.WebHandler.AlertProcessor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Example
{
    /// <summary>
    /// Does the hosting alert service's part: reads detected alerts from the file named by the
    /// argument, prints each recipient's per-event tokens, then sends one digest of them all.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            // IncludeFields lets System.Text.Json read and write public fields, which it skips by
            // default. WhenWritingNull leaves null members out of the printed JSON. The relaxed
            // encoder prints characters such as & and < as they are instead of escaping them.
            JsonSerializerOptions options = new JsonSerializerOptions
            {
                WriteIndented = true,
                IncludeFields = true,
                DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
            };
            List<DetectedAlertsInfo> alerts = JsonSerializer.Deserialize<List<DetectedAlertsInfo>>(File.ReadAllText(args[0]), options);

            foreach (DetectedAlertsInfo alert in alerts)
            {
                foreach (GenericEntity recipient in alert.genericEntities)
                {
                    // A new processor is made for each recipient, and SetShareEntityInfo is called
                    // on it before ProcessAlert.
                    CvEdgeAlertProcessor processor = new CvEdgeAlertProcessor();
                    processor.SetShareEntityInfo(recipient);
                    Console.WriteLine(JsonSerializer.Serialize(processor.ProcessAlert(alert), options));
                }
            }

            CvEdgeAlertDigestProcessor digestProcessor = new CvEdgeAlertDigestProcessor();
            // Each nested level of alertDetail is created in turn, because a newly created object
            // starts with its fields null.
            digestProcessor.alertDetail = new AlertDetail();
            digestProcessor.alertDetail.alert = new AlertDefinition();
            digestProcessor.alertDetail.alert.alert = new AlertReference();
            digestProcessor.alertDetail.alert.alert.id = 1;
            digestProcessor.alertDetail.locale = 0;
            // Every alert is added to the digest, together with its own recipient list, before
            // GenerateDigestAlert runs. The digest therefore covers the whole file.
            foreach (DetectedAlertsInfo alert in alerts)
            {
                digestProcessor.UpdateDigestData(alert, alert.genericEntities);
            }
            digestProcessor.GenerateDigestAlert();
        }
    }
}
