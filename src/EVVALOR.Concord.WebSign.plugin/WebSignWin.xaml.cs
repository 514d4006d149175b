/*
 * Sends a PDF for remote signing. It first makes sure credentials are stored, lets the user type
 * or pick a signer, and on OK uploads the file. It then posts the positions of unsigned signatures
 * and empty image fields, then asks the server to notify the signer; each step runs only if the
 * previous one succeeded. All three requests go through ExecuteAuthorizedRequest with this
 * window's RequestWebSignToken, which reads stored settings, so they reuse the shared cached
 * token. Previous signers are kept in settings as "name|email|mobile" strings, mirrored in a
 * name-keyed dictionary and the combo box. Field validation controls whether OK is enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Wondernet.Concord.EE.IExtensions;
using RestSharp;
using System.Windows;
using System.IO;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading.Tasks;

namespace EVVALOR.Concord.WebSign.plugin
{
    /// <summary>
    /// Interaction logic for WebSignWin.xaml
    /// </summary>
    public partial class WebSignWin : Window
    {
        #region Data members

        private static readonly NLog.Logger logger = NLog.LogManager.GetLogger("WebSignWin");
        private readonly string pdfFilePath;
        private readonly IList<SignatureInfo> signaturesInfo;
        private readonly IEnumerable<ElementInfo> elementsInfo;
        /// <summary>
        /// Maps a trimmed full name to "email|mobile"; sorting by key makes the saved list come out
        /// in name order.
        /// </summary>
        private SortedDictionary<string, string> previousSigners = new SortedDictionary<string, string>();
        /// <summary>
        /// Requires a plus sign, a first digit 1 to 9 and then 7 to 14 more digits, so 8 to 15
        /// digits in all; "+15551234567" matches, "0501234567" and "+0123456789" do not.
        /// </summary>
        private static readonly Regex rgxMobilePhone = new Regex(@"^\+[1-9]\d{7,14}$",
                RegexOptions.Compiled);
        #endregion

        #region Constructor
        /// <summary>
        /// If elementsInfo is null, no image positions are sent.
        /// </summary>
        public WebSignWin(string pdfFilePath, IList<SignatureInfo> signaturesInfo, IEnumerable<ElementInfo> elementsInfo = null)
        {
            logger.Trace("=> 'WebSignWin()' constructor");

            this.pdfFilePath = pdfFilePath;
            this.signaturesInfo = signaturesInfo;
            this.elementsInfo = elementsInfo;
            InitializeComponent();
            Owner = Application.Current.MainWindow;
        }
        #endregion

        #region Methods

        #region Overriden

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            logger.Trace("=> 'Window_Loaded()'");

            // credentials missing or invalid - ask for new ones
            if (!Properties.Settings.Default.HasCredentials())
            {
                var credentialsWin = new CredentialsWin(this);
                credentialsWin.ShowDialog();
                if (credentialsWin.CredentialsStatus != CredentialsStatus.Valid)
                    Close();
            }

            // first item is an empty so user can clear the fields
            boxPrevSigners.Items.Add(new ComboBoxItem { Content = string.Empty, Tag = new[] { "", "", "" } });
            // load previous signers from user storage
            foreach (var ps in Properties.Settings.Default.PreviousSigners ?? new StringCollection())
            {
                // Each stored entry is split into name, email and mobile; Add throws on a name
                // already present.
                var pse = ps.Split('|');
                previousSigners.Add(pse[0], pse[1] + "|" + pse[2]);
                // The Tag keeps the split array so BoxPrevSigners_SelectionChanged can fill the
                // three fields directly from it.
                boxPrevSigners.Items.Add(new ComboBoxItem { Content = pse[0], Tag = pse });
            }
        }

        #endregion

        #region Communication helpers

        /// <summary>
        /// Unlike the dialog's version, this one takes the username and decrypted password from
        /// settings, so credentials saved in CredentialsWin apply on the next token fetch. Every
        /// failure becomes an ApplicationException, which lands in OkButton_Click's catch.
        /// </summary>
        private string RequestWebSignToken()
        {
            logger.Trace("=> 'RequestWebSignToken()'");

            var client = new RestClient(Properties.Settings.Default.WebSignDomain);
            var request = new RestRequest("token", Method.POST);

            request.AddParameter("username", Properties.Settings.Default.CSUsername);
            request.AddParameter("password", Extensions.UserDecrypt(Properties.Settings.Default.CSPassEnc));
            request.AddParameter("grant_type", "password");
            var response = client.Execute(request);

            logger.Trace(() => $"response.StatusCode: {response.StatusCode}");

            if (!response.IsSuccessful)
            {
                string errorMessage = response.GetErrorMessage();
                // A status of 0 means no HTTP reply was received, so the message gets a hint about
                // connectivity.
                if (response.StatusCode == 0)
                    errorMessage += ". please check your internet connection";
                throw new ApplicationException(errorMessage);
            }

            return JsonConvert.DeserializeAnonymousType(response.Content, new { access_token = "" }).access_token;
        }
        #endregion

        #endregion

        #region Event handlers
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            logger.Trace("=> 'CancelButton_Click()'");
            Close();
        }
        /// <summary>
        /// The dialog's status is ignored here; any credentials it saved are read from settings at
        /// the next token request.
        /// </summary>
        private void CredentialsButton_Click(object sender, RoutedEventArgs e)
        {
            logger.Trace("=> 'CredentialsButton_Click()'");
            new CredentialsWin(this).ShowDialog();
        }

        /// <summary>
        /// Checks credentials again, saves the signer if asked, then runs the three requests. Every
        /// outcome that does not throw closes the window, including the failure messages. An
        /// exception leaves the window open so the user can retry.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            logger.Trace("=> 'OkButton_Click()'");

            // Credentials may have been reset from the credentials dialog since the window loaded.
            if (!Properties.Settings.Default.HasCredentials())
            {
                var credentialsWin = new CredentialsWin(this);
                credentialsWin.ShowDialog();
                // don't continue, maybe enter a valid credential the next time
                if (credentialsWin.CredentialsStatus != CredentialsStatus.Valid)
                {
                    Close();
                    return;
                }
            }

            if (chkSaveSigner.IsChecked == true)
            {
                // The indexer adds a new name or replaces the email and mobile of an existing one.
                previousSigners[txtFullName.Text.Trim()] = txtEmail.Text.Trim() + "|" + txtMobile.Text.Trim();
                // Settings are saved on a worker thread while the UI loop keeps running. The
                // entries are copied here, sorted by name, so a later click cannot change the
                // dictionary while the worker reads it.
                var entries = previousSigners.Select(ps => ps.Key + "|" + ps.Value).ToArray();
                Task.Run(() =>
                {
                    var col = new StringCollection();
                    col.AddRange(entries);
                    Properties.Settings.Default.PreviousSigners = col;
                    Properties.Settings.Default.Save();
                });
            }

            WaitCursor cursor = new WaitCursor();
            try
            {
                // 1. send the pdf 'api/DocFile'
                var client = new RestClient(Properties.Settings.Default.WebSignDomain);

                var request = new RestRequest("api/DocFile", Method.POST);
                // Adds the file to the request using the <c>FileParameter</c> class. This still sets the
                // content type, but also requires a file name.
                request.AddFile(Path.GetFileName(pdfFilePath), pdfFilePath);
                // On success the body is read as JSON with docGuid and signDirectUrl; the guid is
                // used in the next two routes.
                var response = client.ExecuteAuthorizedRequest(request, RequestWebSignToken);
                logger.Debug("'SendPdf' response.StatusCode: {0}", response.StatusCode);

                if (response.IsSuccessful)
                {
                    var serverResponse = JsonConvert.DeserializeAnonymousType(response.Content,
                         new { docGuid = Guid.Empty, signDirectUrl = string.Empty });
                    var documentGuid = serverResponse.docGuid;
                    logger.Debug("Document guid: {0}", documentGuid);
                    var signDirectUrl = serverResponse.signDirectUrl;

                    // 2. send signatures positions 'api/DocFile/UploadSignatures/{pdf_guid}'
                    request = new RestRequest($"api/DocFile/UploadSignatures/{documentGuid}", Method.POST);
                    // Signature positions come first, then image positions. ToList runs both lazy
                    // iterators before serialization, and each item's ObjectKind ("Signature" or
                    // "Image") lets the server tell them apart.
                    IEnumerable<ElementPosition> list = ConvertSignaturesToWebSignJson(signaturesInfo);
                    list = list.Concat(ConvertImagesToWebSignJson(elementsInfo));
                    request.AddJsonBody(list.ToList());
                    response = client.ExecuteAuthorizedRequest(request, RequestWebSignToken);

                    if (response.IsSuccessful)
                    {
                        // 3. send the notification to the signer 'api/DocFile/SendNotification/{pdf_guid}'
                        request = new RestRequest($"api/DocFile/SendNotification/{documentGuid}", Method.POST);
                        // The raw field text is sent here, while the saved signer uses trimmed
                        // values.
                        request.AddJsonBody(new Notification { Name = txtFullName.Text, Email = txtEmail.Text, MobilePhone = txtMobile.Text });
                        response = client.ExecuteAuthorizedRequest(request, RequestWebSignToken);
                        if (response.IsSuccessful)
                        {
                            // 4. copy direct sign url to clipboard
                            // signDirectUrl comes from the step 1 response and is null if the
                            // server omitted it; then nothing is copied.
                            if (chkCopyUrl.IsChecked == true && !string.IsNullOrEmpty(signDirectUrl))
                            {
                                Clipboard.SetDataObject(signDirectUrl);
                                MessageBox.Show("PDF document was successfully sent for signing through WebSign server, Direct usage link has been copied to the clipboard",
                                    "WebSign", MessageBoxButton.OK, MessageBoxImage.Information);
                            }
                            else
                                MessageBox.Show("PDF document was successfully sent for signing through WebSign server",
                                    "WebSign", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                        else
                        {
                            // Restores the cursor before each modal error box; the finally block
                            // restores the same saved cursor again.
                            cursor.Dispose();
                            MessageBox.Show("Failed to send signer notification through WebSign server. Error: " + response.GetErrorMessage(),
                                    "WebSigner Error", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    else
                    {
                        cursor.Dispose();
                        MessageBox.Show("Failed to uplaod signatures position to WebSign server. Error: " + response.GetErrorMessage(),
                                    "WebSigner Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                else
                {
                    cursor.Dispose();
                    MessageBox.Show("Failed to uplaod PDF document to WebSign server. Error: " + response.GetErrorMessage(),
                                "WebSigner Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                Close();
            }
            catch (Exception ex)
            {
                // Catches token, network and deserialization failures from any of the steps.
                logger.Error(ex);
                cursor.Dispose();
                MessageBox.Show("Failed to uplaod PDF document to WebSign server. Error: " + ex.Message,
                    "WebSign Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                cursor.Dispose();
            }

           
        }

        /// <summary>
        /// Only signatures not yet signed are sent. Y is sent as Position.Y plus Height, so Y 100
        /// with Height 50 goes out as 150. The iterator runs only when enumerated, at the ToList in
        /// OkButton_Click.
        /// </summary>
        private IEnumerable<SigPosition> ConvertSignaturesToWebSignJson(IList<SignatureInfo> signaturesInfo)
        {
            logger.Trace("=> 'ConvertSignaturesToWebSignJson()'");
            logger.Trace(() => $"signaturesInfo count: {signaturesInfo?.Count()}");
            foreach (var si in signaturesInfo.Where(si => !si.IsSigned))
            {
                yield return new SigPosition()
                {
                    PageNumber = si.PageNumber,
                    X = (float)si.Position.X,
                    Y = (float)(si.Position.Y + si.Position.Height),
                    Width = (float)si.Position.Width,
                    Height = (float)si.Position.Height
                };
            }
        }


        /// <summary>
        /// Only image elements without a file that are not yet filled are sent, with the same Y
        /// plus Height shift as signatures. A null list yields nothing.
        /// </summary>
        private IEnumerable<ImagePosition> ConvertImagesToWebSignJson(IEnumerable<ElementInfo> elementsInfo)
        {
            logger.Trace("=> 'ConvertImagesToWebSignJson()'");
            logger.Trace(() => $"elementsInfo count: {elementsInfo?.Count()}");
            if (elementsInfo == null) { yield break; }
            foreach (var el in elementsInfo.Where(el => el.ElementType == ElementInfo.ElenentInfoType.Image_WithoutFile && !el.Filled))
            {
                yield return new ImagePosition()
                {
                    PageNumber = el.PageNumber,
                    X = (float)el.Position.X,
                    Y = (float)(el.Position.Y + el.Position.Height),
                    Width = (float)el.Position.Width,
                    Height = (float)el.Position.Height
                };
            }
        }
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            logger.Trace("=> 'Window_Unloaded()'");
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            btnOk.IsEnabled = IsValidFields();
        }

        /// <summary>
        /// Requires a name of at least 4 characters ("Anna" passes, "Ann" fails), an email that
        /// MailAddress accepts, and a mobile number that is empty or matches rgxMobilePhone.
        /// </summary>
        private bool IsValidFields()
        {
            logger.Trace("=> 'IsValidFields()'");

            if (txtFullName.Text == string.Empty || txtEmail.Text == string.Empty)
                return false;
            return txtFullName.Text.Length > 3 &&
                IsValidEmailAddress(txtEmail.Text) &&
                (txtMobile.Text == string.Empty || rgxMobilePhone.IsMatch(txtMobile.Text));
        }

        /// <summary>
        /// MailAddress throws ArgumentException, not FormatException, for an empty string, so
        /// IsValidFields screens out an empty email before calling here.
        /// </summary>
        private bool IsValidEmailAddress(string candidate)
        {
            try
            {
                new System.Net.Mail.MailAddress(candidate);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// When the text reaches exactly 3 characters without a leading '+', leading zeros are
        /// dropped and the CountyCode setting is prefixed; "055" becomes that setting followed by
        /// "55". The caret is moved to the end so typing continues there.
        /// </summary>
        private void TxtMobile_KeyUp(object sender, KeyEventArgs e)
        {
            if (txtMobile.Text.Length != 3 || txtMobile.Text.StartsWith("+"))
                return;
            txtMobile.Text = Properties.Settings.Default.CountyCode + txtMobile.Text.TrimStart('0');
            txtMobile.CaretIndex = txtMobile.Text.Length;
        }
        /// <summary>
        /// The empty first item carries three empty strings, so choosing it clears the fields. Save
        /// is unticked so a picked signer is not written again unless the user ticks it.
        /// </summary>
        private void BoxPrevSigners_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tags = (e.AddedItems[0] as ComboBoxItem).Tag as string[];
            txtFullName.Text = tags[0];
            txtEmail.Text = tags[1];
            txtMobile.Text = tags[2];
            chkSaveSigner.IsChecked = false;
        }
        #endregion
    }
}
