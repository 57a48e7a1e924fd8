// Stand-in for the middleware server (REST, with NAV behind it): login against users.json, events
// kept in memory, shift counts counted from them, and trays booked as returned at the washer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using TrayWasher.Models.Middleware;

namespace TrayWasher.Stubs
{
    public class MiddlewareServer
    {
        #region Fields
        private static readonly string[] TrayStatuses = { "Good", "Duplicate", "Invalid", "Mismatch", "No Read" };

        private readonly List<User> _users;
        private readonly List<string> _eventNames = new List<string>();
        private readonly HashSet<string> _returnedTrays = new HashSet<string>();
        #endregion

        #region Constructors
        public MiddlewareServer(string usersFile)
        {
            _users = JsonSerializer.Deserialize<List<User>>(File.ReadAllText(usersFile), JsonSerializerOptions.Web);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Maps the middleware's routes; JSON bodies are read case-insensitively.
        /// </summary>
        public void Map(WebApplication app)
        {
            app.MapPost("/api/Account/Login", Login);
            app.MapPost("/api/TrayWasher/CreateEvent", CreateEvent);
            app.MapGet("/api/TrayWasher/EventCountsForCurrentShift", GetCounts);
            app.MapGet("/api/TrayWasher/Tray/{barcode}", GetTray);
            app.MapPut("/api/TrayWasher/TrayAtWasher", ReturnTrayAtWasher);
        }

        private IResult Login(LoginRequest request)
        {
            var user = _users.FirstOrDefault(u => u.Username == request.Username && u.Password == request.Password);
            if (user == null)
            {
                return Results.Unauthorized();
            }

            var applications = user.Applications.Select(name => new ApplicationDto { Name = name }).ToList();
            return Results.Ok(new LoginResponse { UserInfo = new UserInfo { Applications = applications } });
        }

        private async Task<IResult> CreateEvent(HttpRequest request)
        {
            var body = await new StreamReader(request.Body).ReadToEndAsync();
            var posted = JsonSerializer.Deserialize<PostedEvent>(body, JsonSerializerOptions.Web);
            lock (_eventNames)
            {
                _eventNames.Add(posted.EventName);
            }
            Console.WriteLine("Middleware event: " + body);
            return Results.Ok();
        }

        private TrayCounts GetCounts()
        {
            lock (_eventNames)
            {
                var counts = TrayStatuses.Select(status => new TrayCount { TrayStatusName = status, Count = _eventNames.Count(name => name == status) });
                return new TrayCounts { AllTrayCounts = counts.ToList() };
            }
        }

        private TrayAvailabilityResponse GetTray(string barcode)
        {
            lock (_returnedTrays)
            {
                return new TrayAvailabilityResponse { IsAvailable = !_returnedTrays.Contains(barcode) };
            }
        }

        private LanmeRelResponse ReturnTrayAtWasher(ReturnTrayAtWasherRequest request)
        {
            lock (_returnedTrays)
            {
                _returnedTrays.Add(request.Barcode);
            }
            Console.WriteLine($"Middleware: tray {request.Barcode} returned at the washer by {request.UserId}");
            return new LanmeRelResponse { Success = true };
        }
        #endregion
    }
}
