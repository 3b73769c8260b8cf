/*
 * Turns one detected Edge activity alert into a flat list of token/value entries for notification.
 * ProcessAlert first calls ValidateDetectedAlertInfo, which rejects alerts without a parsable
 * activity type, copies the alert's properties into instance fields and refreshes the shared admin
 * email. It then calls GetMessageIDAndParamsForOp, which picks a message id and its arguments and
 * sets the directory and delete flags that later steps read, and
 * GetMessageIDAndParamsForOpForDigest for a shorter digest message. Instance fields carry state
 * between these calls, so calls on one instance must not overlap. The web console base URL, the
 * admin email and its cache are static and shared under one lock.
 */
using ApiMsg;
using AppMgrCppSharp;
using AppMsg;
using GALLANIX.WebHandler.AlertClient;
using GALLANIX.WebHandler.AlertClient.Model;
using CVEvExternalCppSharp;
using CVGuiMsg;
using CVXmlManagedMsgStandard;
using CVXmlManagedMsgTaskMgrStandard;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Caching;

namespace GALLANIX.WebHandler.AlertProcessor
{
    /// <summary>
    /// processor for EDGE related alerts
    /// </summary>
    public class CvEdgeAlertProcessor: CvAlertProcessor
    {
        /// <summary>
        /// These fields are filled per alert by ValidateDetectedAlertInfo and SetShareEntityInfo
        /// and read by ProcessAlert. ValidateDetectedAlertInfo clears its own fields first, so a
        /// property missing from a later alert keeps no value from an earlier alert.
        /// </summary>
        string fileName = "";
        string userName = "";
        string shareName = "";
        string oldFileName = "";
        string parentName = "";
        string shareBrowseUrl = "";
        int shareId = 0;
        string guidForBrowse = "";
        string entityGuid = "";
        string parentGuid = "";
        /// <summary>
        /// Parsed from EdgeisDirectoryShare with bool.TryParse, so a missing key or any value other
        /// than true or false (in any case) leaves it false. When true, ProcessAlert browses to the
        /// entity guid for folders and to the parent guid for files, and derives the file flag
        /// token from isDirectory.
        /// </summary>
        bool isDirectoryShare = false;
        /// <summary>
        /// Cleared by ValidateDetectedAlertInfo and set to true by the activity-type switches, for
        /// folder variants, so it must be set before the browse guid and the "Folder"/"File" word
        /// are chosen.
        /// </summary>
        internal bool isDirectory = false;
        /// <summary>
        /// Read by ProcessAlert to skip the browse link. Set by GetMessageIDAndParamsForOp for deletes.
        /// </summary>
        internal bool isDeleteActivity = false;
        /// <summary>
        /// Emitted as its own token only when the alert carries a non-empty EdgeVersionGUID.
        /// </summary>
        string versionGuid = "";

        /// <summary>
        /// Set by a case-insensitive Enum.TryParse in ValidateDetectedAlertInfo. A numeric string
        /// also parses, even to a value that no switch case names, and then both message methods
        /// leave the message id at 0.
        /// </summary>
        private ApiMsg.EdgeActivityType activityType;

        /// <summary>
        /// Base part of the console URL, cut before "/webconsole". Once it is non-empty it is never
        /// fetched again for the life of the process. While it is empty, the next browse link
        /// request fetches it again.
        /// </summary>
        static string webConsoleUrl = "";
        /// <summary>
        /// One lock guards both the console URL trimming and the admin email lookup, so those two
        /// sections never run at the same time.
        /// </summary>
        static object lockObj = new object();
        /// <summary>
        /// Shared by all instances. UpdateAdminEmailUrlInCache looks it up again once the
        /// 15-minute cache entry expires.
        /// </summary>
        internal static string adminEmail = "";

        /// <summary>
        /// Wrapper function to let client classes set the share name and share id.
        /// </summary>
        public void SetShareEntityInfo(CvEntitiesMsg.GenericEntity entity)
        {
            // A null entity changes nothing, so the share name and id from the previous call stay
            // in place and are written into the next alert's tokens.
            if (entity != null)
            {
                shareName = entity.shareName;
                shareId = entity.shareId;
            }
        }

