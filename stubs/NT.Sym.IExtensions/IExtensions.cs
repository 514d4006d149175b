// Stand-in for the host PDF application's extension types (assembly NT.Sym.IExtensions): only the
// members that the plug-ins use. The host itself is not rebuilt; these members act on the document
// information that the host hands in through IDocumentInfo.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Wondernet.Concord.EE.IExtensions
{
    /// <summary>
    /// A toolbar control found by the host; Container is the panel the host shows.
    /// </summary>
    public interface ICustomToolbarControls
    {
        Panel Container { get; }
    }

    /// <summary>
    /// The open document's state, set by the host.
    /// </summary>
    public interface IDocumentInfo
    {
        string PDFFilePath { get; set; }
        bool DocumentDirty { get; set; }
        IList<SignatureInfo> SignaturesInfo { get; set; }
        IList<ElementInfo> ElementsInfo { get; set; }
    }

    public class SignatureInfo
    {
        public bool IsSigned { get; set; }
        public int PageNumber { get; set; }
        public Rect Position { get; set; }
    }

    public class ElementInfo
    {
        public enum ElenentInfoType
        {
            Image_WithoutFile
        }

        public ElenentInfoType ElementType { get; set; }
        public bool Filled { get; set; }
        public int PageNumber { get; set; }
        public Rect Position { get; set; }
    }

    /// <summary>
    /// Base of the plug-ins' controls: the document's state and the host's document commands.
    /// </summary>
    public class ConcordCustomControl : UserControl
    {
        public string PDFFilePath { get; set; }
        public bool DocumentDirty { get; set; }
        public IList<SignatureInfo> SignaturesInfo { get; set; } = new List<SignatureInfo>();
        public IList<ElementInfo> ElementsInfo { get; set; } = new List<ElementInfo>();

        public void SaveDocument() => DocumentDirty = false;

        public void CloseDocument(bool force) => PDFFilePath = null;

        public void OpenDocument(string path) => PDFFilePath = path;

        public void MinimizeMainWindow() => Application.Current.MainWindow.WindowState = WindowState.Minimized;
    }
}
