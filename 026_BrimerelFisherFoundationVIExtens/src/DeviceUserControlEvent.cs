using System.Collections.Generic;

namespace BrimerelFisher.Foundation.VIExtension
{
    /// <summary>
    /// Defines the passed in objects from the user control
    /// </summary>
    public class DeviceUserControlEvent
    {
        #region Properties

        /// <summary>
        /// Gets or sets the device user control id
        /// </summary>
        public string DeviceUserControlId { get; set; }

        /// <summary>
        /// Default string comparer, so names are matched case-sensitively.
        /// </summary>
        private readonly Dictionary<string /* object name */, object /* object value*/> _nameValuePairs =
            new Dictionary<string, object>();
        
        /// <summary>
        /// Gets the passed parameter collection,
        /// all objects added through the override method Add shall be within this collection object
        /// </summary>
        public Dictionary<string /* object name */, object /* object value*/> NameValuePairs
        {
            // Returns the live dictionary, so callers writing to it directly bypass the checks in
            // Add.
            get { return _nameValuePairs; }
        }

        #endregion
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="deviceUserControlId">The device user control id</param>
        public DeviceUserControlEvent(string deviceUserControlId)
        {
            DeviceUserControlId = deviceUserControlId;
        }

        #endregion
        #region Public methods

        /// <summary>
        /// Adds a object to the event
        /// </summary>
        /// <param name="name">The object name</param>
        /// <param name="value">The object value</param>
        public void Add(string name, object value)
        {
            // Empty names and null values are dropped, so Add cannot store null or clear an entry.
            if (string.IsNullOrEmpty(name) || null == value)
                return;

            // A repeated name replaces the earlier value instead of throwing.
            if (_nameValuePairs.ContainsKey(name))
            {
                _nameValuePairs[name] = value;
                return;
            }

            _nameValuePairs.Add(name, value);
        }

        #endregion
    }
}