        /// <summary>
        /// Static and shared by all instances. In this class it only ever holds the ADMINEMAIL
        /// entry, whose expiry decides how often the admin email is looked up.
        /// </summary>
        static System.Runtime.Caching.MemoryCache qCache = new System.Runtime.Caching.MemoryCache("QMatcherCache");

        /// <summary>
        /// Process detected alert and generate User and Admin alert data objects
        /// </summary>
        /// <param name="alertInfo">alert to process</param>
        /// <returns>Processed alert</returns>
        public override DetectedAlertsDataDetails ProcessAlert(DetectedAlertsInfo alertInfo)
        {
            EvEventManaged logger = new EvEventManaged();
            DetectedAlertsDataDetails alertDetails = new DetectedAlertsDataDetails();
            // The token list is created before validation, so a rejected alert still returns a
            // details object with an empty, non-null list.
            alertDetails.tokVal = new List<TokenValueStruct>();

            if (!ValidateDetectedAlertInfo(alertInfo))
            {
                return alertDetails;
            }

            TokenValueStruct tokVal = new TokenValueStruct();
            List<string> messageParams = new List<string>();
            int messageid = 0;
            string browseUrl = "";
            // This must run before the steps below. It sets isDirectory and isDeleteActivity,
            // which choose the file flag, the browse guid, the Folder/File word and whether the
            // browse link is added. An activity type with no case leaves messageid at 0.
            this.GetMessageIDAndParamsForOp(ref messageid, ref messageParams);

            //populate common fields
            tokVal = new TokenValueStruct();
            // The activity type is sent twice: here as its numeric enum value, and under the next
            // token as its name.
            tokVal.tokenId = 1241515277;
            tokVal.tokenValueList = new List<string>();
            tokVal.tokenValueList.Add(((int)activityType).ToString());
            alertDetails.tokVal.Add(tokVal);

            tokVal = new TokenValueStruct();
            tokVal.tokenId = 1241515278;
            tokVal.tokenValueList = new List<string>();
            tokVal.tokenValueList.Add(activityType.ToString());
            alertDetails.tokVal.Add(tokVal);

            //populate common fields
            tokVal = new TokenValueStruct();
            tokVal.tokenId = 1241515285;
            tokVal.tokenValueList = new List<string>();
            tokVal.tokenValueList.Add(shareName);
            alertDetails.tokVal.Add(tokVal);

            tokVal = new TokenValueStruct();
            tokVal.tokenId = 1241515287;
            tokVal.tokenValueList = new List<string>();
            tokVal.tokenValueList.Add(shareId.ToString());
            alertDetails.tokVal.Add(tokVal);

            // The user name, file name, old name and version guid tokens are left out entirely
            // when their value is null or empty, rather than sent blank.
            if (!string.IsNullOrEmpty(userName))
            {
            tokVal = new TokenValueStruct();
            tokVal.tokenId = 1241514167;
            tokVal.tokenValueList = new List<string>();
            tokVal.tokenValueList.Add(userName);
            alertDetails.tokVal.Add(tokVal);
            }

            tokVal = new TokenValueStruct();
            tokVal.tokenId = 1241515281;
            tokVal.tokenValueList = new List<string>();
            // The file flag is always YES on a non-directory share. On a directory share it is NO
            // for folder activity types and YES otherwise; for example, EdgeEntityCreated on a
            // directory share sets isDirectory and yields NO.
            if(!isDirectoryShare)
            tokVal.tokenValueList.Add("YES"); else
            tokVal.tokenValueList.Add((isDirectory==false) ? "YES":"NO"); 
            alertDetails.tokVal.Add(tokVal);

            if (!string.IsNullOrEmpty(versionGuid))
            {
            tokVal = new TokenValueStruct();
            tokVal.tokenId = 1241515366;
            tokVal.tokenValueList = new List<string>();
            tokVal.tokenValueList.Add(versionGuid);
            alertDetails.tokVal.Add(tokVal);
            }
            
            if (!string.IsNullOrEmpty(fileName))
            {
            tokVal = new TokenValueStruct();
            tokVal.tokenId = 1241515282;
            tokVal.tokenValueList = new List<string>();
            tokVal.tokenValueList.Add(fileName);
            alertDetails.tokVal.Add(tokVal);
            }

            if (!string.IsNullOrEmpty(oldFileName))
            {
            tokVal = new TokenValueStruct();
            tokVal.tokenId = 1241515283;
            tokVal.tokenValueList = new List<string>();
            tokVal.tokenValueList.Add(oldFileName);
            alertDetails.tokVal.Add(tokVal);
            }

            // On a non-directory share the link always targets the entity guid itself. The
            // directory-share split below depends on isDirectory, which GetMessageIDAndParamsForOp
            // set earlier.
            if (!this.isDirectoryShare)
            {
                this.guidForBrowse = entityGuid;
            }
            else
            {
                //if file is directory, parent guid and guidForBrowse are same
                //and incase of file parent guid is where the file resides. so need to redirect to guidForBrowse 
               if (this.isDirectory)
               { 
                   this.guidForBrowse = this.entityGuid; 
               }
               else
               {
                   // A file inside a directory share browses to its parent guid, which stays empty
                   // if the alert had no EdgeParentGUID.
                   this.guidForBrowse = this.parentGuid; 
               }
            }
            
            //populate email specific fields
            if(messageid > 0)
            {
                // Reached only when the activity type matched a case, since every id set in the
                // switch is positive. Each message argument becomes an AuditArgumentInfoXML of
                // type 11, kept in the order the switch added them.
                tokVal = new TokenValueStruct();
                tokVal.tokenId = 1241515249;
                tokVal.valuesParameterized = new List<MessageForToken>();
                tokVal.valuesParameterized.Add(new MessageForToken());
                tokVal.valuesParameterized[0].messageId = messageid;
                tokVal.valuesParameterized[0].messageParams = new List<AuditArgumentInfoXML>();
                tokVal.valuesParameterized[0].messageParams.AddRange(messageParams.Select(x => new AuditArgumentInfoXML
                { type = 11, stringArg = x }));

                alertDetails.tokVal.Add(tokVal);
                
                //Populate digested fields
                int digestMessageId = 0;
                List<string> digestMessageParams = new List<string>();
                // The digest message is built only alongside a full message. For each type, the
                // digest method sets isDirectory to the same value the first method did, so
                // calling it here changes no earlier choice.
                this.GetMessageIDAndParamsForOpForDigest(ref digestMessageId, ref digestMessageParams);
                tokVal = new TokenValueStruct();
                tokVal.tokenId = 1241515284;
                tokVal.valuesParameterized = new List<MessageForToken>();
                tokVal.valuesParameterized.Add(new MessageForToken());
                tokVal.valuesParameterized[0].messageId = digestMessageId;

                tokVal.valuesParameterized[0].messageParams = new List<AuditArgumentInfoXML>();
                tokVal.valuesParameterized[0].messageParams.AddRange(digestMessageParams.Select(x => new AuditArgumentInfoXML
                { type = 11, stringArg = x}));
                alertDetails.tokVal.Add(tokVal);
            }


            if (!isDeleteActivity) //Browse path not applicable to delete alerts
            {
                // Refreshes the static base URL only if it is still empty. When no base URL is
                // known, the link argument below stays an empty string, but the token is still
                // added.
                UpdateWebConsoleUrlInCache();
                if (!string.IsNullOrEmpty(webConsoleUrl))
                {
                    // Same format as GetShareBrowseUrl; for example, shareId 7 and guid g1 give
                    // the query shareFolderId=7&path=g1 after the base URL.
                    browseUrl = string.Format("/webconsole/browse/MyDrive.do?shareFolderId={0}&path={1}", this.shareId, this.guidForBrowse);

                    browseUrl = webConsoleUrl + browseUrl;
                }

                TokenValueStruct tokValConsoleActivity = new TokenValueStruct();
                // The three arguments are, in order, the word Folder or File, the browse link and
                // the file name.
                tokValConsoleActivity.tokenId = 1241515267; 
                tokValConsoleActivity.valuesParameterized = new List<MessageForToken>();
                tokValConsoleActivity.valuesParameterized.Add(new MessageForToken());
                tokValConsoleActivity.valuesParameterized[0].messageId = 1241515266;
                tokValConsoleActivity.valuesParameterized[0].messageParams = new List<AuditArgumentInfoXML>();
                tokValConsoleActivity.valuesParameterized[0].messageParams.Add(new AuditArgumentInfoXML
                {type = 11, stringArg = (isDirectory) ? "Folder" : "File" });
                tokValConsoleActivity.valuesParameterized[0].messageParams.Add(new AuditArgumentInfoXML
                 { type = 11, stringArg = browseUrl });
                tokValConsoleActivity.valuesParameterized[0].messageParams.Add(new AuditArgumentInfoXML
                 { type = 11, stringArg = this.fileName });
                alertDetails.tokVal.Add(tokValConsoleActivity);

            }


            // adminEmail was refreshed by ValidateDetectedAlertInfo for this alert. If the lookup
            // has never returned a response, it stays empty and the token is omitted.
            if (!string.IsNullOrEmpty(adminEmail))
            {
                TokenValueStruct tokValAdmin = new TokenValueStruct();
                tokValAdmin.tokenId = 1241515253;
                tokValAdmin.tokenValueList = new List<string>();
                tokValAdmin.tokenValueList.Add(adminEmail);
                alertDetails.tokVal.Add(tokValAdmin);
            }

            tokVal = new TokenValueStruct();
            tokVal.tokenId = 1241515279;
            tokVal.tokenValueList = new List<string>();
            tokVal.tokenValueList.Add(" ");
            alertDetails.tokVal.Add(tokVal);

            tokVal = new TokenValueStruct();
            tokVal.tokenId = 1241515280;
            tokVal.tokenValueList = new List<string>();
            // The entity guid is sent as is, even when empty, unlike the optional tokens above.
            tokVal.tokenValueList.Add(this.entityGuid);
            alertDetails.tokVal.Add(tokVal);
                        
            tokVal = new TokenValueStruct();
            tokVal.tokenId = 1241513991;
            tokVal.tokenValueList = new List<string>();
            // No format provider is given, so the day and month names follow the current culture
            // of the process.
            tokVal.tokenValueList.Add(alertInfo.createdTime.ToString("ddd MMM dd HH:mm:ss yyyy"));
            alertDetails.tokVal.Add(tokVal);

            tokVal = new TokenValueStruct();
            tokVal.tokenId = 1241515365;
            tokVal.tokenValueList = new List<string>();
            // Whole seconds since the Unix epoch, truncated to int; the subtraction ignores
            // createdTime's DateTimeKind. For example, a time 90.7 seconds past the epoch gives
            // "90".
            tokVal.tokenValueList.Add(((int)(alertInfo.createdTime - new DateTime(1970, 1, 1)).TotalSeconds).ToString());
            alertDetails.tokVal.Add(tokVal);

            tokVal = new TokenValueStruct();
            tokVal.tokenId = 1241515288;
            tokVal.tokenValueList = new List<string>();
            tokVal.tokenValueList.Add("600");
            alertDetails.tokVal.Add(tokVal);

            return alertDetails;

        }


