/*
 * Runs SMTPHelper.SendEmail against a scripted loopback SMTP server and checks the session it
 * recorded: STARTTLS before anything else after the first EHLO, the configured login, one RCPT per
 * address, and a message with the subject, HTML body and Base64 PDF attachment. A second test
 * checks that a null or empty address list throws ArgumentNullException. The settings written here
 * are application-scoped and are reset with Reload afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using sytaRel.SaveNSendPlugin;
using Xunit;

namespace Plugins.Tests
{
    public class SaveNSendTests
    {
        [Fact]
        public async Task SendEmail_DeliversThePdfOverStartTlsWithTheConfiguredLogin()
        {
            var settings = sytaRel.SaveNSendPlugin.Properties.Settings.Default;
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            var pdf = Path.Combine(folder, "letter.pdf");
            // Only these bytes are needed, since their Base64 form is what the test looks for in
            // the message.
            File.WriteAllText(pdf, "%PDF-1.4");
            File.WriteAllText(Path.Combine(folder, "body.html"), "<p>Your letter</p>");
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint into
            // SmtpPort.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // The server runs on another thread so the blocking SendEmail call can talk to it;
            // awaiting peer later yields the recorded lines.
            var peer = Task.Run(() => Converse(listener));
            settings["SmtpHost"] = "127.0.0.1";
            settings["SmtpPort"] = ((IPEndPoint)listener.LocalEndpoint).Port;
            settings["SmtpUsername"] = "clerk";
            settings["SmtpPass"] = "secret";
            settings["EmailFrom"] = "office@example.com";
            settings["EmailSubject"] = "Your letter";
            settings["HtmlBodyPath"] = Path.Combine(folder, "body.html");
            // Accepts any server certificate so the test certificate passes the handshake; the
            // callback is process-wide, hence the reset to null in finally.
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;
            try
            {
                SMTPHelper.SendEmail(new[] { "student@example.com", "parent@example.com" }, pdf);

                var lines = await peer;
                // Index 0 holds the first EHLO, so this shows STARTTLS is sent right after it,
                // before the login.
                Assert.Equal("STARTTLS", lines[1]);
                // The login lines arrive in Base64 and Converse decodes them, so the plain values
                // can be matched.
                Assert.Contains("clerk", lines);
                Assert.Contains("secret", lines);
                Assert.Contains("MAIL FROM:<office@example.com>", lines);
                Assert.Contains("RCPT TO:<student@example.com>", lines);
                Assert.Contains("RCPT TO:<parent@example.com>", lines);
                var message = string.Join("\n", lines);
                Assert.Contains("Subject: Your letter", message);
                Assert.Contains("<p>Your letter</p>", message);
                Assert.Contains("name=letter.pdf", message);
                Assert.Contains(Convert.ToBase64String(Encoding.ASCII.GetBytes("%PDF-1.4")), message);
            }
            finally
            {
                ServicePointManager.ServerCertificateValidationCallback = null;
                settings.Reload();
                listener.Stop();
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void SendEmail_WithoutAddressesThrows()
        {
            Assert.Throws<ArgumentNullException>(() => SMTPHelper.SendEmail(null, "letter.pdf"));
            Assert.Throws<ArgumentNullException>(() => SMTPHelper.SendEmail(new string[0], "letter.pdf"));
        }

        /// <summary>
        /// One SMTP session that offers STARTTLS and AUTH LOGIN; returns what the client sent after
        /// the greeting, with the login decoded.
        /// </summary>
        private static List<string> Converse(TcpListener listener)
        {
            var lines = new List<string>();
            // Accepts one connection only; disposing it at the end closes the session.
            using (var client = listener.AcceptTcpClient())
            {
                Stream stream = client.GetStream();
                var reader = new StreamReader(stream);
                var writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\r\n" };
                writer.WriteLine("220 localhost");
                // login is 0 outside authentication, 1 while the username is awaited and 2 while
                // the password is awaited; inData is true from DATA until the lone "." line.
                int login = 0;
                bool inData = false;
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    // Lines received while login is 1 or 2 are the Base64 credentials and are
                    // recorded decoded.
                    if (login > 0)
                        line = Encoding.UTF8.GetString(Convert.FromBase64String(line));
                    lines.Add(line);
                    // Inside DATA every header and body line is recorded with no reply until the
                    // terminating dot.
                    if (inData)
                    {
                        if (line == ".")
                        {
                            inData = false;
                            writer.WriteLine("250 queued");
                        }
                    }
                    else if (login == 1)
                    {
                        login = 2;
                        writer.WriteLine("334 UGFzc3dvcmQ6");
                    }
                    else if (login == 2)
                    {
                        login = 0;
                        writer.WriteLine("235 accepted");
                    }
                    else if (line.StartsWith("EHLO"))
                        writer.Write("250-localhost\r\n250-STARTTLS\r\n250 AUTH LOGIN\r\n");
                    else if (line == "STARTTLS")
                    {
                        writer.WriteLine("220 ready");
                        // After the 220 the client starts the TLS handshake on the same socket, so
                        // reader and writer are rebuilt on the SslStream, using the certificate
                        // file from the test output folder.
                        var tls = new SslStream(stream);
                        tls.AuthenticateAsServer(new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "localhost.pfx"), "test"));
                        reader = new StreamReader(tls);
                        writer = new StreamWriter(tls) { AutoFlush = true, NewLine = "\r\n" };
                    }
                    else if (line == "AUTH LOGIN")
                    {
                        login = 1;
                        writer.WriteLine("334 VXNlcm5hbWU6");
                    }
                    else if (line == "DATA")
                    {
                        inData = true;
                        writer.WriteLine("354 go on");
                    }
                    else if (line == "QUIT")
                    {
                        writer.WriteLine("221 bye");
                        break;
                    }
                    else
                        writer.WriteLine("250 ok");
                }
            }
            return lines;
        }
    }
}
