/*
 * Logs a server-side management activity for a project, passing the project name to the base
 * entry. The project and batch GUIDs, the activity text and its status, and the image count follow
 * the base layout as pipe-separated fields.
 */
using System;

namespace IPSxCore
{
    public class ServerData : LogData
    {
        #region Fields

        private readonly Guid _projectId;
        private readonly Guid _batchId;
        private readonly string _activity;
        private readonly string _activityStatus;
        private readonly int _imageCount;

        #endregion

        #region Constructors

        /// <summary>
        /// The constructor only copies its arguments into read-only fields; nothing is validated,
        /// so empty GUIDs or null strings are logged as given.
        /// </summary>
        public ServerData(ActivityId activityId, string projectName, Guid projectId, Guid batchId, string activity, string activityStatus, int imageCount) :
            base(ActivityCategory.Manage, activityId, projectName)
        {
            _batchId = batchId;
            _projectId = projectId;
            _activity = activity;
            _activityStatus = activityStatus;
            _imageCount = imageCount;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The GUIDs are formatted with their default hyphenated form, and null strings become
        /// empty fields, so the field count stays fixed.
        /// </summary>
        public override string Layout() { return $"{base.Layout()}|{_projectId}|{_batchId}|{_activity}|{_activityStatus}|{_imageCount}"; }

        #endregion
    }
}