        /// <summary>
        /// Validates incoming alert
        /// </summary>
        /// <param name="alertInfo">Input alert</param>
        /// <returns>True is valid, False otherwise</returns>
        internal bool ValidateDetectedAlertInfo(DetectedAlertsInfo alertInfo)
        {
            WebHandler.AlertClient.NotifierLogger notificationLogger = new WebHandler.AlertClient.NotifierLogger();
            // The checks run in dependency order: the alert, its property map, the activity type
            // key and value, and then the parse. Each failure logs at level 1 and returns false
            // before the per-alert fields are touched, and ProcessAlert then returns without
            // reading them.
            if (alertInfo == null)
            {
                notificationLogger.DebugLvl("CvEdgeAlertProcessor:ValidateDetectedAlertInfo", 1,
                    "Detected alerts object is null. So not processing it.");
                return false;

            }
            int detectedAlertId = alertInfo._id;

            if (alertInfo.properties == null)
            {
                notificationLogger.DebugLvl("CvEdgeAlertProcessor:ValidateDetectedAlertInfo", 1,
                    "Properties missing for detected alerts object for Id [{0}]. So not processing it.", detectedAlertId);
                return false;

            }
 
            // A key present with a null value is rejected the same way as a missing key.
            if (!alertInfo.properties.ContainsKey(CvAlertPropertyType.EdgeActivityType) ||
                alertInfo.properties[CvAlertPropertyType.EdgeActivityType] == null)
            {
                notificationLogger.DebugLvl("CvEdgeAlertProcessor:ValidateDetectedAlertInfo", 1,
                    "Activity Type Property missing for detected alerts object for Id [{0}]. So not processing it.", detectedAlertId);
                return false;
            }
            // The true argument makes the match case-insensitive. On failure, the out parameter
            // resets activityType to its default.
            if (!Enum.TryParse(alertInfo.properties[CvAlertPropertyType.EdgeActivityType], true, out activityType))
            {
                notificationLogger.DebugLvl("CvEdgeAlertProcessor:ValidateDetectedAlertInfo", 1,
                    "Invalid value for property type Activity Type [{0}] for detectedAlerts Id [{1}]. So not processing it.",
                    alertInfo.properties[CvAlertPropertyType.EdgeActivityType], detectedAlertId);
                return false;
            }

            // Per-alert state starts empty, so nothing is left from an earlier alert. The share name
            // and id come from SetShareEntityInfo and are kept.
            fileName = userName = oldFileName = parentName = shareBrowseUrl = entityGuid = parentGuid = versionGuid = "";
            isDirectoryShare = isDirectory = isDeleteActivity = false;
           
            // Each optional property is copied only if its key exists. A present key with a null
            // value copies null, which the IsNullOrEmpty checks in ProcessAlert treat the same as
            // a missing value.
            if (alertInfo.properties.ContainsKey(CvAlertPropertyType.EdgeFileActivityFileName))
                fileName = alertInfo.properties[CvAlertPropertyType.EdgeFileActivityFileName];
           
            // userName can still end up null here if the user object carries none.
            if (alertInfo.user !=null)
                userName = alertInfo.user.userName;

            if (alertInfo.properties.ContainsKey(CvAlertPropertyType.EdgeFileActivityOldFileName))
                oldFileName = alertInfo.properties[CvAlertPropertyType.EdgeFileActivityOldFileName];

            if (alertInfo.properties.ContainsKey(CvAlertPropertyType.EdgeFileActivityParentName))
                parentName = alertInfo.properties[CvAlertPropertyType.EdgeFileActivityParentName];

            if (alertInfo.properties.ContainsKey(CvAlertPropertyType.EdgeShareBrowseUrl))
                shareBrowseUrl = alertInfo.properties[CvAlertPropertyType.EdgeShareBrowseUrl];

            if (alertInfo.properties.ContainsKey(CvAlertPropertyType.EdgeEntityGUID))
                entityGuid = alertInfo.properties[CvAlertPropertyType.EdgeEntityGUID];

            if (alertInfo.properties.ContainsKey(CvAlertPropertyType.EdgeParentGUID))
                parentGuid = alertInfo.properties[CvAlertPropertyType.EdgeParentGUID];

            if (alertInfo.properties.ContainsKey(CvAlertPropertyType.EdgeVersionGUID))
                versionGuid = alertInfo.properties[CvAlertPropertyType.EdgeVersionGUID];

            if (alertInfo.properties.ContainsKey(CvAlertPropertyType.EdgeisDirectoryShare))
                bool.TryParse(alertInfo.properties[CvAlertPropertyType.EdgeisDirectoryShare], out isDirectoryShare);

            // The lookup runs here rather than in ProcessAlert, so the admin email is current
            // before any token is built. The call returns at once while the cached entry is alive.
            UpdateAdminEmailUrlInCache();

            return true;
        }

