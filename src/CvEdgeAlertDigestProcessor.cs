/*
 * Groups share activity alerts by user and share, then sends them as one digest message that holds
 * a details entry per user. UpdateDigestData files each incoming alert under every recipient's
 * user id and positive share id in userShareActivityMap. GenerateDigestAlert later reads that map,
 * fetches details for all distinct share ids in one request through GetShareDetails, and builds a
 * token list for each user. The map is instance state shared by both methods, so alerts must be
 * added through UpdateDigestData before GenerateDigestAlert can include them.
 */
using GALLANIX.WebHandler.AlertClient;
using GALLANIX.WebHandler.AlertClient.Model;
using CvEntitiesMsg;
using System.Collections.Generic;
using System.Linq;
using System;
using CVGuiMsg;
using CVMsgUtilsStd;
using ApiMsg;
using AppMsg;

namespace GALLANIX.WebHandler.AlertProcessor {
    public class CvEdgeAlertDigestProcessor : CvAlertProcessor
    {
        // Overriding virtual class implementation (digesting) for edge
        // The store is per user <-> share -> detectedInfo details
        // This participates in the following way:
        //      Share activity alerts call UpdateDigestData with the struct that gets it into storage
        //      When the digest is generated, every stored alert is processed individually per user and share
        //          and the result is used to prepare one digest email per user.

        private Dictionary<int, Dictionary<int, List<AlertClient.Model.DetectedAlertsInfo>>> userShareActivityMap = new Dictionary<int, Dictionary<int, List<AlertClient.Model.DetectedAlertsInfo>>>();

