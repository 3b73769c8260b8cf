// Stand-in for the product's outside library GALLANIX.WebHandler.AlertClient (the alert
// service's client side and its model): only the members that src/ uses.
using CvEntitiesMsg;
using System;
using System.Collections.Generic;

namespace GALLANIX.WebHandler.AlertClient
{
    public class NotifierLogger
    {
        public void DebugLvl(string function, int level, string format, params object[] args)
        {
            Console.Error.WriteLine("{0} [{1}] {2}", function, level, string.Format(format, args));
        }
    }
}

namespace GALLANIX.WebHandler.AlertClient.Model
{
    public enum CvAlertPropertyType
    {
        EdgeActivityType,
        EdgeFileActivityFileName,
        EdgeFileActivityOldFileName,
        EdgeFileActivityParentName,
        EdgeShareBrowseUrl,
        EdgeEntityGUID,
        EdgeParentGUID,
        EdgeVersionGUID,
        EdgeisDirectoryShare
    }

    public class DetectedAlertsInfo
    {
        public int _id;
        public Dictionary<CvAlertPropertyType, string> properties;
        public AlertUser user;
        public DateTime createdTime;
        public List<GenericEntity> genericEntities;
    }

    public class AlertUser
    {
        public string userName;
    }
}