        /// <summary>
        /// Updates webconsole url in cache is not present
        /// </summary>
        private static void UpdateWebConsoleUrlInCache()
        {

            // Fast path without locking. An empty or null fetched URL is stored as is, so the next
            // caller fetches again.
            if (!string.IsNullOrEmpty(webConsoleUrl))
            {
                return;
            }

            // The fetch runs outside the lock. Only the trimming is serialized, and the shared
            // value is set only once trimmed, so no other thread reads the uncut URL.
            string url = UtilsforAlertProcessing.GetWebconsoleUrl();

            lock (lockObj)
            {
                if (!string.IsNullOrEmpty(url))
                {
                    // Keeps only what comes before the first "/webconsole". A match at index 0, or
                    // no match, leaves the URL whole; for example, a base followed by
                    // /webconsole/x becomes just the base.
                    int index = url.IndexOf("/webconsole");
                    if (index > 0)
                        url = url.Substring(0, index);
                    
                }
                webConsoleUrl = url;
            }
            
        }


        /// <summary>
        /// Builds browse url
        /// </summary>
        /// <param name="shareID">Share Id</param>
        /// <param name="syncPath">Sync Path</param>
        /// <returns>Browse url</returns>
        internal static string GetShareBrowseUrl(int shareID, string syncPath)
        {
            // Same link logic as ProcessAlert, for use outside an alert. It returns an empty
            // string when no console URL can be fetched.
            UpdateWebConsoleUrlInCache();

            string browseUrl = "";
            if (!string.IsNullOrEmpty(webConsoleUrl))
            {
                browseUrl = string.Format("/webconsole/browse/MyDrive.do?shareFolderId={0}&path={1}", shareID, syncPath);

                browseUrl = webConsoleUrl + browseUrl;
            }
            return browseUrl;
        }

