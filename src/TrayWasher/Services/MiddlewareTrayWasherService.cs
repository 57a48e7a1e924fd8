/*
 * Calls the middleware tray washer API through one RestClient based at the configured
 * MiddlewareURL, using Newtonsoft for JSON both ways. Each method handles failure in its own way.
 * LogEvent and ReturnTrayAtWasher report exceptions to Sentry and swallow them, and GetCounters
 * falls back to an empty TrayCounts. CanTrayBeUsed reports the failure and rethrows it, so callers
 * must handle its exceptions.
 */
using System;
using System.Linq;
using RestSharp;
using Newtonsoft.Json;
using TrayWasher.Interfaces;
using TrayWasher.Models;
using TrayWasher.Models.Configuration;
using TrayWasher.Models.Middleware;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Configuration;
using Sentry;

namespace TrayWasher.Services
{
    public class MiddlewareTrayWasherService : IMiddlewareTrayWasherService
    {

        private readonly RestClient _client;
        
        public MiddlewareTrayWasherService(IOptions<ScannerConfiguration> scannerConfig)
        {
            // The base URL is fixed here, and every request path below is relative to it.
            _client = new RestClient(scannerConfig.Value.MiddlewareURL);
        }


        /// <summary>
        /// The response is not inspected, and any exception is sent to Sentry and swallowed, so the
        /// caller gets no signal of success or failure.
        /// </summary>
        public void LogEvent(LogEvent logEvent)
        {
            try
            {
                var request = new RestRequest("api/TrayWasher/CreateEvent", Method.Get);
                // The object is serialized by hand and sent as the raw request body with the JSON
                // content type.
                request.AddParameter("application/json", JsonConvert.SerializeObject(logEvent), ParameterType.RequestBody);
                _client.Post(request);
            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }
        }

        /// <summary>
        /// Never returns null. A missing response or body, an exception, or a body that
        /// deserializes to null, such as the literal null, all give a default TrayCounts.
        /// </summary>
        public TrayCounts GetCounters()
        {
            var trayCounters = new TrayCounts();
            try
            {
                var request = new RestRequest("api/TrayWasher/EventCountsForCurrentShift", Method.Get);
                var response = _client.Get(request);

                if(response != null)
                {
                    if(response.Content != null)
                    {
                        trayCounters = JsonConvert.DeserializeObject<TrayCounts>(response.Content);
                    }
                }

            }
            catch(Exception ex)
            {
                SentrySdk.CaptureException(ex);
            }
            return (trayCounters != null ? trayCounters : new TrayCounts());
        }

        /// <summary>
        /// Returns a value only when the response succeeds and its body deserializes; IsAvailable
        /// false is a normal answer, not an error. Every other outcome throws, and the rethrow in
        /// the catch keeps the original stack trace.
        /// </summary>
        public bool CanTrayBeUsed(string barcode)
        {
            try
            {
                var request = new RestRequest($"api/TrayWasher/Tray/{barcode}", Method.Get);
                var response = _client.Get(request);

                if (response != null)
                {
                    if (response.IsSuccessful)
                    {

                        if (response.Content != null)
                        {
                            var responseResult = JsonConvert.DeserializeObject<TrayAvailabilityResponse>(response.Content);
                            if (responseResult != null)
                            {
                                return responseResult.IsAvailable;

                            }
                            else
                            {
                                throw new Exception("Could not get the status of the tray from NAV.");
                            }
                        }
                        else
                        {
                            throw new Exception("Could not get the status of the tray from NAV.");

                        }
                    }
                    else
                    {
                        throw new Exception("Could not get the status of the tray from NAV.");

                    }

                }
                else
                {
                    throw new Exception("Could not get the status of the tray from NAV.");
                }

            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
                throw;
            }
        }

        /// <summary>
        /// Returns true only when the call succeeds and the body deserializes with Success set.
        /// Every other path, exceptions included, returns false.
        /// </summary>
        public bool ReturnTrayAtWasher(string barcode)
        {
            try
            {
                var request = new RestRequest("api/TrayWasher/TrayAtWasher", Method.Get);
                // The user id sent is always the same fixed machine identifier, whatever the
                // caller.
                var returnTrayAtWasherRequest = new ReturnTrayAtWasherRequest
                {
                    Barcode = barcode,
                    UserId = "TRAY_WASHER_MACHINE"
                };
                request.AddParameter(
                    "application/json", 
                    JsonConvert.SerializeObject(returnTrayAtWasherRequest),
                    ParameterType.RequestBody);

                var response = _client.Put(request);

                if (response != null)
                {
                    if (response.IsSuccessful)
                    {
                        if (response.Content != null)
                        {
                            var result = JsonConvert.DeserializeObject<LanmeRelResponse>(response.Content);

                            if (result != null)
                            {
                                return result.Success;
                            }else
                            {
                                return false;
                            }
                        }
                        else
                        {                            
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }

            }
            catch (Exception ex)
            {
                SentrySdk.CaptureException(ex);
                return false;
            }
        }
    }
}
