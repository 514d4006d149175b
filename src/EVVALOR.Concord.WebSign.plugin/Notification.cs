namespace EVVALOR.Concord.WebSign.plugin
{
    /// <summary>
    /// WebSign notification container class, to be serialized by Json and sent to WebSign server
    /// </summary>
    public class Notification
    {
        #region Properties
        
        /// <value>
        /// Signer full name
        /// </value>
        public string Name { get; set; }
        /// <value>
        /// Signer email address
        /// </value>
        public string Email { get; set; }
        /// <value>
        /// Signer mobile phone number
        /// </value>
        public string MobilePhone { get; set; }

        #endregion
    }
}