        /// <summary>
        /// Retrieves Administrator email id to which the alerts need to be Notified
        /// </summary>
        internal static void UpdateAdminEmailUrlInCache()
        {

            // The expiry is absolute: the entry is dropped 15 minutes after it was added, however
            // often it is read, which forces a new lookup.
            int qCacheTimeout = 15; //15 minutes
            string cKey = "ADMINEMAIL";
            if (qCache.Get(cKey) != null)
            {
                return;
            }
            
            // The cache check inside the lock keeps concurrent callers from issuing duplicate
            // lookups once one has stored a value.
            lock (lockObj)
            {
                if (qCache.Get(cKey) == null)
                {
                    //populate alert details request
                    ApiMsg.NTGetAlertNotifDetailsReq alertReq = new ApiMsg.NTGetAlertNotifDetailsReq();

                    alertReq.alertTypeId = (int)CVGuiMsg.ALERT_TYPE_ID.CV_GUI_SUPERIOR_FILE_SYNC_ALERT;
                    //populate alert details response
                    ApiMsg.NTGetAlertNotifDetailsResp alertResp = UtilsforAlertProcessing.GetAlertDetailsForNotif(alertReq);
                    // A null response stores nothing, so adminEmail keeps its last value and the
                    // next call looks up again instead of waiting 15 minutes.
                    if (alertResp != null)
                    {
                        adminEmail = alertResp.adminEmail;

                        // Uses the same literal as cKey, so the Get checks above find this entry.
                        qCache.Add(new CacheItem("ADMINEMAIL", adminEmail), new CacheItemPolicy()
                        {
                            AbsoluteExpiration = DateTime.Now.AddMinutes(qCacheTimeout)
                        });
                    }

                }
            }
        }

