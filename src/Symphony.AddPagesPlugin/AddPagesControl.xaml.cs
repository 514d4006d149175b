/*
 * Supplies a toolbar panel that appends pages to the open PDF and stamps template text on them.
 * The constructor groups the saved text lines into named templates for the combo box. The button
 * handler checks that the document is saved, unsigned and has no filled elements, then closes it,
 * rewrites the file on disk and reopens it. The rewrite either inserts blank pages shaped like the
 * last page or copies in a second PDF a given number of times. Both routes draw the selected
 * template's phrases over each new page.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Wondernet.Concord.EE.IExtensions;
using iTextSharp.text.pdf;
using System.Linq;
using iTextSharp.text;

namespace Symphony.AddPagesPlugin
{
  /// <summary>
  /// Exporting this class as ICustomToolbarControls and IDocumentInfo extension
  /// </summary>
  [Export(typeof(ICustomToolbarControls))]
  [Export(typeof(IDocumentInfo))]
  public partial class AddPagesControl : ConcordCustomControl, ICustomToolbarControls, IDocumentInfo
  {
    private static readonly Logger logger;
    /// <summary>
    /// Maps a template name to its 'X:Y|text' lines. The constructor fills it, and both page-adding
    /// routes read it using the combo box's selected value as the key.
    /// </summary>
    IDictionary<string, List<string>> templatePhrases = new Dictionary<string, List<string>>();

    static AddPagesControl()
    {
      logger = LogManager.GetLogger(nameof(AddPagesControl));

      logger.Info(Assembly.GetExecutingAssembly().GetName().FullName);
    }

    public AddPagesControl()
    {
      this.InitializeComponent();

      this.txtNumOfPages.Text = Properties.Settings.Default.NumOfPages.ToString();

      // A line containing '|' is a phrase for the most recent line without one, which acts as a
      // template name. For example A, 1:2|x, B, 3:4|y gives A → [1:2|x] and B → [3:4|y]; phrases
      // before any name go under the empty key.
      var templates = Properties.Settings.Default.TextToAdd.Cast<string>().ToArray();
      var key = string.Empty;

      // The empty key is always present, so the combo box gets at least one entry.
      this.templatePhrases.Add(key, new List<string>());

      foreach (var value in templates)
      {
        if (value.Contains('|'))
        {
          // A name only becomes a key once a phrase follows it, and a repeated name appends to its
          // earlier list.
          if (this.templatePhrases.ContainsKey(key))
            this.templatePhrases[key].Add(value);
          else
            this.templatePhrases.Add(key, new List<string> { value });
        }
        else
          key = value;
      }

      foreach (var k in this.templatePhrases.Keys)
        this.comboTemplates.Items.Add(k);

      this.comboTemplates.SelectedIndex = 0;
    }

    public Panel Container => this.itemPanel;

    private void AddPageButton_Click(object sender, RoutedEventArgs e)
    {
      logger.Trace("=> 'AddPageButton_Click()'");

      if (string.IsNullOrEmpty(this.PDFFilePath))
        return;

      // Pages are only added to a saved document with no signatures and no filled elements,
      // because the file on disk is rewritten and then reopened.
      if (this.DocumentDirty || this.SignaturesInfo.Any(si => si.IsSigned) || this.ElementsInfo.Any(ei => ei.Filled))
      {
        MessageBox.Show(Application.Current.MainWindow, "PDF Signed or not saved", "App Pages Plugin", MessageBoxButton.OK, MessageBoxImage.Exclamation);
        return;
      }

      // A count that is not a number or lies outside 1 to 10 falls back to the last saved count,
      // which is shown again. A valid count is stored for next time.
      if (!int.TryParse(this.txtNumOfPages.Text, out int num) || num <= 0 || num > 10)
      {
        num = Properties.Settings.Default.NumOfPages;
        this.txtNumOfPages.Text = num.ToString();
      }
      else
      {
        Properties.Settings.Default.NumOfPages = num;
        Properties.Settings.Default.Save();
      }

      // The path is kept so the same file can be reopened once it has been closed and overwritten.
      var pdfPath = this.PDFFilePath;

      this.CloseDocument(true);

      if (Properties.Settings.Default.UseMerge)
        this.MergePagesToPdf(pdfPath, num);
      else
        this.AddPagesToPdf(pdfPath, num);

      this.OpenDocument(pdfPath);
    }

    /// <summary>
    /// Inserts num pages after the last one, each with the last page's size and rotation, and
    /// stamps the selected template's phrases on top. With 3 pages and num 2, pages 4 and 5 are
    /// inserted. Failures are not caught here.
    /// </summary>
    private void AddPagesToPdf(string pdfPath, int num)
    {
      logger.Trace(() => $"=> 'AddPagesToPdf({pdfPath}, {num})'");

      PdfReader reader = new PdfReader(pdfPath);
      PdfStamper pdfStamper = null;

      // The result is built in memory because the reader still has the same file open.
      var outputStream = new MemoryStream();

      try
      {
        pdfStamper = new PdfStamper(reader, outputStream);

        int numOfPages = reader.NumberOfPages;
        Rectangle rect = reader.GetPageSizeWithRotation(numOfPages);
        BaseColor color = new BaseColor(Properties.Settings.Default.FontColor);

        //Append pages sized like the last page
        for (int i = numOfPages + 1; i <= numOfPages + num; i++)
        {
          pdfStamper.InsertPage(i, rect);

          PdfContentByte over = pdfStamper.GetOverContent(i);

          over.SetColorFill(color);

          foreach (var phrase in CustomPhrase.ParseCollection(this.templatePhrases[this.comboTemplates.SelectedValue.ToString()]).ToList())
            ColumnText.ShowTextAligned(over, Element.ALIGN_LEFT, phrase.Phrase, phrase.X, phrase.Y, 0);
        }

        pdfStamper.Close();
        // Nulling each object after closing it keeps the finally block from closing it a second
        // time.
        pdfStamper = null;

        reader.Close();
        reader = null;

        // The file is overwritten only after both reader and stamper are closed, so an earlier
        // exception leaves it unchanged.
        File.WriteAllBytes(pdfPath, outputStream.ToArray());
        
      }
      finally
      {
        pdfStamper?.Close();
        reader?.Close();
        outputStream.Dispose();
      }
    }

    /// <summary>
    /// Copies every page of the open PDF, then appends all pages of the PDF2Merge file num times
    /// and stamps the phrases on each appended page. With 4 original pages, a 2-page PDF2Merge file
    /// and num 3, the result has 4 + 6 = 10 pages. Errors are logged and shown to the user.
    /// </summary>
    private void MergePagesToPdf(string pdfPath, int num)
    {
      logger.Trace(() => $"=> 'MergePagesToPdf({pdfPath}, {num})'");
      logger.Trace(() => "PDF pages to merge: " + Properties.Settings.Default.PDF2Merge);

      Document document = new Document();

      var outputStream = new MemoryStream();
      PdfCopy pdfCopy = null;
      PdfReader reader = null;
      var merged = false;

      try
      {
        pdfCopy = new PdfCopy(document, outputStream);
        
        document.Open();

        reader = new PdfReader(pdfPath);
        reader.ConsolidateNamedDestinations();

        for (int i = 1; i <= reader.NumberOfPages; i++)
        {
          PdfImportedPage page = pdfCopy.GetImportedPage(reader, i);
          pdfCopy.AddPage(page);
        }

        // Form fields of the source are carried over, and the same is done for each appended copy.
        if (reader.AcroForm != null)
          pdfCopy.CopyAcroForm(reader);

        reader.Close();

        var phrases = CustomPhrase.ParseCollection(this.templatePhrases[this.comboTemplates.SelectedValue.ToString()]).ToList();
        logger.Trace("Phrases: {0}", phrases.Count);

        BaseColor color = new BaseColor(Properties.Settings.Default.FontColor);

        for (int i = 0; i < num; ++i)
        {
          // The merge file is opened anew for each copy and closed at the end of that pass. A
          // reader left open by an exception is closed in finally.
          reader = new PdfReader(Properties.Settings.Default.PDF2Merge);
          reader.ConsolidateNamedDestinations();

          for (int j = 1; j <= reader.NumberOfPages; j++)
          {
            PdfImportedPage page = pdfCopy.GetImportedPage(reader, j);

            var stamp = pdfCopy.CreatePageStamp(page);
            var over = stamp.GetOverContent();

            over.SetColorFill(color);

            foreach (var phrase in phrases)
              ColumnText.ShowTextAligned(over, Element.ALIGN_LEFT, phrase.Phrase, phrase.X, phrase.Y, 0);

            // Applies the drawn overlay to the imported page, so it must run before the page is
            // added.
            stamp.AlterContents();

            pdfCopy.AddPage(page);
          }

          if (reader.AcroForm != null)
            pdfCopy.CopyAcroForm(reader);

          reader.Close();
        }

        merged = true;
      }
      catch (Exception ex)
      {
        logger.Error(ex);
        MessageBox.Show(Application.Current.MainWindow, "Failed to add pages. Error: " + ex.Message, "App Pages Plugin", MessageBoxButton.OK, MessageBoxImage.Error);
      }
      finally
      {
        pdfCopy?.Close();
        document?.Close();
        reader?.Close();

        // The file is replaced only when every page was merged; after an error it is left as it
        // was.
        if (merged)
          File.WriteAllBytes(pdfPath, outputStream.ToArray());
        outputStream?.Dispose();
      }
    }

    /// <summary>
    /// Enables or disables the count box and add button, and returns the state it applied. With no
    /// argument, they are enabled only when a file is open, saved and unsigned.
    /// </summary>
    private bool ToggleControl(bool? state = null)
    {
      logger.Trace(() => $"=> 'ToggleControl({state})'");

      bool _state = true;

      if (!state.HasValue)
      {
        if (string.IsNullOrEmpty(this.PDFFilePath) || this.DocumentDirty || this.SignaturesInfo.Any(si => si.IsSigned))
          _state = false;
      }
      else
        _state = state.Value;

      this.txtNumOfPages.IsEnabled = this.btnAddPage.IsEnabled = _state;

      logger.Trace(() => $"<= 'ToggleControl()', return value: {_state}");

      return _state;
    }
  }
}
