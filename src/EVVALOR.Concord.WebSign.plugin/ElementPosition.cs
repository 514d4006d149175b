namespace EVVALOR.Concord.WebSign.plugin
{
    #region Generics

    /// <summary>
    /// Element position container class, to be serialized by Json and sent to WebSign server
    /// </summary>
    public class ElementPosition
    {
        #region Properties
        // Position of the target element on the PDF page
        /// <value>
        /// Page number
        /// </value>
        public int PageNumber { get; set; }

        /// <value>
        /// Current page rounds, will provide widget type - normally 1 for a signature position
        /// </value>
        public int Round { get; set; } = 1;

        /// <value>
        /// The X coordinates of the left bottom location
        /// </value>
        public float X { get; set; }
        /// <value>
        /// The Y coordinates of the left bottom location
        /// </value>
        public float Y { get; set; }
        /// <value>
        /// Widget Width
        /// </value>
        public float Width { get; set; }
        /// <value>
        /// Widget Height
        /// </value>
        public float Height { get; set; }

        /// <value>
        /// ObjectKind string - used by server to distinguish between objects.
        /// </value>
        public string ObjectKind { get; protected set; }
        #endregion
    }
    #endregion

    #region Specific

    /// <summary>
    /// specific Signature element position class 
    /// </summary>
    public class SigPosition : ElementPosition
    {
        #region Constructor

        /// <summary>
        /// ObjectKind is the only field the server uses to tell a signature position from an image
        /// position, so this literal must match what the server expects.
        /// </summary>
        public SigPosition() { ObjectKind = "Signature"; }
        #endregion
    }

    /// <summary>
    /// specific Image element position class 
    /// </summary>
    public class ImagePosition : ElementPosition
    {
        #region Constructor

        /// <summary>
        /// Same rule as SigPosition: the "Image" literal is what the server keys on, and the setter
        /// is protected so only subclasses can fix it.
        /// </summary>
        public ImagePosition() { ObjectKind = "Image"; }
        #endregion
    }
    #endregion
}