        /// <summary>
        /// Maps activityType to the full message id and its arguments, appending to the caller's
        /// list, which must be non-null. Folder variants set isDirectory and both delete variants
        /// set isDeleteActivity; the File variants and the upload and download types set neither
        /// flag. Argument order varies by type: renames give old name, new name, user, share; moves
        /// give name, new parent, user, share; share types give share, user; uploads and downloads
        /// give name, share, user. Unknown types change nothing.
        /// </summary>
        internal void GetMessageIDAndParamsForOp(ref int messageId, ref List<string> messageParams)
        {
            switch(this.activityType)
            {
                case ApiMsg.EdgeActivityType.EdgeEntityCreated:
                    messageId =  0x23000CA5;
                    messageParams.Add(fileName);
                    messageParams.Add(userName);
                    messageParams.Add(shareName);
                    isDirectory = true;
                    break;
                case ApiMsg.EdgeActivityType.EdgeEntityCreatedFile:
                    messageId =  0x23000CA4;
                    messageParams.Add(fileName);
                    messageParams.Add(userName);
                    messageParams.Add(shareName);
                    break;
                case ApiMsg.EdgeActivityType.EdgeEntityRenamed:
                    messageId =  0x23000CAE;
                    messageParams.Add(oldFileName);
                    messageParams.Add(fileName);
                    messageParams.Add(userName);
                    messageParams.Add(shareName);
                    isDirectory=true;
                    break;
                case ApiMsg.EdgeActivityType.EdgeEntityRenamedFile:
                    messageId =  0x23000CAD;
                    messageParams.Add(oldFileName);
                    messageParams.Add(fileName);
                    messageParams.Add(userName);
                    messageParams.Add(shareName);
                    break;
                case ApiMsg.EdgeActivityType.EdgeEntityMoved:
                    messageId =  0x23000CAC;
                    messageParams.Add(fileName);
                    messageParams.Add(parentName);
                    messageParams.Add(userName);
                    messageParams.Add(shareName);
                    isDirectory=true;
                    break;
                case ApiMsg.EdgeActivityType.EdgeEntityMovedFile:
                    messageId =  0x23000CAB;
                    messageParams.Add(fileName);
                    messageParams.Add(parentName);
                    messageParams.Add(userName);
                    messageParams.Add(shareName);
                    break;
                case ApiMsg.EdgeActivityType.EdgeEntityDeleted:
                    messageId =  0x23000CA7;
                    messageParams.Add(fileName);
                    messageParams.Add(userName);
                    messageParams.Add(shareName);
                    isDirectory=true;
                    isDeleteActivity=true;
                    break;
                case ApiMsg.EdgeActivityType.EdgeEntityDeletedFile:
                    messageId =  0x23000CA6;
                    messageParams.Add(fileName);
                    messageParams.Add(userName);
                    messageParams.Add(shareName);
                    isDeleteActivity=true;
                    break;
                // Unlike the deleted variants, the removed variants leave isDeleteActivity false,
                // so their alerts still get a browse link.
                case ApiMsg.EdgeActivityType.EdgeEntityRemoved:
                    messageId =  0x23000CAA;
                    messageParams.Add(fileName);
                    messageParams.Add(userName);
                    messageParams.Add(shareName);
                    isDirectory=true;
                    break;
                case ApiMsg.EdgeActivityType.EdgeEntityRemovedFile:
                    messageId =  0x23000CA9;
                    messageParams.Add(fileName);
                    messageParams.Add(userName);
                    messageParams.Add(shareName);
                    break;
                case ApiMsg.EdgeActivityType.EdgeShareShared:
                    messageId =  0x23000CB0;
                    messageParams.Add(shareName);
                    messageParams.Add(userName);
                    isDirectory=true;
                    break;
                case ApiMsg.EdgeActivityType.EdgeShareSharedFile:
                    messageId =  0x23000CAF;
                    messageParams.Add(shareName);
                    messageParams.Add(userName);
                    break;
                case ApiMsg.EdgeActivityType.EdgeShareUnshared:
                    messageId =  0x23000CB1;
                    messageParams.Add(shareName);
                    messageParams.Add(userName);
                    isDirectory=true;
                    break;
                // Shares its message id with the folder case. Only isDirectory differs, which
                // changes the Folder/File word and the browse guid.
                case ApiMsg.EdgeActivityType.EdgeShareUnsharedFile:
                    messageId =  0x23000CB1;
                    messageParams.Add(shareName);
                    messageParams.Add(userName);
                    break;
                case ApiMsg.EdgeActivityType.EdgeSharePrivilegesModified:
                    isDirectory = true;
                    messageId =  0x23000CA8;
                    messageParams.Add(shareName);
                    messageParams.Add(userName);
                    break;
                // Same message id as the folder case. Only the isDirectory flag separates the two.
                case ApiMsg.EdgeActivityType.EdgeSharePrivilegesModifiedFile:
                    messageId =  0x23000CA8;
                    messageParams.Add(shareName);
                    messageParams.Add(userName);
                    break;
                case ApiMsg.EdgeActivityType.EdgeFileDownloaded:
                    messageId =  0x23000DE5;
                    messageParams.Add(fileName);
                    messageParams.Add(shareName);
                    messageParams.Add(userName);
                    break;
                case ApiMsg.EdgeActivityType.EdgeFileUploaded:
                    messageId =  0x23000DE4;
                    messageParams.Add(fileName);
                    messageParams.Add(shareName);
                    messageParams.Add(userName);
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// Picks the shorter digest message for the same activityType. It passes names only, with
        /// no user or share, and no arguments at all for share, unshare and privilege changes.
        /// Uploads and downloads reuse the full message ids. It sets isDirectory the same way
        /// GetMessageIDAndParamsForOp does but never sets isDeleteActivity, so the delete flag
        /// comes only from that method.
        /// </summary>
        internal void GetMessageIDAndParamsForOpForDigest(ref int messageId, ref List<string> messageParams)
        {
            switch (this.activityType)
            {
                case ApiMsg.EdgeActivityType.EdgeEntityCreated:
                    messageId = 0x23000D5A;
                    messageParams.Add(fileName);
                    isDirectory = true;
                    break;
                case ApiMsg.EdgeActivityType.EdgeEntityCreatedFile:
                    messageId = 0x23000D59;
                    messageParams.Add(fileName);
                    break;
                case ApiMsg.EdgeActivityType.EdgeEntityRenamed:
                    messageId = 0x23000D63;
                    messageParams.Add(oldFileName);
                    messageParams.Add(fileName);
                    isDirectory = true;
                    break;
                case ApiMsg.EdgeActivityType.EdgeEntityRenamedFile:
                    messageId = 0x23000D62;
                    messageParams.Add(oldFileName);
                    messageParams.Add(fileName);
                    break;
                case ApiMsg.EdgeActivityType.EdgeEntityMoved:
                    messageId = 0x23000D61;
                    messageParams.Add(fileName);
                    messageParams.Add(parentName);
                    isDirectory = true;
                    break;
                case ApiMsg.EdgeActivityType.EdgeEntityMovedFile:
                    messageId = 0x23000D60;
                    messageParams.Add(fileName);
                    messageParams.Add(parentName);
                    break;
                case ApiMsg.EdgeActivityType.EdgeEntityDeleted:
                    messageId = 0x23000D5C;
                    messageParams.Add(fileName);
                    isDirectory = true;
                    break;
                case ApiMsg.EdgeActivityType.EdgeEntityDeletedFile:
                    messageId = 0x23000D5B;
                    messageParams.Add(fileName);
                    break;
                case ApiMsg.EdgeActivityType.EdgeEntityRemoved:
                    messageId = 0x23000D5F;
                    messageParams.Add(fileName);
                    isDirectory = true;
                    break;
                case ApiMsg.EdgeActivityType.EdgeEntityRemovedFile:
                    messageId = 0x23000D5E;
                    messageParams.Add(fileName);
                    break;
                case ApiMsg.EdgeActivityType.EdgeShareShared:
                    messageId = 0x23000D65;
                    isDirectory = true;
                    break;
                case ApiMsg.EdgeActivityType.EdgeShareSharedFile:
                    messageId = 0x23000D64;
                    break;
                case ApiMsg.EdgeActivityType.EdgeShareUnshared:
                    messageId = 0x23000D66;
                    isDirectory = true;
                    break;
                case ApiMsg.EdgeActivityType.EdgeShareUnsharedFile:
                    messageId = 0x23000D66;
                    break;
                case ApiMsg.EdgeActivityType.EdgeSharePrivilegesModified:
                    isDirectory = true;
                    messageId = 0x23000D5D;
                    break;
                case ApiMsg.EdgeActivityType.EdgeSharePrivilegesModifiedFile:
                    messageId = 0x23000D5D;
                    break;
                case ApiMsg.EdgeActivityType.EdgeFileDownloaded:
                    messageId = 0x23000DE5;
                    messageParams.Add(fileName);
                    break;
                case ApiMsg.EdgeActivityType.EdgeFileUploaded:
                    messageId = 0x23000DE4;
                    messageParams.Add(fileName);
                    break;
                default:
                    break;
            }
        }
    }
}