        /// <summary>
        /// Builds one DetectedAlertsData carrying the alert id and locale of alertDetail, adds one
        /// details entry per user key in the map, and sends it only when at least one entry exists;
        /// an empty map sends nothing.
        /// </summary>
        public override void GenerateDigestAlert()
        {
            NotifierLogger log = new NotifierLogger();
            DetectedAlertsData detectedAlertsMsg = new DetectedAlertsData() ;
            AlertEntity alertEntity = new AlertEntity();
            alertEntity.alertId = (ulong)alertDetail.alert.alert.id;
            detectedAlertsMsg.alertEntity = alertEntity;
            detectedAlertsMsg.locale = alertDetail.locale;
            detectedAlertsMsg.details = new List<DetectedAlertsDataDetails>();

            // This runs before any user entry is built, so the admin email token below reads the
            // value as it stands after this call.
            CvEdgeAlertProcessor.UpdateAdminEmailUrlInCache();

            // The dictionary doubles as a distinct set of share ids: users 1 and 2 both active on
            // share 7 yield the single key 7, so the share is requested once.
            Dictionary <int, NTShareDetailResp> shareDetails = new Dictionary<int, NTShareDetailResp>();

            foreach (int userId in userShareActivityMap.Keys)
            {
                foreach (int shareId in userShareActivityMap[userId].Keys)
                {
                    if (!shareDetails.ContainsKey(shareId))
                        shareDetails.Add(shareId, new NTShareDetailResp());
                }
            }

            // GetShareDetails never returns null, but its shareResp list can be null, which the
            // next check covers.
            NTGetAlertNotifDetailsResp res = GetShareDetails(shareDetails.Keys.ToList());
            if (res.shareResp != null)
            {
                foreach(var item in res.shareResp)
                {
                    int shareId = 0;
                    // Response items with no entity or a share id of zero or less are ignored, so
                    // the empty placeholder for that id stays in shareDetails.
                    if (item.shareEntity != null && item.shareEntity.shareId > 0)
                    {
                        shareId = item.shareEntity.shareId;
                        if (!string.IsNullOrEmpty(item.syncPath))
                        {
                            // The browse URL is written onto the response item itself and only
                            // when a sync path exists; otherwise the item keeps whatever browseUrl
                            // it came with.
                            item.browseUrl = CvEdgeAlertProcessor.GetShareBrowseUrl(shareId, item.syncPath);
                            log.DebugLvl("GenerateDigestAlert", 10, "Setting browse url to [{0}] for shareId [{1}]", item.browseUrl, shareId);
                        }
                        // Only ids that were requested replace their placeholders; any other ids
                        // in the response are dropped.
                        if (shareDetails.ContainsKey(shareId))
                            shareDetails[shareId] = item;
                    }
                }
            }
            // For every user create a digest email to send
            foreach (int userId in userShareActivityMap.Keys)
            {
                // Generate DetectedAlertsDataDetails for each user that gets the share activity
                DetectedAlertsDataDetails detectedAlertsData = new DetectedAlertsDataDetails();
                // Tokens are added in a fixed sequence: recipient, optional admin email, digest
                // template, the three detected-time tokens, space used, then one display-name
                // token per share that has alerts.
                detectedAlertsData.tokVal = new List<TokenValueStruct>();

                TokenValueStruct recipientDetails = new TokenValueStruct();
                recipientDetails.tokenId = (int)GuiMessagesID.EMAIL_TO;
                recipientDetails.tokenValueList = new List<string>();
                // The recipient value is the numeric user id as text, not an address.
                recipientDetails.tokenValueList.Add(userId.ToString());
                detectedAlertsData.tokVal.Add(recipientDetails);

                if (!string.IsNullOrEmpty(CvEdgeAlertProcessor.adminEmail))
                {
                    TokenValueStruct adminEmail = new TokenValueStruct();
                    adminEmail.tokenId = (int)GuiMessagesID.ADMIN_EMAIL;
                    adminEmail.tokenValueList = new List<string>();
                    adminEmail.tokenValueList.Add(CvEdgeAlertProcessor.adminEmail);
                    detectedAlertsData.tokVal.Add(adminEmail);
                }

                TokenValueStruct tokStruct = new TokenValueStruct();
                tokStruct.tokenId = (int)GuiMessagesID.ALERT_DETAIL;
                tokStruct.valuesParameterized = new List<MessageForToken>();
                tokStruct.valuesParameterized.Add(new MessageForToken());
                // The single parameterized value points the alert detail token at the digest
                // template message.
                tokStruct.valuesParameterized[0].messageId = (int)GuiMessagesID.CV_GUI_CVFS_DIGEST_TEMPLATE;
                detectedAlertsData.tokVal.Add(tokStruct);

                tokStruct = new TokenValueStruct();
                tokStruct.tokenId = (int)GuiMessagesID.DETECTED_TIME_LOCAL;
                tokStruct.tokenValueList = new List<string>();
                // The local and UTC detected-time tokens get a single space rather than an empty
                // list.
                tokStruct.tokenValueList.Add(" ");
                detectedAlertsData.tokVal.Add(tokStruct);

                tokStruct = new TokenValueStruct();
                tokStruct.tokenId = (int)GuiMessagesID.DETECTED_TIME_UTC;
                tokStruct.tokenValueList = new List<string>();
                tokStruct.tokenValueList.Add(" ");
                detectedAlertsData.tokVal.Add(tokStruct);

                tokStruct = new TokenValueStruct();
                tokStruct.tokenId = (int)GuiMessagesID.DETECTED_TIME;
                tokStruct.tokenValueList = new List<string>();
                // The digest time is the current UTC time, written as weekday, month, day, 24-hour
                // time and year.
                tokStruct.tokenValueList.Add(DateTime.UtcNow.ToString("ddd MMM dd HH:mm:ss yyyy"));
                detectedAlertsData.tokVal.Add(tokStruct);

                tokStruct = new TokenValueStruct();
                tokStruct.tokenId = (int)GuiMessagesID.SPACE_USED;
                tokStruct.tokenValueList = new List<string>();
                tokStruct.tokenValueList.Add("100%");
                detectedAlertsData.tokVal.Add(tokStruct);

                // Go through every user's share info
                foreach (int shareId in userShareActivityMap[userId].Keys)
                {
                    // Shares whose alert list is null or empty get no token at all.
                    if (userShareActivityMap[userId][shareId] == null || userShareActivityMap[userId][shareId].Count() == 0)
                        continue;

                    log.DebugLvl("GenerateDigestAlert", 10, "Generating tokens for userId [{0}] and shareId [{1}]", userId, shareId);
                    tokStruct = new TokenValueStruct();
                    tokStruct.tokenId = (int)GuiMessagesID.DISPLAYNAME;
                    // The fallback name comes from the first alert's generic entities, and the
                    // last entity matching this share wins. A non-empty name from the share
                    // details request replaces it.
                    string shareName = "";
                    string browseUrl = string.Empty;
                    if (userShareActivityMap[userId][shareId][0].genericEntities != null)
                    {
                        foreach (var recipient in userShareActivityMap[userId][shareId][0].genericEntities)
                        {
                            if (recipient.shareId == shareId)
                                shareName = recipient.shareName;
                        }
                    }
                    if (shareDetails.ContainsKey(shareId))
                    {
                        shareName = shareDetails[shareId].shareEntity != null && !string.IsNullOrEmpty(shareDetails[shareId].shareEntity.shareName) ?
                                        shareDetails[shareId].shareEntity.shareName : shareName;
                        browseUrl = !string.IsNullOrEmpty(shareDetails[shareId].browseUrl) ? shareDetails[shareId].browseUrl : "";
                    }
                    // The name is HTML-encoded before it may be wrapped in an anchor, and the URL
                    // is encoded separately for the href attribute, so neither can inject markup
                    // into the email.
                    shareName = System.Net.WebUtility.HtmlEncode(shareName);
                    if (!string.IsNullOrEmpty(browseUrl))
                    {
                        shareName = string.Format("<a href=\"{0}\" style=\"color: #3366ff;\">{1}</a>", System.Net.WebUtility.HtmlEncode(browseUrl), shareName);
                    }
                    ShareDataForDigest shareData = new ShareDataForDigest();
                    shareData.shareEntity = new SyncWebFolderEntity();
                    shareData.shareEntity.syncWebFolderId = shareId;
                    // The stored folder name may be anchor markup rather than plain text when a
                    // browse URL exists.
                    shareData.shareEntity.syncWebFolderName = shareName; 
                    shareData.shareBrowseUrl = browseUrl;
                    shareData.shareActivities = new List<ShareActivity>() ;
                    for (int i = 0; i < userShareActivityMap[userId][shareId].Count(); i++)
                    {
                        AlertClient.Model.DetectedAlertsInfo item = userShareActivityMap[userId][shareId][i];
                        // GetMessageIDAndParamsForOpForDigest takes no alert argument, so its
                        // result comes from this instance after it has seen the item in
                        // ValidateDetectedAlertInfo. A fresh instance per item keeps each message
                        // tied to its own alert. Items that fail validation are skipped.
                        CvEdgeAlertProcessor edgeAlertProcessor = new CvEdgeAlertProcessor();
                        if (!edgeAlertProcessor.ValidateDetectedAlertInfo(item))
                            continue;
                        List<string> paramMsgs = new List<string>() ;
                        ShareActivity shareActivity = new ShareActivity() ;
                        // The created time is kept as text in its default string form.
                        shareActivity.detectedTime = item.createdTime.ToString();
                        int messageIdKey = 0;
                        edgeAlertProcessor.GetMessageIDAndParamsForOpForDigest(ref messageIdKey, ref paramMsgs);
                        // An alert with no user gives a null performedBy instead of throwing.
                        shareActivity.performedBy = item.user?.userName ;
                        shareActivity.message = new MessageForToken();
                        shareActivity.message.messageId = messageIdKey;
                        shareActivity.message.messageParams = new List<AuditArgumentInfoXML>();
                        // Each string parameter is wrapped as an argument of type 11, keeping the
                        // order returned for the message.
                        shareActivity.message.messageParams.AddRange(paramMsgs.Select(x => new AuditArgumentInfoXML { type = 11, stringArg = x }));
                        shareData.shareActivities.Add(shareActivity);
                    }
                    tokStruct.shareData = shareData;
                    // Only add the share token if there were activities for the user
                    if (userShareActivityMap[userId][shareId].Count() > 0)
                    {
                        detectedAlertsData.tokVal.Add(tokStruct);
                    }
                }
                // A user entry is added even when none of the user's shares produced a token.
                detectedAlertsMsg.details.Add(detectedAlertsData);
            }

            if (detectedAlertsMsg.details.Count > 0)
            {
                UtilsforAlertProcessing.SendDetectedAlertDetails(detectedAlertsMsg);
            }
        }

