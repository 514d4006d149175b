/*
 * Helpers on RestSharp clients and responses, used by both windows. ExecuteAuthorizedRequest
 * attaches a bearer token held in one static field. It obtains the token through a caller-supplied
 * delegate when none is cached, and again after a 401. GetErrorMessage turns a failed response
 * into readable text. ClearToken empties the cache so the next authorized call fetches again.
 * Because the field is static, every caller in the process shares the same token, whichever
 * credentials produced it.
 */
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Linq;
using System.Net;

namespace EVVALOR.Concord.WebSign.plugin
{
    static class RestClientExtensions
    {
        static readonly NLog.Logger logger = NLog.LogManager.GetLogger("RestClientExtensions");
        /// <summary>
        /// Null means no token is cached; it is set only by ExecuteAuthorizedRequest and reset only
        /// by ClearToken.
        /// </summary>
        static string token = null;
        /// <summary>
        /// Sends the request at most twice: once with the cached or newly fetched token, and once
        /// more with a fresh token if the first reply is 401. A second 401 is returned as is. An
        /// exception from the delegate propagates to the caller.
        /// </summary>
        internal static IRestResponse ExecuteAuthorizedRequest(this RestClient client, RestRequest request, Func<string> getTokenDelegate)
        {
            if (token == null)
                token = getTokenDelegate.Invoke();
            request.AddHeader("Authorization", "Bearer " + token);
            var response = client.Execute(request);
            // The header parameters are copied with ToArray before removal because the list is
            // modified during the loop; this leaves one Authorization header when the new one is
            // added.
            if (response.StatusCode == HttpStatusCode.Unauthorized) // maybe token expired
            {
                // Clear auth header
                foreach (var header in request.Parameters.Where(p => p.Name.Equals("Authorization", StringComparison.OrdinalIgnoreCase)).ToArray())
                    request.Parameters.Remove(header);
                token = getTokenDelegate.Invoke(); // Try generating a new one
                request.AddHeader("Authorization", "Bearer " + token);
                response = client.Execute(request);
            }
            return response;
        }

        /// <summary>
        /// Picks the first available text in a fixed order: null for a successful response, then
        /// ErrorMessage, then the exception message, then the JSON body fields error_description,
        /// Message and error, then a generic text with the status description. For example, a body
        /// with error "invalid_grant" and error_description "bad login" yields "bad login".
        /// </summary>
        internal static string GetErrorMessage(this IRestResponse response)
        {
            logger.Debug("=> 'GetErrorMessage()'");

            logger.Debug("response.ResponseStatus: {0}, Description: {1}",
                response.ResponseStatus, response.StatusDescription);

            if (response.IsSuccessful)
            {
                logger.Debug("response.IsSuccessful is True");
                return null;
            }
            if (!string.IsNullOrEmpty(response.ErrorMessage))
            {
                logger.Debug("response.ErrorMessage: {0}", response.ErrorMessage);
                return response.ErrorMessage;
            }
            if (response.ErrorException != null && !string.IsNullOrEmpty(response.ErrorException.Message))
            {
                logger.Debug("response.ErrorException.Message: {0}", response.ErrorException.Message);
                return response.ErrorException.Message;
            }
            try
            {
                // Null or non-JSON content throws here and falls to the catch, which leads to the
                // generic message.
                var errobj = JsonConvert.DeserializeObject<JsonError>(response.Content);
                if (!string.IsNullOrEmpty(errobj.error_description))
                {
                    logger.Debug(" json.error_description: {0}", errobj.error_description);
                    return errobj.error_description;
                }

                if (!string.IsNullOrEmpty(errobj.Message))
                {
                    logger.Debug(" json.Message: {0}", errobj.Message);
                    return errobj.Message;
                }

                if (!string.IsNullOrEmpty(errobj.error))
                {
                    logger.Debug(" json.error: {0}", errobj.error);
                    return errobj.error;
                }

            }catch (Exception ex)
            {
                logger.Error(ex);
                // Logs at most the first 64 characters of the body, so long HTML error pages stay
                // short in the log.
                logger.Info(response.Content != null && response.Content.Length > 64 ? response.Content.Substring(0, 64) : response.Content);
            }

            return "Unknown error, response status: " + response.StatusDescription;
        }

        internal static void ClearToken()
        {
            logger.Trace("=> 'ClearToken()'");

            token = null;
        }

        /// <summary>
        /// The property names match the keys read from JSON error bodies.
        /// </summary>
        internal class JsonError
        {
            public string error { get; set; }
            public string error_description { get; set; }
            public string Message { get; set; }
        }
    }
}
