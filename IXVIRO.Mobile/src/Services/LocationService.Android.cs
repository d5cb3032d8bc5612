/*
 * Listens to Android GPS updates while tracking is active and posts each reported position to the
 * REST service against the service event given at start. Start records the event and technician
 * IDs, registers this object with the system location manager and raises
 * LocationMonitoringChanged. Stop unregisters it and raises the event with false. Each location
 * callback is passed, without awaiting, to an async handler that sends the position. When the save
 * fails, the handler logs the failure locally and also tries to log it through the REST service.
 */
using Android.Locations;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using IXVIRO.Mobile.Models;
using System;
using Application = Android.App.Application;

namespace IXVIRO.Mobile.Services;

public class LocationService : Java.Lang.Object, ILocationListener, ILocationService
{
    #region Fields

    /// <summary>
    /// Obtained on the first start and reused by later starts.
    /// </summary>
    private LocationManager _androidLocationManager;

    private readonly IRestService _restService;

    private readonly ILogger<LocationService> _logger;

    // Track state for API posting
    private string _technicianId;
    /// <summary>
    /// Sent as the EntityId of every saved location, so Start must set it before updates arrive.
    /// </summary>
    private string _serviceEventId;
    #endregion

    #region Native Android
    /// <summary>
    /// Registers this listener with the "gps" provider. A minTime of 3000 * 10 allows at most one
    /// update per 30,000 ms, and the device must also move at least 1 metre between updates.
    /// </summary>
    protected void AndroidStart()
    {
        WeakReferenceMessenger.Default.Send(new MessageData("Start Requesting Location Changes", true));

        // milliseconds
        const int minTime = 3000 * 10;

        // Obtain the system service
        _androidLocationManager = _androidLocationManager ?? (LocationManager)Application.Context.GetSystemService("location");

        // Listen
        _androidLocationManager.RequestLocationUpdates("gps", minTime, 1, this);
    }

    protected void AndroidStop()
    {
        WeakReferenceMessenger.Default.Send(new MessageData("Stop Requesting Location Changes", false));

        // Stop listening for updates
        _androidLocationManager?.RemoveUpdates(this);
    }
    #endregion

    #region ILocationListener impl

    public void OnLocationChanged(Android.Locations.Location location)
    {
        if (location is not null)
        {
            DeviceLocationModel m = new(location.Latitude, location.Longitude, location.Bearing);
            // The task is discarded, so the callback returns at once and this method does not
            // observe exceptions from the save.
            _ = OnLocationChangedAsync(m);
        }
    }

    public void OnProviderDisabled(string provider)
    {
    }

    public void OnProviderEnabled(string provider)
    {
    }

    public void OnStatusChanged(string provider, Availability status, Android.OS.Bundle extras)
    {
    }

    #endregion

    #region ILocationService Events
    public event EventHandler<DeviceLocationModel> LocationChanged;

    public event EventHandler<bool> LocationMonitoringChanged;

    #endregion


    public LocationService(ILogger<LocationService> logger, IRestService restService)
    {
        _restService = restService;
        _logger = logger;
    }

    public async void Start(string ServiceEventId, string TechnicianId)
    {
        _serviceEventId = ServiceEventId;
        _technicianId = TechnicianId;

        AndroidStart();

        // The placeholders are filled in order: technician first, then event.
        _logger.LogInformation("Location Tracking Started... techId: {0}  eventId: {1}", _technicianId, _serviceEventId);

        LocationMonitoringChanged?.Invoke(this, true);
    }

    public void Stop()
    {
        AndroidStop();

        _logger.LogInformation("Location Tracking stopped.");

        LocationMonitoringChanged?.Invoke(this, false);
    }

    #region Protected - ASync Invocators
    protected virtual void OnLocationMonitoringChangedAsync(bool e)
    {
        _logger.LogInformation("Location Monitoring Changed: {0}", e);

        LocationMonitoringChanged?.Invoke(this, e);
    }

    protected virtual async Task OnLocationChangedAsync(DeviceLocationModel e)
    {
        _logger.LogInformation("Location Changed: {0}/{1}", e.Latitude.ToString(), e.Longitude.ToString());

        // Reads the event ID when the update arrives, so a location received after a new Start is
        // tagged with the new event.
        var request = new LegacyLocationDto
        {
            EntityId = _serviceEventId,            
            Latitude = e.Latitude,
            Longitude = e.Longitude,
        };

        var response = await _restService.SaveCurrentLocationAsync(request);

        if (!response.IsSuccessStatusCode)
        {
            string _msg = $"FAILED to update location (tech: {_technicianId}) - status: {response.StatusCode.ToString()} message: {response.RequestMessage}";

            _logger.LogError(_msg);

            // Reports the failure to the server as well; if that call also fails, only the local
            // log records it.
            var logResponse = await _restService.LogErrorAsync("Technician Location Message: " + _msg);

            if (!logResponse.IsSuccessStatusCode)
            {
                _logger.LogError("Log Error FAILED.  status: {0} message: {1}", response.StatusCode.ToString(), response.RequestMessage);
            }
        }
    }
    #endregion

}
