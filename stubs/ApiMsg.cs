// Stand-in for the product's outside library ApiMsg (the management server's API messages):
// only the members that src/ uses, as plain public fields.
using CvEntitiesMsg;
using System.Collections.Generic;

namespace ApiMsg
{
    public enum EdgeActivityType
    {
        EdgeEntityCreated,
        EdgeEntityCreatedFile,
        EdgeEntityRenamed,
        EdgeEntityRenamedFile,
        EdgeEntityMoved,
        EdgeEntityMovedFile,
        EdgeEntityDeleted,
        EdgeEntityDeletedFile,
        EdgeEntityRemoved,
        EdgeEntityRemovedFile,
        EdgeShareShared,
        EdgeShareSharedFile,
        EdgeShareUnshared,
        EdgeShareUnsharedFile,
        EdgeSharePrivilegesModified,
        EdgeSharePrivilegesModifiedFile,
        EdgeFileDownloaded,
        EdgeFileUploaded
    }

    public class NTGetAlertNotifDetailsReq
    {
        public int alertTypeId;
        public List<int> shareIds;
    }

    public class NTGetAlertNotifDetailsResp
    {
        public string adminEmail;
        public List<NTShareDetailResp> shareResp;
    }

    public class NTShareDetailResp
    {
        public GenericEntity shareEntity;
        public string syncPath;
        public string browseUrl;
    }
}
