// Stands in for the host PDF application, which is not rebuilt: it loads the plug-ins' MEF exports,
// hands each the PDF named on the command line, and shows their toolbar controls in one window.
using System;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Wondernet.Concord.EE.IExtensions;

namespace Host
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            var app = new Application();
            var container = new CompositionContainer(new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory, "*plugin.dll"));

            foreach (var document in container.GetExportedValues<IDocumentInfo>())
                document.PDFFilePath = args.FirstOrDefault();

            var toolbar = new StackPanel { Orientation = Orientation.Horizontal };
            foreach (var control in container.GetExportedValues<ICustomToolbarControls>())
                toolbar.Children.Add((UIElement)control);

            app.Run(new Window { Title = "Host", Content = toolbar, SizeToContent = SizeToContent.WidthAndHeight });
        }
    }
}
