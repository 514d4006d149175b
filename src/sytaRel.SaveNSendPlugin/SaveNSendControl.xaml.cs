/*
 * Adds a toolbar button to the host document viewer that emails the open PDF to an address found
 * in its own text, then closes the document and can archive it. The click handler saves pending
 * edits and asks for confirmation when nothing is signed. It then extracts the recipient by
 * stripping the PDF text with PDFBox and applying the configured regex, checks the required
 * settings, and sends through SMTPHelper. Only after a successful send is the document closed,
 * moved into the archive folder under a name that does not clash, and the main window minimized.
 * Each failure shows a message box and ends the sequence.
 */
using Microsoft.Win32;
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Wondernet.Concord.EE.IExtensions;

namespace sytaRel.SaveNSendPlugin
{
    [Export(typeof(ICustomToolbarControls))]
    [Export(typeof(IDocumentInfo))]
    public partial class SaveNSendControl : ConcordCustomControl, ICustomToolbarControls, IDocumentInfo
    {
        private static readonly Logger logger = LogManager.GetLogger(nameof(SaveNSendControl));
        /// <summary>
        /// Built once in the static constructor from the ExtractEmailRegex setting, and its first
        /// capture group is taken as the address.
        /// </summary>
        private static Regex rgxEmail;

        static SaveNSendControl()
        {
            // Multiline lets ^ and $ match at each line of the extracted text, and an invalid
            // pattern in the settings fails here, during type initialization, so no instance can
            // be created.
            rgxEmail = new Regex(Properties.Settings.Default.ExtractEmailRegex, RegexOptions.Multiline | RegexOptions.Compiled);

            logger.Info(System.Reflection.Assembly.GetExecutingAssembly().GetName().FullName);
        }

        public SaveNSendControl()
        {
            this.InitializeComponent();

            this.btnContent.Text = Properties.Settings.Default.ButtonText;
        }

        public Panel Container => itemPanel;

