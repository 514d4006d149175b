/*
 * Collects a username and password, checks them against the server's api/IsAuthorized endpoint
 * using a token requested with the typed values, and leaves the outcome in CredentialsStatus for
 * the caller to read after ShowDialog returns. On load it prefills the fields from settings when
 * stored credentials exist. After a successful check with Remember ticked, it saves the username
 * and the encrypted password. The bearer token cache in RestClientExtensions is static and shared,
 * so the dialog clears it before checking and on reset. Unexpected errors during the check end as
 * NoConnection.
 */
using System;
using System.Windows;
using Wondernet.Concord.EE.IExtensions;
using Newtonsoft.Json;
using RestSharp;
namespace EVVALOR.Concord.WebSign.plugin
{
    /// <summary>
    /// Interaction logic for CredentialsWin.xaml
    /// </summary>
    public partial class CredentialsWin : Window
    {
        #region Data members 

        private static readonly NLog.Logger logger = NLog.LogManager.GetLogger("CredentialsWin");

        #endregion

        #region Properties

        // Result properties
        public CredentialsStatus CredentialsStatus { get; set; }
        #endregion

        #region Constructor

        /// <summary>
        /// Makes the dialog owned by the application's main window; the other constructor lets a
        /// caller such as WebSignWin pick the owner.
        /// </summary>
        public CredentialsWin()
        {
            InitializeComponent();
            this.Owner = Application.Current.MainWindow;
        }

        public CredentialsWin(Window parent)
        {
            InitializeComponent();
            this.Owner = parent;
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// Prefills only when stored credentials exist; UserDecrypt reverses the UserEncrypt
        /// applied when the password was saved.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (Properties.Settings.Default.HasCredentials())
            {
                txtUsername.Text = Properties.Settings.Default.CSUsername;
                txtPassword.Password = Extensions.UserDecrypt(Properties.Settings.Default.CSPassEnc);
            }
        }

        /// <summary>
        /// Any status other than Valid makes callers treat the dialog as failed.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            CredentialsStatus = CredentialsStatus.Invalid;
            Close();
        }

        /// <summary>
        /// There are three outcomes: a passed check closes with Valid, a rejected login sets
        /// Invalid and keeps the dialog open for another try, and any exception closes with
        /// NoConnection. A non-400 token failure throws ApplicationException, so it takes the
        /// exception path.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            logger.Trace("=> 'OkButton_Click()'");

            WaitCursor cursor = new WaitCursor();
            try
            {
                if (CheckValidCredentials())
                {
                    // IsChecked is nullable; an indeterminate (null) box counts as not
                    // remembering.
                    if (chkRemember.IsChecked.HasValue)
                    {
                        if (chkRemember.IsChecked.Value)
                        {
                            Properties.Settings.Default.CSUsername = txtUsername.Text;
                            Properties.Settings.Default.CSPassEnc = Extensions.UserEncrypt(txtPassword.Password);
                            Properties.Settings.Default.Save();
                        }
                    }
                    CredentialsStatus = CredentialsStatus.Valid;
                    Close();
                }
                else
                {
                    CredentialsStatus = CredentialsStatus.Invalid;
                    // Restores the cursor before the modal warning; the finally block later sets
                    // the same saved cursor again.
                    cursor.Dispose();
                    MessageBox.Show("Invalid username or password", "Credentials", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                CredentialsStatus = CredentialsStatus.NoConnection;
                Close();
            }
            finally
            {
                cursor?.Dispose();
            }
        }

        /// <summary>
        /// A 400 from the token request throws UnauthorizedAccessException and is read here as a
        /// wrong login. Other exceptions propagate to OkButton_Click.
        /// </summary>
        private bool CheckValidCredentials()
        {
            try
            {
                logger.Trace("=> 'CheckValidCredentials()'");

                // check authorization 'api/IsAuthorized'
                var client = new RestClient(Properties.Settings.Default.WebSignDomain);
                var request = new RestRequest("api/IsAuthorized", Method.GET);

                // Uses this window's RequestWebSignToken, so the token comes from the typed
                // username and password, not the stored ones. A token already cached is dropped
                // first, so it cannot pass a wrong login.
                RestClientExtensions.ClearToken();
                var response = client.ExecuteAuthorizedRequest(request, RequestWebSignToken);

                logger.Debug("<= 'CheckValidCredentials()', response.StatusCode: {0}", response.StatusCode);
                // A 401 that survives the single retry in ExecuteAuthorizedRequest, or any status
                // other than 200, returns false.
                return response.IsSuccessful && response.StatusCode == System.Net.HttpStatusCode.OK;
            }
            catch(UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        /// Enables OK only for a username of at least 2 characters and a password of at least 4;
        /// for example "ab" and "abcd" pass, "a" does not.
        /// </summary>
        private void CredentialsChanges(object sender, RoutedEventArgs e)
        {
            btnOk.IsEnabled = txtUsername.Text.Length > 1 && txtPassword.Password.Length > 3;
        }

        /// <summary>
        /// Empties both fields and the stored values, then drops the cached token so the next
        /// authorized request fetches a new one.
        /// </summary>
        private void BtnReset_Click(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.CSUsername = txtUsername.Text = string.Empty;
            Properties.Settings.Default.CSPassEnc = txtPassword.Password = string.Empty;
            Properties.Settings.Default.Save();
            RestClientExtensions.ClearToken();
        }

        #endregion

        #region Communication helpers

        /// <summary>
        /// Posts the typed fields as a password grant to the token endpoint and returns the
        /// access_token from the JSON reply. It is passed as the token delegate, so
        /// ExecuteAuthorizedRequest may call it twice.
        /// </summary>
        internal string RequestWebSignToken()
        {
            logger.Trace("=> 'RequestWebSignToken()'");

            var client = new RestClient(Properties.Settings.Default.WebSignDomain);
            var request = new RestRequest("token", Method.POST);

            request.AddParameter("username", txtUsername.Text);
            request.AddParameter("password", txtPassword.Password);
            request.AddParameter("grant_type", "password");
            var response = client.Execute(request);
            if (!response.IsSuccessful)
            {
                if (response.StatusCode == System.Net.HttpStatusCode.BadRequest)
                    throw new UnauthorizedAccessException("Invalid username or password");
                else
                    throw new ApplicationException(response.GetErrorMessage());
            }

            return JsonConvert.DeserializeAnonymousType(response.Content, new { access_token = "" }).access_token;
        }
        #endregion
    }

}
