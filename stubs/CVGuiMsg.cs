// Stand-in for the product's outside library CVGuiMsg: only the members that src/ uses. The two
// ids that CvEdgeAlertProcessor also sends as numbers keep those numbers.
namespace CVGuiMsg
{
    public enum ALERT_TYPE_ID
    {
        CV_GUI_SUPERIOR_FILE_SYNC_ALERT = 0x48
    }

    public enum GuiMessagesID
    {
        EMAIL_TO = 1,
        ALERT_DETAIL,
        CV_GUI_CVFS_DIGEST_TEMPLATE,
        DETECTED_TIME_LOCAL,
        DETECTED_TIME_UTC,
        SPACE_USED,
        DISPLAYNAME,
        ADMIN_EMAIL = 1241515253,
        DETECTED_TIME = 1241513991
    }
}
