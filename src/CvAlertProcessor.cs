using AppMsg;
using CvEntitiesMsg;
using GALLANIX.WebHandler.AlertClient.Model;
using System.Collections.Generic;

namespace GALLANIX.WebHandler.AlertProcessor
{
    /// <summary>
    /// Base of the alert processors. The hosting alert service sets alertDetail and calls
    /// ProcessAlert per detected alert, or UpdateDigestData per alert and GenerateDigestAlert once.
    /// </summary>
    public abstract class CvAlertProcessor
    {
        /// <summary>
        /// The alert definition that the hosting service hands in.
        /// </summary>
        public AlertDetail alertDetail;

        public virtual DetectedAlertsDataDetails ProcessAlert(DetectedAlertsInfo alertInfo)
        {
            return null;
        }

        public virtual void GenerateDigestAlert()
        {
        }

        public virtual void UpdateDigestData(DetectedAlertsInfo alertInfo, List<GenericEntity> recipients)
        {
        }
    }
}