        /// <summary>
        /// Appends the same alertInfo instance to the list of every qualifying recipient. A null
        /// alert is logged and ignored, but recipients itself must not be null because the loop
        /// enumerates it. A user who appears twice for one share gets the alert twice.
        /// </summary>
        public override void UpdateDigestData(AlertClient.Model.DetectedAlertsInfo alertInfo, List<GenericEntity> recipients) {
            NotifierLogger log = new NotifierLogger();
            if(alertInfo == null)
            {
                log.DebugLvl("UpdateDigestData", 1, "Not updating mapping for digest data for detected alert since its null.");
                return;
            }

            // Only recipients with a share take part in digesting
            foreach (var item in recipients)
            {
                int shareId = item.shareId;

                // A share id of 0 or less means the recipient is not tied to a share, so that
                // recipient is not digested.
                if (shareId <= 0)
                    continue;

                // The outer and inner levels are created on demand, so the first alert for a user
                // and share sets up both before the add.
                if (!userShareActivityMap.ContainsKey(item.userId))
                    userShareActivityMap.Add(item.userId, new Dictionary<int, List<AlertClient.Model.DetectedAlertsInfo>>());
                if (!userShareActivityMap[item.userId].ContainsKey(shareId))
                    userShareActivityMap[item.userId].Add(shareId, new List<AlertClient.Model.DetectedAlertsInfo>());
                userShareActivityMap[item.userId][shareId].Add(alertInfo);
            }
        }

        /// <summary>
        /// Requests notification details for the given share ids under the file sync alert type. A
        /// null reply is replaced by an empty response, so callers can read shareResp without first
        /// checking the response itself.
        /// </summary>
        internal static NTGetAlertNotifDetailsResp GetShareDetails(List<int> shareIds)
        {
            NTGetAlertNotifDetailsReq req = new NTGetAlertNotifDetailsReq();
            req.alertTypeId = (int)CVGuiMsg.ALERT_TYPE_ID.CV_GUI_SUPERIOR_FILE_SYNC_ALERT;
            req.shareIds = shareIds;

            NTGetAlertNotifDetailsResp resp = UtilsforAlertProcessing.GetAlertDetailsForNotif(req);
            if (resp == null)
            {
                resp = new NTGetAlertNotifDetailsResp();
            }
            return resp;
        }
    }
}