        private void BtnSaveNSend_Click(object sender, RoutedEventArgs e)
        {
            logger.Trace("=> 'BtnSaveNSend_Click()'");

            // Without an open document path the click does nothing.
            if (string.IsNullOrEmpty(PDFFilePath))
                return;

            // Saving first makes the file on disk, which is what gets attached and later moved,
            // match the edited document.
            if (DocumentDirty)
                SaveDocument();

            // An empty SignaturesInfo counts as unsigned, so it also triggers the prompt.
            if (!SignaturesInfo.Any(si => si.IsSigned))
            {
                var answer = MessageBox.Show(Application.Current.MainWindow, "Document is not signed, send to student?", "Save&Send Plugin",
                                    MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (answer == MessageBoxResult.No)
                    return;
            }

            var email = ExtractEmailFromPdf(PDFFilePath);
            if (email == null)
            {
                MessageBox.Show(Application.Current.MainWindow, "Failed to extract a valid email from PDF file", "Save&Send Plugin",
                        MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Each required setting is keyed by name so the error can list exactly which ones are
            // blank, and SmtpCredentialDomain is not part of this check.
            var settings = new Dictionary<string, string>
            {
                { "EmailFrom", Properties.Settings.Default.EmailFrom },
                { "EmailSubject", Properties.Settings.Default.EmailSubject  },
                { "HtmlBodyPath", Properties.Settings.Default.HtmlBodyPath },
                { "SmtpHost", Properties.Settings.Default.SmtpHost },
                { "SmtpPort", Properties.Settings.Default.SmtpPort.ToString() },
                { "SmtpUsername", Properties.Settings.Default.SmtpUsername },
                { "SmtpPass", Properties.Settings.Default.SmtpPass }
            };

            // The query is lazy and is evaluated again for Any and for Join.
            var emptySettings = settings.Where(pr => string.IsNullOrEmpty(pr.Value)).Select(pr => pr.Key);

            if (emptySettings.Any())
            {
                var message = "Configuration values for '" + string.Join(", ", emptySettings) + "' key(s) are not set properly, email can not be send";

                logger.Error(message);

                MessageBox.Show(Application.Current.MainWindow, message, "Save&Send Plugin",
                       MessageBoxButton.OK, MessageBoxImage.Error);

                return;
            }

            #region Send Email

            // If sending fails, the error is logged and shown, and the document stays open and is
            // not moved.
            try
            {
                SMTPHelper.SendEmail(new string[] { email }, PDFFilePath);

                // The EmailSentPrompt setting decides whether an information message naming the
                // recipient appears.
                if (Properties.Settings.Default.EmailSentPrompt)
                {
                    var message = $"تم إرسال المستند بنجاح عبر البريد الإلكتروني إلى {Environment.NewLine}{email}";

                    MessageBox.Show(Application.Current.MainWindow, message, "Save&Send Plugin",
                            MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception exc)
            {
                logger.Error(exc);

                var message = $"Failed to send email to {email}, Error: {exc.Message}";

                MessageBox.Show(Application.Current.MainWindow, message, "Save&Send Plugin",
                        MessageBoxButton.OK, MessageBoxImage.Error);

                return;
            }

            #endregion

            #region Close Document

            // The path is kept before closing, so the move below uses this document's path
            // whatever PDFFilePath holds after CloseDocument.
            string docToCloseFile = PDFFilePath;
            CloseDocument(false);

            #endregion

            #region Archive Document

            // A null or empty ArchiveFolder setting skips archiving, and environment variables
            // written as %NAME% in it are expanded.
            var destFolder = Environment.ExpandEnvironmentVariables(Properties.Settings.Default.ArchiveFolder ?? String.Empty);
            if (destFolder != String.Empty)
            {
                try
                {
                    // A missing archive folder is reported, not created, and the method returns
                    // without minimizing the window.
                    if (!Directory.Exists(destFolder))
                    {
                        MessageBox.Show(Application.Current.MainWindow, "Destination directory not exists: " + destFolder, "Save&Send Plugin",
                            MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }

                    var destFileName = GetAvailableFileNameForDirectory(destFolder, Path.GetFileName(docToCloseFile));
                    var destFilePath = Path.Combine(destFolder, destFileName);
                    // File.Move throws if the target exists, which is why the name comes from
                    // GetAvailableFileNameForDirectory.
                    File.Move(docToCloseFile, destFilePath);
                }
                catch (Exception exc)
                {
                    logger.Error(exc);

                    MessageBox.Show(Application.Current.MainWindow, exc.Message, "Save&Send Plugin",
                        MessageBoxButton.OK, MessageBoxImage.Error);

                    return;
                }
            }

            #endregion

            // Reached only when sending succeeded and archiving either succeeded or was skipped.
            MinimizeMainWindow();
        }

        /// <summary>
        /// Returns origFileName if it is free, otherwise the first "name (i).ext" for i from 1 to
        /// 999 that is not present, compared case-insensitively. For example, report.pdf with
        /// report.pdf and report (1).pdf present gives report (2).pdf. When all 999 are taken, a
        /// GUID suffix is used.
        /// </summary>
        private string GetAvailableFileNameForDirectory(string folder, string origFileName)
        {
            logger.Trace(() => "=> 'GetAvailableFileNameInDirectory(" + folder + ", " + origFileName + ")'");

            if (!File.Exists(Path.Combine(folder, origFileName)))
                return origFileName;

            var origFileNameWithoutExt = Path.GetFileNameWithoutExtension(origFileName);
            var ext = Path.GetExtension(origFileName);

            // Only top-level files with the same extension are listed, and because this sequence
            // is lazy, each Any in the loop enumerates the folder again.
            var folderFiles = (new DirectoryInfo(folder)).EnumerateFiles("*" + ext, SearchOption.TopDirectoryOnly);

            string copyFileName = null;
            for (int i = 1; i < 1000; i++)
            {
                copyFileName = $"{origFileNameWithoutExt} ({i}){ext}";

                if (!folderFiles.Any(fi => fi.Name.Equals(copyFileName, StringComparison.OrdinalIgnoreCase)))
                    return copyFileName;
            }

            return $"{origFileNameWithoutExt}_{Guid.NewGuid()}{ext}";
        }

        /// <summary>
        /// Loads the PDF, strips all its text, applies rgxEmail and returns group 1 if it passes
        /// IsValidEmailAddress. Any failure, including load or parse exceptions, yields null, and
        /// the document is closed in finally.
        /// </summary>
        private string ExtractEmailFromPdf(string pdfPath)
        {
            string text;

            logger.Trace(() => $"=> '{nameof(ExtractEmailFromPdf)}({pdfPath})'");

            org.apache.pdfbox.pdmodel.PDDocument document = null;
            try
            {
                document = org.apache.pdfbox.pdmodel.PDDocument.load(pdfPath);

                org.apache.pdfbox.util.PDFTextStripper stripper = new org.apache.pdfbox.util.PDFTextStripper();
                text = stripper.getText(document);

                // Only the first match is used, even if the text holds several addresses.
                Match mtch = rgxEmail.Match(text);

                if (!mtch.Success)
                {
                    logger.Debug("Email regex not found");
                    return null;
                }

                // If the pattern has no group 1, Value is empty and validation rejects it.
                var email = mtch.Groups[1].Value;

                if (IsValidEmailAddress(email))
                    return email;
                else
                {
                    logger.Debug("Invalid email address: {0}", email);
                    return null;
                }
            }
            catch (Exception exc)
            {
                logger.Error(exc);
                return null;
            }
            finally
            {
                document?.close();
            }
        }

        /// <summary>
        /// Validate the email address test if the address contains dot at the end (Bug in the Mail Address Netfreamwork)
        /// </summary>
        /// <param name="email"></param>
        /// <returns></returns>
        private bool IsValidEmailAddress(string email)
        {
            logger.Trace(() => $"=> '{nameof(IsValidEmailAddress)}({email})'");

            var validEmail = email.Trim();
            if (validEmail.EndsWith("."))
            {
                return false; 
            }

            try
            {
                var addr = new MailAddress(email);
                return addr.Address == validEmail;
            }
            catch
            {
                // Any parse exception from MailAddress counts as an invalid address.
                return false;
            }
        }
    }
}
