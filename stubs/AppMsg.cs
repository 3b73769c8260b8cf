// Stand-in for the product's outside library AppMsg (the alert messages and their tokens): only
// the members that src/ uses, as plain public fields.
using System.Collections.Generic;

namespace AppMsg
{
    public class AlertDetail
    {
        public AlertDefinition alert;
        public int locale;
    }

    public class AlertDefinition
    {
        public AlertReference alert;
    }

    public class AlertReference
    {
        public int id;
    }

    public class TokenValueStruct
    {
        public int tokenId;
        public List<string> tokenValueList;
        public List<MessageForToken> valuesParameterized;
        public ShareDataForDigest shareData;
    }

    public class MessageForToken
    {
        public int messageId;
        public List<AuditArgumentInfoXML> messageParams;
    }

    public class AuditArgumentInfoXML
    {
        public int type;
        public string stringArg;
    }

    public class DetectedAlertsDataDetails
    {
        public List<TokenValueStruct> tokVal;
    }

    public class DetectedAlertsData
    {
        public AlertEntity alertEntity;
        public int locale;
        public List<DetectedAlertsDataDetails> details;
    }

    public class AlertEntity
    {
        public ulong alertId;
    }

    public class ShareDataForDigest
    {
        public SyncWebFolderEntity shareEntity;
        public string shareBrowseUrl;
        public List<ShareActivity> shareActivities;
    }

    public class SyncWebFolderEntity
    {
        public int syncWebFolderId;
        public string syncWebFolderName;
    }

    public class ShareActivity
    {
        public string detectedTime;
        public string performedBy;
        public MessageForToken message;
    }
}
