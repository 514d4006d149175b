/*
 * Exported to the host through MEF both as a toolbar control and as a document-info receiver, this
 * button opens the web-sign dialog modally for the open PDF, passing the signature and element
 * lists the host set.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Wondernet.Concord.EE.IExtensions;

namespace EVVALOR.Concord.WebSign.plugin
{
    /// <summary>
    /// Toolbar button that opens WebSignWin for the open document
    /// </summary>
    [Export(typeof(ICustomToolbarControls))]
    [Export(typeof(IDocumentInfo))]
    public partial class WebSignControl : ConcordCustomControl, ICustomToolbarControls, IDocumentInfo
    {
        public WebSignControl()
        {
            InitializeComponent();
        }

        public Panel Container => itemPanel;

        private void BtnWebSign_Click(object sender, RoutedEventArgs e)
        {
            // With no PDF open, a click does nothing.
            if (string.IsNullOrEmpty(PDFFilePath))
                return;

            new WebSignWin(PDFFilePath, SignaturesInfo, ElementsInfo).ShowDialog();
        }
    }
}
