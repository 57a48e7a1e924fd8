/*
 * Drives MiddlewareTrayWasherService against a local HttpPeer whose address is given as
 * MiddlewareURL. Each test sets the peer's Answer and Status, calls one service method and checks
 * the HTTP method, path and JSON body the peer recorded. The tests also fix how each method treats
 * a 500: GetCounters gives empty counts, CanTrayBeUsed throws and ReturnTrayAtWasher returns
 * false. xUnit builds a new instance per test, so InitializeAsync starts a fresh peer each time
 * and DisposeAsync stops it.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Options;
using Newtonsoft.Json.Linq;
using TrayWasher.Models.Configuration;
using TrayWasher.Models.Middleware;
using TrayWasher.Services;
using Xunit;

namespace TrayWasher.Tests
{
    public class MiddlewareTrayWasherServiceTests : IAsyncLifetime
    {
        private HttpPeer _middleware;
        private MiddlewareTrayWasherService _service;

        public async Task InitializeAsync()
        {
            _middleware = await HttpPeer.Start();
            // Only MiddlewareURL is set; the peer's Url ends with "/", and the paths it records
            // start at /api/TrayWasher.
            _service = new MiddlewareTrayWasherService(Options.Create(new ScannerConfiguration { MiddlewareURL = _middleware.Url }));
        }

        [Fact]
        public void LogEventPostsTheEvent()
        {
            _service.LogEvent(new LogEvent("Good", "barcode", "123456789"));

            // The peer's Method, Path and Body are read right after the call, so the test relies
            // on the request having been answered before LogEvent returns.
            Assert.Equal(("POST", "/api/TrayWasher/CreateEvent"), (_middleware.Method, _middleware.Path));
            var body = JObject.Parse(_middleware.Body);
            Assert.Equal("Good", (string)body["EventName"]);
            // EventValues is an array, and the third LogEvent argument lands as the StringValue of
            // its first entry.
            Assert.Equal("123456789", (string)body["EventValues"][0]["StringValue"]);
        }

        [Fact]
        public void GetCountersReadsTheShiftsCounts()
        {
            _middleware.Answer = "{\"AllTrayCounts\":[{\"TrayStatusName\":\"Good\",\"Count\":3}]}";

            var count = Assert.Single(_service.GetCounters().AllTrayCounts);

            Assert.Equal(("GET", "/api/TrayWasher/EventCountsForCurrentShift"), (_middleware.Method, _middleware.Path));
            Assert.Equal(("Good", 3), (count.TrayStatusName, count.Count));
        }

        [Fact]
        public void GetCountersGivesEmptyCountsOnAServerError()
        {
            _middleware.Status = 500;
            // The body is still valid JSON with a count, so an empty result shows the status code,
            // not the content, decides.
            _middleware.Answer = "{\"AllTrayCounts\":[{\"TrayStatusName\":\"Good\",\"Count\":3}]}";

            Assert.Empty(_service.GetCounters().AllTrayCounts);
        }

        [Fact]
        public void CanTrayBeUsedAsksForTheTray()
        {
            _middleware.Answer = "{\"IsAvailable\":true}";

            Assert.True(_service.CanTrayBeUsed("123456789"));
            Assert.Equal(("GET", "/api/TrayWasher/Tray/123456789"), (_middleware.Method, _middleware.Path));
        }

        [Fact]
        public void CanTrayBeUsedThrowsOnAServerError()
        {
            _middleware.Status = 500;
            _middleware.Answer = "{\"IsAvailable\":true}";

            // ThrowsAny accepts any exception type, so the test fixes only that a 500 is not
            // turned into true or false.
            Assert.ThrowsAny<Exception>(() => _service.CanTrayBeUsed("123456789"));
        }

        [Fact]
        public void ReturnTrayAtWasherPutsTheTray()
        {
            _middleware.Answer = "{\"Success\":true}";

            Assert.True(_service.ReturnTrayAtWasher("123456789"));
            Assert.Equal(("PUT", "/api/TrayWasher/TrayAtWasher"), (_middleware.Method, _middleware.Path));
            var body = JObject.Parse(_middleware.Body);
            // UserId is sent as the fixed TRAY_WASHER_MACHINE alongside the barcode taken from the
            // argument.
            Assert.Equal(("123456789", "TRAY_WASHER_MACHINE"), ((string)body["Barcode"], (string)body["UserId"]));
        }

        [Fact]
        public void ReturnTrayAtWasherIsFalseOnAServerError()
        {
            _middleware.Status = 500;
            _middleware.Answer = "{\"Success\":true}";

            // Despite Success true in the body, the 500 status yields false.
            Assert.False(_service.ReturnTrayAtWasher("123456789"));
        }

        public async Task DisposeAsync() => await _middleware.DisposeAsync();
    }
}
